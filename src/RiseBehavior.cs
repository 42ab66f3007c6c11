using UnityEngine;

/// <summary>
/// Gets up from bending down: clears "BentDown" and completes once the animator has left the
/// WalkBentDown state and its transition.
/// </summary>
public class RiseBehavior : ElevaidBehavior {
	private Animator myAnimator;
	private Person myPerson;
	private UserControls myUserControls;

	void Start () {
		completed = false;
		myAnimator = GetComponent<Animator>();
		myAnimator.enabled = true;
		myPerson = GetComponent<Person>();
		if (myPerson is UserPassenger) {
			myUserControls = GetComponent<UserControls>();
			if (myUserControls.enabled) {
				myUserControls.DisableInteraction(false);
			}
		}
		myAnimator.SetBool("BentDown", false);
	}

	void Update () {
		if (!completed && !myAnimator.GetCurrentAnimatorStateInfo(0).IsName("WalkBentDown") && !myAnimator.IsInTransition(0)) {
			myPerson.isBentDown = false;
			if (myPerson is UserPassenger && myUserControls.enabled) {
				myUserControls.EnableInteraction();
			}
			completed = true;
		}
	}

	public override void SafelyDestroy () {
		// The animator is already on its way up, so the flag follows it.
		if (!completed) {
			myPerson.isBentDown = false;
			if (myPerson is UserPassenger && myUserControls.enabled) {
				myUserControls.EnableInteraction();
			}
		}
		base.SafelyDestroy();
	}
}
