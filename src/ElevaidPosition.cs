using UnityEngine;

/// <summary>
/// A place in the scene given by the scenario, either as coordinates or as a named placeholder.
/// </summary>
public abstract class ElevaidPosition {
	public abstract Vector3 GetCoordinates ();
}
