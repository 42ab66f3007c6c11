using UnityEngine;

/// <summary>
/// Opens an overwing exit from the seat beside it: triggers "OpenOverwingDoor"+side (the side
/// that the door's name gives), the door counting as opening meanwhile. Once the animator has
/// passed through that state the hatch is let go (it falls, and walkers avoid it), the door is
/// open and its slide is asked to deploy.
/// </summary>
public class OpenOverwingDoorBehavior : ElevaidBehavior {
	private Door door;
	private Animator myAnimator;
	private Person myPerson;
	private UserControls myUserControls;
	private string animationName;
	private bool triggered;

	void Start () {
		door = GameObject.Find(target).GetComponent<Door>();
		// An exit already open needs no opening.
		completed = door.open;
		myAnimator = GetComponent<Animator>();
		myAnimator.enabled = true;
		myPerson = GetComponent<Person>();
		animationName = "OpenOverwingDoor" + (door.name.Contains("Left") || door.name.EndsWith("L") ? "Left" : "Right");
		if (!completed && myPerson is UserPassenger) {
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
			myAnimator.SetTrigger(animationName);
			door.opening = true;
			triggered = true;
			return;
		}
		if (door.doorModel && !door.doorModel.GetComponent<Rigidbody>()) {
			door.doorModel.AddComponent<Rigidbody>();
			door.doorModel.AddComponent<NavMeshObstacle>();
		}
		door.opening = false;
		door.open = true;
		// An overwing exit's slide is the wing's, named as BooleanCondition maps it ("LeftOverwing1" -> "LeftOverwingSlide").
		GameObject slideObject = door.GetComponent<Slide>() || !door.name.Contains("Overwing") ? door.gameObject : GameObject.Find(door.name.Substring(0, door.name.Length - 1) + "Slide");
		if (slideObject && slideObject.GetComponent<Slide>()) {
			slideObject.GetComponent<Slide>().deployingRequested = true;
		}
		if (myPerson is UserPassenger && myUserControls.enabled) {
			myUserControls.EnableInteraction();
		}
		completed = true;
	}

	public override void SafelyDestroy () {
		// Stopped before the hatch was let go: the door stays shut.
		if (!completed) {
			door.opening = false;
			if (myPerson is UserPassenger && myUserControls.enabled) {
				myUserControls.EnableInteraction();
			}
		}
		base.SafelyDestroy();
	}
}
