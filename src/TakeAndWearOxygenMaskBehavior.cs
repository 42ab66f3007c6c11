using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Takes the nearest free oxygen mask within 2 floor units, moves it into the hand, then leaves it
/// on the head.
/// </summary>
public class TakeAndWearOxygenMaskBehavior : ElevaidBehavior {
	private bool completeAfterMoving;
	private Animator myAnimator;
	private Person myPerson;
	private UserControls myUserControls;
	// oxygen mask to taken from cabin when behavior is started
	private OxygenMask myOxygenMask;
	private Transform maskTransform;
	// flag to attach the mask to the hand bone
	private bool attachOnHand;
	// transform to use as placeholder for mask
	private Transform handMaskPlaceholder;

	void Start () {
		completed = false;
		attachOnHand = false;
		myAnimator = GetComponent<Animator>();
		myAnimator.enabled = true;
		myAnimator.SetInteger("IdleVariant", 0);
		myPerson = GetComponent<Person>();
		myOxygenMask = null;

		// find closest free mask
		List<MaskDistancePair> maskDistOrder = new List<MaskDistancePair>();
		foreach (OxygenMask oxyMask in SimulationManager.simulationManagerInstance.oxygenMaskList) {
			float currentDistance = Utils.FloorDistance(oxyMask.transform.position, transform.position);
			if(currentDistance < 2f) {
				maskDistOrder.Add(new MaskDistancePair(oxyMask, currentDistance));
			}
		}
		foreach(MaskDistancePair item in maskDistOrder.OrderBy(pair => pair.distance).ToArray()) {
			// Crew wear no mask, so they take none from the passengers.
			if(item.mask.free && !(myPerson is CrewMember)) {
				myOxygenMask = item.mask;
				// The mask is marked taken at once, so other characters starting this frame choose
				// a different one.
				item.mask.free = false;
				break;
			}
		}
		if(myOxygenMask) {
			maskTransform = myOxygenMask.transform.Find("OxygenMask/Mask");
		} else {
			// With no free mask nearby the behaviour is complete at once, and Update plays no
			// animation.
			completed = true;
		}

		if(myPerson is CrewMember) {
			// no oxygen mask to wear
			// the first oxygen pipe which comes out is usually given to a person and not taken from a person
			completed = true;
		} else {
			completeAfterMoving = false;

			handMaskPlaceholder = Utility.RecursiveSearch(transform, "HandMaskPlaceholder");

			// disable interaction
			// no animation yet is using oxygen mask
			if(myPerson is UserPassenger) {
				myUserControls = GetComponent<UserControls>();
				if(myUserControls.enabled) {
					myUserControls.DisableInteraction(false);
				}
			}
		}
	}

	void Update () {
		if(completed) {
			return;
		}
		AnimatorStateInfo state = myAnimator.GetCurrentAnimatorStateInfo(0);
		if(state.IsName("TakeMask_PRE")) {
			if(state.normalizedTime > 0.55f) {
				attachOnHand = true;
			}
		} else if(state.IsName("SlipMask_POST")) {
			// the mask is now attached right behind the ears
			attachOnHand = false;
			myPerson.oxygenMask = maskTransform;
		} else if(state.IsName("Tighten_POST")) {
			completeAfterMoving = true;
		} else if(!state.IsName("TakeMask_POST") && !state.IsName("SlipMask_PRE") && !state.IsName("Tighten_PRE") && !myAnimator.IsInTransition(0)) {
			if(completeAfterMoving) {
				if(myPerson is UserPassenger && myUserControls.enabled) {
					myUserControls.EnableInteraction();
				}
				completed = true;
			} else if(!myPerson.isSeated) {
				// if walking, stop to take the controller
				myAnimator.SetBool("Seated", true);
			} else {
				myAnimator.SetTrigger("WearOxygenMask");
			}
		}
	}

	/// <summary>
	/// This runs in LateUpdate so it overrides the animated pose for the frame. The mask top is
	/// given a fixed offset and turned -80 degrees while the mask is held.
	/// </summary>
	void LateUpdate() {
		// keep the mask in the middle of the hand
		if(attachOnHand) {
			maskTransform.position = handMaskPlaceholder.position;
			maskTransform.rotation = handMaskPlaceholder.rotation;
			maskTransform.Find("Top").localPosition = new Vector3(0.15f, 0, 0.15f);
			maskTransform.Find("Top").localRotation = Quaternion.Euler(0,-80,0);
		}
	}

	public override void SafelyDestroy() {
		myPerson.oxygenMask = maskTransform;
		if(myPerson is UserPassenger && myUserControls.enabled) {
			myUserControls.EnableInteraction();
		}
		base.SafelyDestroy();
	}

	private class MaskDistancePair {
		public OxygenMask mask;
		public float distance;

		public MaskDistancePair(OxygenMask mask, float distance) {
			this.mask = mask;
			this.distance = distance;
		}
	}
}
