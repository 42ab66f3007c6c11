using System;
using UnityEngine;

/// <summary>
/// One entry of the simulation's runtime log: a subject starting or ending an action (a behaviour
/// or a slide phase) on an object, at a simulated time.
/// </summary>
public class ElevaidRuntimeEvent {
	public DateTime simTime;
	public GameObject subject;
	public string action;
	public string objectName;
	public bool started;

	public ElevaidRuntimeEvent (DateTime simTime, GameObject subject, string action, string objectName, bool started) {
		this.simTime = simTime;
		this.subject = subject;
		this.action = action;
		this.objectName = objectName;
		this.started = started;
	}
}
