using UnityEngine;

/// <summary>
/// An engine explosion: Play sounds the blast (its AudioSource) and lights the fire and smoke
/// effects under it, which stay until Stop. Both are idempotent.
/// </summary>
public class ExplosionManager : MonoBehaviour {
	public static ExplosionManager instance;
	private AudioSource blast;
	private bool playing;

	void Awake () {
		instance = this;
		blast = GetComponent<AudioSource>();
		ShowEffects(false);
	}

	public void Play () {
		if (playing) {
			return;
		}
		playing = true;
		if (blast) {
			blast.Play();
		}
		ShowEffects(true);
	}

	public void Stop () {
		if (!playing) {
			return;
		}
		playing = false;
		ShowEffects(false);
	}

	// After a rewind the blast is not heard again, and the effects show only if still burning.
	public void Reset () {
		if (blast) {
			blast.Stop();
		}
		ShowEffects(playing);
	}

	void ShowEffects (bool show) {
		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild(i).gameObject.SetActive(show);
		}
	}
}
