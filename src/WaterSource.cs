using UnityEngine;
using System.Collections.Generic;
using Schemas;

/// <summary>
/// Water coming into the cabin, moved by the scenario like SmokeSource and FireSource. Each frame
/// intensity scales its height and length its extent forward, from the size it was built with.
/// </summary>
public class WaterSource : MonoBehaviour {
	public WaterKindType kind;
	public Queue<WaterEventType> waterEventQueue;
	public WaterEventType currentWaterEvent;

	public float intensity;
	public float length = 1f;
	private Vector3 baseScale;

	void Awake () {
		baseScale = transform.localScale;
	}

	void Update () {
		// Intensity is never negative.
		intensity = Mathf.Max(0f, intensity);
		transform.localScale = new Vector3(baseScale.x, baseScale.y * intensity, baseScale.z * length);
	}
}
