using UnityEngine;

/// <summary>
/// Climbs out through an open overwing exit from the seat beside it: leaves the seat block,
/// triggers "OverwingExit"+side (the side that the door's name gives), and once the animator has
/// passed through that state stands outside the exit (at its OutsideRespawnPlace, if it has one),
/// with the seat left and that exit chosen.
/// </summary>
public class ExitOverwingDoorBehavior : ElevaidBehavior {
	private Door door;
	private Animator myAnimator;
	private Person myPerson;
	private UserControls myUserControls;
	private string animationName;
	private bool triggered;

	void Start () {
		completed = false;
		door = GameObject.Find(target).GetComponent<Door>();
		myAnimator = GetComponent<Animator>();
		myAnimator.enabled = true;
		myPerson = GetComponent<Person>();
		animationName = "OverwingExit" + (door.name.Contains("Left") || door.name.EndsWith("L") ? "Left" : "Right");
		if (myPerson is UserPassenger) {
			myUserControls = GetComponent<UserControls>();
			if (myUserControls.enabled) {
				myUserControls.DisableInteraction(false);
			}
		}
	}

	void Update () {
		if (completed || myAnimator.GetCurrentAnimatorStateInfo(0).IsName(animationName) || myAnimator.IsInTransition(0)) {
			return;
		}
		if (!triggered) {
			myAnimator.SetBool("OnSeatBlock", false);
			myAnimator.SetTrigger(animationName);
			triggered = true;
			return;
		}
		myPerson.AssignSeat(null);
		myPerson.isSeated = false;
		myPerson.chosenExit = target;
		myPerson.currentAisles.Clear();
		Transform outside = door.transform.Find("OutsideRespawnPlace");
		if (outside) {
			transform.position = outside.position;
			transform.rotation = outside.rotation;
		}
		if (myPerson is UserPassenger && myUserControls.enabled) {
			myUserControls.EnableInteraction();
		}
		completed = true;
	}

	public override void SafelyDestroy () {
		// Stopped before getting out: back on the seat block.
		if (!completed) {
			myAnimator.SetBool("OnSeatBlock", true);
			if (myPerson is UserPassenger && myUserControls.enabled) {
				myUserControls.EnableInteraction();
			}
		}
		base.SafelyDestroy();
	}
}
