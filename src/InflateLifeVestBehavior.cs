using UnityEngine;

/// <summary>
/// Pulls the tabs of the life vest being worn: triggers "InflateLifeVest" and, once the animator
/// has passed through that state, the vest is inflated (its mesh's blend shape 0, the deflated
/// shape, goes to 0).
/// </summary>
public class InflateLifeVestBehavior : ElevaidBehavior {
	private bool completeAfterMoving;
	private Person myPerson;
	private Animator myAnimator;

	void Start () {
		completed = false;
		completeAfterMoving = false;
		myPerson = GetComponent<Person>();
		myAnimator = GetComponent<Animator>();
		myAnimator.enabled = true;
	}

	void Update () {
		if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("InflateLifeVest") && !myAnimator.IsInTransition(0)) {
			if (completeAfterMoving) {
				Inflate();
				completed = true;
			} else {
				myAnimator.SetTrigger("InflateLifeVest");
				completeAfterMoving = true;
			}
		}
	}

	void Inflate () {
		myPerson.hasInflatedLiveVest = true;
		Transform vest = Utility.RecursiveSearch(transform, "LifeVest");
		if (vest && vest.GetComponent<SkinnedMeshRenderer>()) {
			vest.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 0);
		}
	}

	public override void SafelyDestroy () {
		// Once the tabs are pulled the vest inflates anyway.
		if (completeAfterMoving && !completed) {
			Inflate();
		}
		base.SafelyDestroy();
	}
}
