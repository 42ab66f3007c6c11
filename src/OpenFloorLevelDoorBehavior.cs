using UnityEngine;

/// <summary>
/// Opens a floor-level door: triggers "OpenFloorLevelDoor", the right hand reaching for the door's
/// handTarget meanwhile, and once the animator has passed through that state pulls the handle
/// (Door.StartOpeningFloorLevel), asking the door's slide to deploy. It completes when the door is
/// open; a door that cannot be opened stays shut, and the behaviour completes after the attempt.
/// </summary>
public class OpenFloorLevelDoorBehavior : ElevaidBehavior {
	private Door door;
	private Animator myAnimator;
	private Person myPerson;
	private UserControls myUserControls;
	private bool triggered;
	private bool pulled;

	void Start () {
		completed = false;
		door = GameObject.Find(target).GetComponent<Door>();
		myAnimator = GetComponent<Animator>();
		myAnimator.enabled = true;
		myPerson = GetComponent<Person>();
		// A door already open or opening is only waited for.
		triggered = pulled = door.open || door.opening;
		if (myPerson is UserPassenger) {
			myUserControls = GetComponent<UserControls>();
			if (myUserControls.enabled) {
				myUserControls.DisableInteraction(false);
			}
		}
	}

	void Update () {
		if (completed || myAnimator.GetCurrentAnimatorStateInfo(0).IsName("OpenFloorLevelDoor") || myAnimator.IsInTransition(0)) {
			return;
		}
		if (!triggered) {
			myAnimator.SetTrigger("OpenFloorLevelDoor");
			triggered = true;
		} else if (!pulled) {
			pulled = true;
			if (door.openable) {
				door.StartOpeningFloorLevel();
				// An armed door deploys its slide as it opens, even if the crew member is called away meanwhile.
				if (door.GetComponent<Slide>()) {
					door.GetComponent<Slide>().deployingRequested = true;
				}
			}
		} else if (door.open || !door.opening) {
			if (myPerson is UserPassenger && myUserControls.enabled) {
				myUserControls.EnableInteraction();
			}
			completed = true;
		}
	}

	void OnAnimatorIK () {
		if (triggered && !pulled && door.handTarget) {
			myAnimator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
			myAnimator.SetIKPosition(AvatarIKGoal.RightHand, door.handTarget.position);
		}
	}

	public override void SafelyDestroy () {
		// A handle already pulled leaves the door opening; the person only gets control back.
		if (!completed && myPerson is UserPassenger && myUserControls.enabled) {
			myUserControls.EnableInteraction();
		}
		base.SafelyDestroy();
	}
}
