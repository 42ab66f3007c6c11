using UnityEngine;

// Provides a way to ignore raycast on specified GUI.
public class OVRIgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter {
	/// <summary>
	/// Rejecting every location makes this UI element invisible to raycasts, so clicks and touches
	/// pass through it.
	/// </summary>
	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)	{
		return false;
	}
}
