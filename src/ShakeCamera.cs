using UnityEngine;

/// <summary>
/// Shakes the camera it sits on: after the other scripts have moved it each frame, its local
/// position is offset at random by up to Intensity × 5 cm on each axis.
/// </summary>
public class ShakeCamera : MonoBehaviour {
	public static ShakeCamera instance;
	public float Intensity;
	private const float amplitude = 0.05f;
	private Vector3 offset;

	void Awake () {
		instance = this;
	}

	void LateUpdate () {
		// Last frame's offset is taken back first, so the shake never drifts.
		float range = Intensity * amplitude;
		Vector3 newOffset = new Vector3(Random.Range(-range, range), Random.Range(-range, range), Random.Range(-range, range));
		transform.localPosition = transform.localPosition - offset + newOffset;
		offset = newOffset;
	}
}
