/*
 * Ends a character's brace position: while the animator stays in KeepBracePosition, Update sets
 * Brace false on each frame with no transition running; once it has left, isBracing is cleared and
 * the behaviour completes.
 */
using UnityEngine;

public class UnbraceBehavior : ElevaidBehavior {
	private bool completeAfterMoving;
	private Animator myAnimator;
	private string animationName;
	private Person myPerson;
	
	
	void Start () {
		completed = false;
		completeAfterMoving = false;
		myAnimator = GetComponent<Animator>();
		myAnimator.enabled = true;

		myPerson = GetComponent<Person>();

		animationName = "KeepBracePosition";
	}
	
	
	void Update () {
		// A character not in this state at start completes at once.
		if(!myAnimator.GetCurrentAnimatorStateInfo(0).IsName(animationName)) {
			myPerson.isBracing = false;
			completeAfterMoving = true;
		}
		if(!myAnimator.IsInTransition(0)) {
			if(completeAfterMoving) {
				completed = true;
			} else {
				// trigger return from bracing
				myAnimator.SetBool("Brace", false);
			}
		}
	}

	public override void SafelyDestroy() {
		myAnimator.SetBool("Brace", false);
		myPerson.isBracing = false;
		base.SafelyDestroy();
	}
}
