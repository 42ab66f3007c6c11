/*
 * Records of timed, positioned game events: player actions with a behavior name and target, and
 * fatal or non-fatal errors with a cause, which the logger collects and later turns into JSON and
 * penalty counts.
 */
using UnityEngine;
using System;

public abstract class EvacGameLogEvent {
	public DateTime timestamp;
	public Vector3 position;
}

public class EvacGameActionLogEvent : EvacGameLogEvent {
	public string behaviorName;
	public string behaviorTarget;

	public EvacGameActionLogEvent(DateTime timestamp, Vector3 position, string behaviorName, string behaviorTarget) {
		this.timestamp = timestamp;
		this.position = position;
		this.behaviorName = behaviorName;
		this.behaviorTarget = behaviorTarget;
	}
}

public class EvacGameFatalErrorLogEvent : EvacGameLogEvent {
	/// <summary>
	/// SaveLog uses (int)errorCause as an index into an array sized by the enum's name count, so
	/// causes need values from zero up.
	/// </summary>
	public EvacGameErrorManager.FatalErrorCause errorCause;
	
	public EvacGameFatalErrorLogEvent(DateTime timestamp, Vector3 position, EvacGameErrorManager.FatalErrorCause errorCause) {
		this.timestamp = timestamp;
		this.position = position;
		this.errorCause = errorCause;
	}
}

public class EvacGameNonFatalErrorLogEventType : EvacGameLogEvent {
	public EvacGameErrorManager.NonFatalErrorCause errorCause;
	
	public EvacGameNonFatalErrorLogEventType(DateTime timestamp, Vector3 position, EvacGameErrorManager.NonFatalErrorCause errorCause) {
		this.timestamp = timestamp;
		this.position = position;
		this.errorCause = errorCause;
	}
}
