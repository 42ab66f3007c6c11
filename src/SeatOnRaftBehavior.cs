using UnityEngine;

/// <summary>
/// Sits on the raft of the target slide: the free raft seat nearest the person is taken and
/// locked, the person moves onto it facing as it does, "Seated" is set, and once the animator has
/// passed through SitDownOnAisle the person is seated. With no free seat the behaviour ends at once.
/// </summary>
public class SeatOnRaftBehavior : ElevaidBehavior {
	private bool completeAfterMoving;
	private RaftSeat mySeat;
	private Animator myAnimator;
	private Person myPerson;
	private UserControls myUserControls;

	void Start () {
		completed = false;
		completeAfterMoving = false;
		myAnimator = GetComponent<Animator>();
		myAnimator.enabled = true;
		myPerson = GetComponent<Person>();
		mySeat = GameObject.Find(target).GetComponent<Slide>().GetAndLockCloserFreeSeat(transform.position);
		if (!mySeat) {
			completed = true;
			return;
		}
		transform.position = mySeat.transform.position;
		transform.rotation = mySeat.transform.rotation;
		if (myPerson is UserPassenger) {
			myUserControls = GetComponent<UserControls>();
			if (myUserControls.enabled) {
				myUserControls.DisableInteraction(false);
			}
		}
	}

	void Update () {
		if (!completed && !myAnimator.GetCurrentAnimatorStateInfo(0).IsName("SitDownOnAisle") && !myAnimator.IsInTransition(0)) {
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
		if (!completed && mySeat) {
			// Stopped early: the seat is given back and the person stays standing.
			mySeat.free = true;
			mySeat.GetComponent<Collider>().isTrigger = true;
			myAnimator.SetBool("Seated", false);
			if (myPerson is UserPassenger && myUserControls.enabled) {
				myUserControls.EnableInteraction();
			}
		}
		base.SafelyDestroy();
	}
}
