using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Schemas;

[RequireComponent(typeof(AudioSource))]
// Generic audio source
public class ElevaidAudioSource : MonoBehaviour {
	public Queue<AudioEventType> audioEventQueue;
	public bool newAudioEvent;
	public string subtitle;

	// Utilized for audio that doesn't overlap with any other audio in the environment
	public AudioSource audioSource;
	
	// Use this for initialization
	protected virtual void Start () {
		audioSource = GetComponent<AudioSource>();
		newAudioEvent = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(newAudioEvent) {
			// Plays whatever clip is already set; the flag runs the clip once per raised event.
			audioSource.Play();
			if(subtitle != null && SubtitleManager.subtitleManagerInstance) {
				SubtitleManager.subtitleManagerInstance.StartNewSubtitle(subtitle);
			}
			newAudioEvent = false;
		}
	}
}
