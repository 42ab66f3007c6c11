using UnityEngine;

/// <summary>
/// Steps out of an open floor-level door onto the wing: waits until nobody else is in the doorway,
/// turns to face out as the door does, triggers "ExitOnWings", and once the animator has passed
/// through that state stands outside (at the door's OutsideRespawnPlace, if it has one) with that
/// exit chosen.
/// </summary>
public class ExitFLDoorOnWingsBehavior : ElevaidBehavior {
	protected Door door;
	protected Person myPerson;
	private Animator myAnimator;
	private UserControls myUserControls;
	private bool triggered;

	protected virtual string AnimationName {
		get { return "ExitOnWings"; }
	}

	protected void Start () {
		completed = false;
		door = GameObject.Find(target).GetComponent<Door>();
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

	protected void Update () {
		if (completed || myAnimator.GetCurrentAnimatorStateInfo(0).IsName(AnimationName) || myAnimator.IsInTransition(0)) {
			return;
		}
		if (!triggered) {
			if (door.free) {
				door.free = false;
				transform.Rotate(0, Utils.FloorAngle(transform.rotation, door.transform.rotation), 0);
				myAnimator.SetTrigger(AnimationName);
				triggered = true;
			}
			return;
		}
		Transform landing = Landing();
		if (landing) {
			transform.position = landing.position;
		}
		myPerson.AssignSeat(null);
		myPerson.isSeated = false;
		myPerson.chosenExit = target;
		myPerson.currentAisles.Clear();
		door.free = true;
		if (myPerson is UserPassenger && myUserControls.enabled) {
			myUserControls.EnableInteraction();
		}
		completed = true;
	}

	// Where the person stands once out.
	protected virtual Transform Landing () {
		return door.transform.Find("OutsideRespawnPlace");
	}

	public override void SafelyDestroy () {
		// Stopped before getting out: the doorway is given back.
		if (!completed) {
			if (triggered) {
				door.free = true;
			}
			if (myPerson is UserPassenger && myUserControls.enabled) {
				myUserControls.EnableInteraction();
			}
		}
		base.SafelyDestroy();
	}
}
