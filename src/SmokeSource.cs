/*
 * Each frame clamps density into 0..1 and applies size as the object's local scale. Awake does
 * nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Schemas;

public class SmokeSource : MonoBehaviour {
	public Queue<SmokeEventType> smokeEventQueue;
	public SmokeEventType currentSmokeEvent;

	// Particle system parameters
	public float density;
	public Vector3 size;

	void Awake ()
	{

	}
	void Update() { 
		density = Mathf.Clamp01(density);
		this.transform.localScale = size;
	}
}
