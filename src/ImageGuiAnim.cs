/*
 * Moves a UI element back and forth from its starting anchored position along a direction set by
 * an angle, driven by a periodic timer.
 */
using UnityEngine;

public class ImageGuiAnim : MonoBehaviour
{
	public float directionAngle = 0;
	Vector3 directionVector;
	public float distance = 1f;
	public float period = 1f;
	
	RectTransform rectTransform;
	Vector3 startPosition;

	void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
		startPosition = rectTransform.anchoredPosition;
		// Rotates the right vector about the z axis, so an angle of 90 degrees points up.
		directionVector = Quaternion.AngleAxis(directionAngle, Vector3.forward) * Vector2.right;
	}
	
	void Update()
	{
		Debug.DrawRay(transform.position, directionVector * 100);
		rectTransform.anchoredPosition = startPosition + (Utility.SinTimer(Time.time, period) * directionVector * distance);
	}
}
