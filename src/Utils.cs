using UnityEngine;

/// <summary>
/// Measures on the cabin floor, ignoring height.
/// </summary>
public static class Utils {
	public static float FloorDistance (Vector3 a, Vector3 b) {
		float dx = a.x - b.x;
		float dz = a.z - b.z;
		return Mathf.Sqrt(dx * dx + dz * dz);
	}

	/// <summary>
	/// The yaw in degrees, in (-180, 180], that turns "from" to face as "to" does: positive turns
	/// right, so transform.Rotate(0, FloorAngle(transform.rotation, to), 0) faces "to".
	/// </summary>
	public static float FloorAngle (Quaternion from, Quaternion to) {
		float angle = (Yaw(to) - Yaw(from)) % 360f;
		if (angle > 180f) {
			angle -= 360f;
		} else if (angle <= -180f) {
			angle += 360f;
		}
		return angle;
	}

	static float Yaw (Quaternion rotation) {
		Vector3 forward = rotation * Vector3.forward;
		return Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
	}
}
