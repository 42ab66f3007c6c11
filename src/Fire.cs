using UnityEngine;

/// <summary>
/// A cabin fire. It ignites when a scenario FireSource reaches it, or by SetActive(true); then
/// slowActivation ramps from 0 to 1 over activationTime seconds and grows the flames to full size.
/// </summary>
public class Fire : MonoBehaviour {
	public float slowActivation;
	public float activationTime = 3f;
	private bool ignited;
	private Vector3 fullScale;
	private float nextCheck;

	void Awake () {
		fullScale = transform.localScale;
	}

	// Put out, it looks for the sources again only after half a second, once a rewind has rebuilt them.
	public void SetActive (bool active) {
		ignited = active;
		if (!active) {
			slowActivation = 0f;
			nextCheck = Time.time + 0.5f;
		}
	}

	void Update () {
		// The sources are looked for twice a second, and no more once the fire has started.
		if (!ignited && Time.time >= nextCheck) {
			ignited = IsReached();
		}
		if (ignited) {
			slowActivation = Mathf.Min(1f, slowActivation + Time.deltaTime / activationTime);
		}
		transform.localScale = fullScale * slowActivation;
	}

	bool IsReached () {
		nextCheck = Time.time + 0.5f;
		foreach (FireSource source in FindObjectsOfType<FireSource>()) {
			Collider area = source.GetComponent<Collider>();
			if (area && area.bounds.Contains(transform.position)) {
				return true;
			}
		}
		return false;
	}
}
