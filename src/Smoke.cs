using UnityEngine;

/// <summary>
/// A patch of cabin smoke. Once a scenario SmokeSource reaches it (or by SetActive(true)),
/// slowActivation ramps from 0 to 1 over activationTime seconds and grows the patch to full size.
/// </summary>
public class Smoke : MonoBehaviour {
	public float slowActivation;
	public float activationTime = 5f;
	private bool active;
	private Vector3 fullScale;
	private float nextCheck;

	void Awake () {
		fullScale = transform.localScale;
	}

	// Cleared, it looks for the sources again only after half a second, once a rewind has rebuilt them.
	public void SetActive (bool active) {
		this.active = active;
		if (!active) {
			slowActivation = 0f;
			nextCheck = Time.time + 0.5f;
		}
	}

	void Update () {
		// The sources are looked for twice a second, and no more once the smoke has started.
		if (!active && Time.time >= nextCheck) {
			active = IsReached();
		}
		if (active) {
			slowActivation = Mathf.Min(1f, slowActivation + Time.deltaTime / activationTime);
		}
		transform.localScale = fullScale * slowActivation;
	}

	bool IsReached () {
		nextCheck = Time.time + 0.5f;
		foreach (SmokeSource source in FindObjectsOfType<SmokeSource>()) {
			Collider area = source.GetComponent<Collider>();
			if (area && area.bounds.Contains(transform.position)) {
				return true;
			}
		}
		return false;
	}
}
