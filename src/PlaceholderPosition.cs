/*
 * Supplies a position and rotation read live from a scene GameObject, passed in directly or found
 * by name. Each call reads that object's current transform.
 */
using Schemas;
using UnityEngine;

public class PlaceholderPosition : ElevaidPosition {
	
	private GameObject placeholderGameObject;
	
	public PlaceholderPosition(GameObject placeholderGameObject) {
		this.placeholderGameObject = placeholderGameObject;
	}
	
	public PlaceholderPosition(string placeholderName) {
		// If no active object has this name, Find returns null and later calls throw.
		this.placeholderGameObject = GameObject.Find(placeholderName);
	}
	
	public PlaceholderPosition(PlaceholderPositionType placeholderPositionType) {
		this.placeholderGameObject = GameObject.Find(placeholderPositionType.PlaceholderName);
	}
	
	public override Vector3 GetCoordinates() {
      return placeholderGameObject.transform.position;
	}
	
	public Quaternion GetRotation() {
      return placeholderGameObject.transform.rotation;
	}
	
}
