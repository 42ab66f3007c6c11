using UnityEngine;

/// <summary>
/// Leans sideways, bent down in the aisle, towards the seat row on the target side ("Left" or
/// "Right"): triggers "Lean"+side and completes once the animator has passed through that state.
/// </summary>
public class LeanBehavior : ElevaidBehavior {
	private bool completeAfterMoving;
	private Animator myAnimator;
	private string animationName;

	void Start () {
		completed = false;
		completeAfterMoving = false;
		myAnimator = GetComponent<Animator>();
		myAnimator.enabled = true;
		animationName = "Lean" + target;
	}

	void Update () {
		if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName(animationName) && !myAnimator.IsInTransition(0)) {
			if (completeAfterMoving) {
				completed = true;
			} else {
				myAnimator.SetTrigger(animationName);
				completeAfterMoving = true;
			}
		}
	}

	public override void SafelyDestroy () {
		// A lean that has not begun yet is called off.
		if (!completed) {
			myAnimator.ResetTrigger(animationName);
		}
		base.SafelyDestroy();
	}
}
