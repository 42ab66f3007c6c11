using UnityEngine;

/// <summary>
/// Buckles the seat belt: triggers "FastenSeatBelt" and, once the animator has passed through
/// that state, marks the belt fastened.
/// </summary>
public class FastenSeatBeltBehavior : ElevaidBehavior {
	private bool completeAfterMoving;
	private Person myCharacter;
	private Animator animator;

	void Start () {
		completed = false;
		completeAfterMoving = false;
		myCharacter = GetComponent<Person>();
		animator = GetComponent<Animator>();
		animator.enabled = true;
	}

	void Update () {
		if (!animator.GetCurrentAnimatorStateInfo(0).IsName("FastenSeatBelt") && !animator.IsInTransition(0)) {
			if (completeAfterMoving) {
				myCharacter.hasSeatBeltFastened = true;
				completed = true;
			} else {
				animator.SetTrigger("FastenSeatBelt");
				completeAfterMoving = true;
			}
		}
	}

	public override void SafelyDestroy () {
		// Once triggered, the buckling plays to its end, so the flag follows the animation.
		if (completeAfterMoving) {
			myCharacter.hasSeatBeltFastened = true;
		}
		base.SafelyDestroy();
	}
}
