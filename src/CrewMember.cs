using UnityEngine;

public class CrewMember : Person {
	// Whether the animator must initialize the position to start
	private bool shouldInitPosition;

	// The placeholder position where the cabin attendant will be instantiated at start
	private PlaceholderPosition initialPlaceholderPosition;

	protected override void Awake() {
		base.Awake();
		shouldInitPosition = true;
		personAnimator.SetBool("OnSeatBlock", false);
	}

	protected override void Update () {
		// Waits until a placeholder has been assigned, since that may happen after Awake; the pose
		// is applied only once.
		if(shouldInitPosition && initialPlaceholderPosition != null) {
			transform.position = initialPlaceholderPosition.GetCoordinates();
			transform.rotation = initialPlaceholderPosition.GetRotation();
			shouldInitPosition = false;
		}
		base.Update();
	}
	
	public void AssignInitialPosition(PlaceholderPosition initialPlaceholderPosition) {
		this.initialPlaceholderPosition = initialPlaceholderPosition;
	}
}
