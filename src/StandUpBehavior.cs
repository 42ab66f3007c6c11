using UnityEngine;

/// <summary>
/// Stands up from the seat: clears "Seated" and, once the animator has passed through
/// StandUpOnSeatBlock (or StandUpOnAisle), the person is standing. A fastened seat belt holds the
/// person down, and the attempt ends at once.
/// </summary>
public class StandUpBehavior : ElevaidBehavior {
	private bool completeAfterMoving;
	private Animator myAnimator;
	private Person myPerson;
	private UserControls myUserControls;

	void Start () {
		completed = false;
		completeAfterMoving = false;
		myAnimator = GetComponent<Animator>();
		myAnimator.enabled = true;
		myPerson = GetComponent<Person>();
		if (myPerson.hasSeatBeltFastened) {
			completed = true;
		} else if (myPerson is UserPassenger) {
			myUserControls = GetComponent<UserControls>();
			if (myUserControls.enabled) {
				myUserControls.DisableInteraction(false);
			}
		}
	}

	void Update () {
		AnimatorStateInfo state = myAnimator.GetCurrentAnimatorStateInfo(0);
		if (!completed && !state.IsName("StandUpOnSeatBlock") && !state.IsName("StandUpOnAisle") && !myAnimator.IsInTransition(0)) {
			if (completeAfterMoving) {
				myPerson.isSeated = false;
				if (myPerson is UserPassenger && myUserControls.enabled) {
					myUserControls.EnableInteraction();
				}
				completed = true;
			} else {
				myAnimator.SetBool("Seated", false);
				completeAfterMoving = true;
			}
		}
	}

	public override void SafelyDestroy () {
		if (!completed) {
			// Stopped early: the person stays seated, and the animator agrees.
			myAnimator.SetBool("Seated", true);
			if (myPerson is UserPassenger && myUserControls.enabled) {
				myUserControls.EnableInteraction();
			}
		}
		base.SafelyDestroy();
	}
}
