/*
 * Plays the try-taking-life-vest animation: a standing character is first made to sit through the
 * Seated flag, a seated one gets the TryTakingLifeVest trigger, and the behaviour completes once
 * the animator has left that state. An active UserPassenger loses interaction in Start and gets it
 * back on completion or in SafelyDestroy.
 */
using UnityEngine;

public class TryTakingLifeVestBehavior : ElevaidBehavior {
	private bool completeAfterMoving;
	private Animator myAnimator;
	private Person myPerson;
	private UserControls myUserControls;
		
	void Start () {
		completed = false;
		myAnimator = GetComponent<Animator>();
		myAnimator.enabled = true;
		myAnimator.SetInteger("IdleVariant", 0);
		myPerson = GetComponent<Person>();
		completeAfterMoving = false;
		// disable interaction for the user
		if(myPerson is UserPassenger) {
			myUserControls = GetComponent<UserControls>();
			if(myUserControls.enabled) {
				myUserControls.DisableInteraction(false);
			}
		}
	}
	
	void Update () {
		AnimatorStateInfo state = myAnimator.GetCurrentAnimatorStateInfo(0);
		// Only reaching this state arms completion, so the behaviour finishes on the first idle
		// frame after the animation ends.
		if(state.IsName("TryTakingLifeVest")) {
			completeAfterMoving = true;
		} else if(state.IsName("SitDownOnSeatBlock") || state.IsName("SitDownOnAisle")) {
			myPerson.isSeated = true;
		} else if(!myAnimator.IsInTransition(0)) {
			if(completeAfterMoving) {
				if(myPerson is UserPassenger && myUserControls.enabled) {
					myUserControls.EnableInteraction();
				}
				completed = true;
			} else if(!myPerson.isSeated) {
				// if walking, stop to take the controller
				myAnimator.SetBool("Seated", true);
			} else {
				myAnimator.SetTrigger("TryTakingLifeVest");
			}
		}
	}

	public override void SafelyDestroy() {
		if(myPerson is UserPassenger && myUserControls.enabled) {
			myUserControls.EnableInteraction();
		}
		base.SafelyDestroy();
	}
}
