using UnityEngine;

public class AircraftSoundEffects : MonoBehaviour {

    AudioSource audio;
    float volumeReducer = 0.8f;

	// Use this for initialization
	void Start () {
        audio = GetComponent<AudioSource>();
        // A random start point and a pitch of 0.85–1.15 make several copies of one clip sound
        // different.
        audio.time = Random.Range(0.0f, audio.clip.length);
        audio.pitch = Random.Range(-0.15f, 0.15f) + 1;
        // Volume is fixed at 0.8, overriding whatever the AudioSource had.
        audio.volume = volumeReducer;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
