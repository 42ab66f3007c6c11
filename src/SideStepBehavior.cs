using UnityEngine;

/// <summary>
/// Moves along the seat row to the free seat beside the person on the target side ("Left" or
/// "Right"): the seat is taken at once, "SideStep"+side is triggered, and once the animator has
/// passed through that state the person is placed on the new seat. With no free seat there the
/// behaviour ends at once.
/// </summary>
public class SideStepBehavior : ElevaidBehavior {
	private bool completeAfterMoving;
	private Person myPerson;
	private Animator myAnimator;
	private Seat startSeat;
	private Seat destinationSeat;
	private string animationName;
	private UserControls myUserControls;

	void Start () {
		completed = false;
		completeAfterMoving = false;
		myPerson = GetComponent<Person>();
		myAnimator = GetComponent<Animator>();
		myAnimator.enabled = true;
		animationName = "SideStep" + target;
		startSeat = myPerson.GetCurrentSeat();
		if (startSeat != null) {
			destinationSeat = target == "Left" ? myPerson.GetSeatOnLeft() : myPerson.GetSeatOnRight();
		}
		if (destinationSeat == null || !destinationSeat.free) {
			destinationSeat = null;
			completed = true;
			return;
		}
		myPerson.AssignSeat(destinationSeat);
		if (myPerson is UserPassenger) {
			myUserControls = GetComponent<UserControls>();
			if (myUserControls.enabled) {
				myUserControls.DisableInteraction(false);
			}
		}
	}

	void Update () {
		if (!completed && !myAnimator.GetCurrentAnimatorStateInfo(0).IsName(animationName) && !myAnimator.IsInTransition(0)) {
			if (completeAfterMoving) {
				PlaceOn(destinationSeat);
				if (myPerson is UserPassenger && myUserControls.enabled) {
					myUserControls.EnableInteraction();
				}
				completed = true;
			} else {
				myAnimator.SetTrigger(animationName);
				completeAfterMoving = true;
			}
		}
	}

	void PlaceOn (Seat seat) {
		transform.position = seat.gameObject.transform.position;
		transform.rotation = seat.gameObject.transform.rotation;
	}

	public override void SafelyDestroy () {
		if (!completed && destinationSeat != null) {
			// Stopped early: back to the seat the step started from.
			myAnimator.ResetTrigger(animationName);
			myPerson.AssignSeat(startSeat);
			PlaceOn(startSeat);
			if (myPerson is UserPassenger && myUserControls.enabled) {
				myUserControls.EnableInteraction();
			}
		}
		base.SafelyDestroy();
	}
}
