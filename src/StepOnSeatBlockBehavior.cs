using UnityEngine;
using System.Collections;
using System.Linq;
	
/// <summary>
/// Moves a passenger from the aisle sideways onto the free seat on the side named by target, next
/// to the passenger's non-full-width aisle.
/// </summary>
public class StepOnSeatBlockBehavior : ElevaidBehavior {
	private bool completeAfterMoving;
	private Passenger passenger;
	private Animator myAnimator;
	// seat to which a Person should move
	private Seat destinationSeat;
	// position where a user should move to in order to continue with step
	private Vector3 targetStartPosition;
	// rotation where a user should have in order to continue with step
	private Quaternion targetStartRotation;
	private string animationName;
	// UserPassenger can control a character with enabled controls
	private UserControls myUserControls;
	private Transform myTransform;

	void Start () {
		completed = false;
		completeAfterMoving = false;
		passenger = GetComponent<Passenger>();
		myTransform = GetComponent<Transform>();
		Aisle aisle = passenger.currentAisles.Find(x => x.aislePosition != Aisle.AislePosition.FullWidth);
		// This assumes the passenger stands in at least one aisle that is not FullWidth, because
		// Find returns null otherwise.
		destinationSeat = passenger.GetSeatOnAisleOnSide(target, aisle.aislePosition);

		// disable interaction for UserPassenger
		if(passenger is UserPassenger) {
			myUserControls = GetComponent<UserControls>();
			// only disable interaction if controls are active
			if(myUserControls.enabled) {
				myUserControls.DisableInteraction(false);
			}
		}

		myAnimator = GetComponent<Animator>();
		myAnimator.enabled = true;

		// get the target position of the first step
		// facing home seat
		if(passenger.IsFacedTowardsFront()) {
			animationName = "StepOn" + target + "SeatBlockFrontFacing";
			if(passenger is UserPassenger) {
				// Only a user passenger is first moved onto the aisle centre line in line with the
				// seat. Back-facing users stand 0.5 further along z and turn 180 degrees.
				targetStartPosition = new Vector3(aisle.GetComponent<Transform>().position.x, myTransform.position.y, destinationSeat.gameObject.GetComponent<Transform>().position.z);
				targetStartRotation = Quaternion.identity;
			}
		} else { // facing away from seat
			animationName = "StepOn" + target + "SeatBlockBackFacing";
			if(passenger is UserPassenger) {
				targetStartPosition = new Vector3(aisle.GetComponent<Transform>().position.x, myTransform.position.y, destinationSeat.gameObject.GetComponent<Transform>().position.z+0.5f);
				targetStartRotation = Quaternion.Euler(0,180,0);
			}
		}
	}

	void Update () {
		if(!myAnimator.GetCurrentAnimatorStateInfo(0).IsName(animationName) && !myAnimator.IsInTransition(0)) {
			if(completeAfterMoving) {
				if(passenger is UserPassenger && myUserControls.enabled) {
					// finish movement precisely
					// camera reset
					myTransform.position = destinationSeat.gameObject.transform.position;
					myTransform.rotation = new Quaternion(0,0,0,0);
					myUserControls.EnableInteraction();
				}
				completed = true;
			} else {
				if(destinationSeat.free) {
					// The seat is taken before the step starts, so another passenger sees it as
					// not free. This runs only while the animator is outside the step state, so it
					// can happen again before the step begins.
					passenger.AssignSeat(destinationSeat);
					StartCoroutine(StartStep());
				}
			}
		}
	}
	
	IEnumerator StartStep() {
		if(passenger is UserPassenger) {
			float time = 0;
			Vector3 startPos = myTransform.position;
			Quaternion startRot = myTransform.rotation;
			
			while (Vector3.Distance(myTransform.position, targetStartPosition) > 0.1f || Quaternion.Angle(myTransform.rotation, targetStartRotation) > 5) {
				// SmoothStep over 0.5 s. The loop ends within 0.1 units and 5 degrees of the
				// target. Past 0.5 s alpha stays at 1, so the loop then ends on the next frame.
				float alpha = Mathf.SmoothStep(0.0f, 1.0f, time / 0.5f);
				myTransform.position = Vector3.Lerp(startPos, targetStartPosition, alpha);
				myTransform.rotation = Quaternion.Lerp(startRot, targetStartRotation, alpha);
				time += Time.deltaTime;
				yield return null;
			}
		}
		// needs to wait for idlestance otherwise breaks
		while(!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Locomotion.Idle")) {
			// Polled every 0.5 s instead of every frame, which adds up to half a second of delay.
			yield return new WaitForSeconds(0.5f);
		}
		if(passenger.IsFacedTowardsFront()) {
			myAnimator.SetBool("Backwards", false);
		} else {
			myAnimator.SetBool("Backwards", true);
		}
		myAnimator.SetBool("OnSeatBlock", true);
		myAnimator.SetTrigger("SideStep" + target);

		// wait for the step to complete before teleport user to seat
		while(!myAnimator.GetCurrentAnimatorStateInfo(0).IsName(animationName)) {
			yield return new WaitForSeconds(0.5f);
		}
		completeAfterMoving = true;
	}
	
	public override void SafelyDestroy() {
		if(!completed) {
			if(passenger is UserPassenger && myUserControls.enabled) {
				myUserControls.EnableInteraction();
			}
			// ensure no teleportation
			if(passenger.currentSeat != null && passenger.currentSeat.row != 0) {
				transform.position = passenger.currentSeat.gameObject.transform.position;
			}
		}
		base.SafelyDestroy();
	}
}
