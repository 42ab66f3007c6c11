using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Schemas;

// Fire sources are cuboid collider defining the area where the fire is located
public class FireSource : MonoBehaviour {
	public Queue<FireEventType> fireEventQueue;
	public FireEventType currentFireEvent;

	// This parameter is relevant for the FireGenerationPerson script,
	// Which needs to track the distance from the center of the object
	// And from its closest edges
	public Vector3 size;
	
	void Awake () {}

	/// <summary>
	/// Runs every frame so changes to size show up in the world at once.
	/// </summary>
	void Update () {
		// Compute the actual scale of the object wrt the world size
		transform.localScale = size;
	}
}
