using UnityEngine;

/// <summary>
/// Sits down where the person stands, on the seat block or on the floor: sets "Seated" and, once
/// the animator has passed through SitDownOnSeatBlock (or SitDownOnAisle), the person is seated.
/// </summary>
public class SitDownBehavior : ElevaidBehavior {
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
		if (myPerson is UserPassenger) {
			myUserControls = GetComponent<UserControls>();
			if (myUserControls.enabled) {
				myUserControls.DisableInteraction(false);
			}
		}
	}

	void Update () {
		AnimatorStateInfo state = myAnimator.GetCurrentAnimatorStateInfo(0);
		if (!completed && !state.IsName("SitDownOnSeatBlock") && !state.IsName("SitDownOnAisle") && !myAnimator.IsInTransition(0)) {
			if (completeAfterMoving) {
				myPerson.isSeated = true;
				if (myPerson is UserPassenger && myUserControls.enabled) {
					myUserControls.EnableInteraction();
				}
				completed = true;
			} else {
				myAnimator.SetBool("Seated", true);
				completeAfterMoving = true;
			}
		}
	}

	public override void SafelyDestroy () {
		if (!completed) {
			// Stopped early: the person stays standing, and the animator agrees.
			myAnimator.SetBool("Seated", false);
			if (myPerson is UserPassenger && myUserControls.enabled) {
				myUserControls.EnableInteraction();
			}
		}
		base.SafelyDestroy();
	}
}
