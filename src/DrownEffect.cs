using UnityEngine;

/// <summary>
/// Drowns the user: Play raises the water it sits on by upValue over riseTime seconds (while it
/// is activated WaterEffectManager leaves the water alone); Reset puts the water back.
/// </summary>
public class DrownEffect : MonoBehaviour {
	public static DrownEffect instance;
	public float upValue = 2f;
	public float riseTime = 3f;
	public bool activated;
	private Vector3 startPosition;
	private Utility.Fader riseFader;

	void Awake () {
		instance = this;
	}

	void Update () {
		if (activated) {
			transform.localPosition = startPosition + Vector3.up * riseFader.GetCosValue() * upValue;
		}
	}

	public void Play () {
		if (activated) {
			return;
		}
		activated = true;
		startPosition = transform.localPosition;
		riseFader = new Utility.Fader(riseTime);
		riseFader.StartFadeUp(1);
	}

	public void Reset () {
		if (!activated) {
			return;
		}
		activated = false;
		transform.localPosition = startPosition;
	}
}
