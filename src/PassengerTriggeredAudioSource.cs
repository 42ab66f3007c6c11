using UnityEngine;
using System.Xml.Serialization;
using Schemas;

// Audio source emanating from an overwing exit door
// If more than 5 passengers are near the exit, and an audio clip is still to be played, it's played.
// Otherwise it's stopped once fewer than 5 passengers remain near it
public class PassengerTriggeredAudioSource : ElevaidAudioSource {
	public int insidePersonsCount;

	private bool stopped;
	
	protected override void Start() {
		base.Start();
		insidePersonsCount = 0;
		stopped = true;
	}
	
	void Update() {
		if(newAudioEvent || stopped) {
			// Playback starts at more than 5 occupants and stops below 5, so exactly 5 keeps the
			// current state.
			if(insidePersonsCount > 5 && audioSource.clip != null) {
				// A random pitch from 0.9 to 1.1 varies each replay of the same clip.
				audioSource.pitch = Random.Range(0.9f, 1.1f);
				audioSource.Play();
				if(subtitle != null && SubtitleManager.subtitleManagerInstance) {
					SubtitleManager.subtitleManagerInstance.StartNewSubtitle(subtitle);
				}
				stopped = false;
				newAudioEvent = false;
			}
		}
		if(insidePersonsCount < 5 && !stopped) {
			audioSource.Stop();
			stopped = true;
		}
	}
	
	void OnTriggerEnter(Collider other) {
		// Every collider is counted, not only passengers, and the count relies on every enter
		// being matched by an exit.
		insidePersonsCount++;
	}
	
	void OnTriggerExit(Collider other) {
		insidePersonsCount--;
	}
}
