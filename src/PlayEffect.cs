using UnityEngine;

/// <summary>
/// A UI sound effect ("ButtonSound"): Play plays the clip of its AudioSource.
/// </summary>
public class PlayEffect : MonoBehaviour {
	public void Play () {
		GetComponent<AudioSource>().Play();
	}
}
