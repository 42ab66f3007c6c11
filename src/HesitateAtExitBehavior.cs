using UnityEngine;

/// <summary>
/// Stops at the exit and hesitates before going through: the walk is stopped, "HesitateAtExit" is
/// triggered, and the behaviour completes once the animator has passed through that state.
/// </summary>
public class HesitateAtExitBehavior : ElevaidBehavior {
	private bool completeAfterMoving;
	private Animator myAnimator;

	void Start () {
		completed = false;
		completeAfterMoving = false;
		myAnimator = GetComponent<Animator>();
		myAnimator.enabled = true;
		new ElevaidLocomotion(myAnimator).Stop();
	}

	void Update () {
		if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("HesitateAtExit") && !myAnimator.IsInTransition(0)) {
			if (completeAfterMoving) {
				completed = true;
			} else {
				myAnimator.SetTrigger("HesitateAtExit");
				completeAfterMoving = true;
			}
		}
	}
}
