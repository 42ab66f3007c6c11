using UnityEngine;
using Schemas;

public class Passenger : Person {
	// Save this for when returning on seat
	public Seat initialSeat;
	// Whether the passenger has or does not have (e.g. throws his luggage) luggage
	public bool hasLuggage;
	/// <summary>
	/// Together with hasLuggage this tells apart passengers who never had luggage and those who
	/// dropped it.
	/// </summary>
	public bool hadLuggage;
	
	// Whether the passenger has just been instantiated
	private bool initSeat;

	protected override void Awake() {
		base.Awake();
		initSeat = true;
		hasLuggage = false;
		hadLuggage = false;
		personAnimator.SetBool("OnSeatBlock", true);
	}
	
	protected override void Update () {
		// The seat may be assigned after Awake, so the snap to the seat waits until one exists and
		// then runs once.
		if(initSeat && currentSeat != null) {
			// Seats whose scene object was not found keep the passenger where it spawned.
			if(currentSeat.gameObject != null) {
				transform.position = currentSeat.gameObject.transform.position;
				transform.rotation = currentSeat.gameObject.transform.rotation;
			}
			initSeat = false;
		}
		base.Update();
	}
	
	public void AssignInitialSeat(Seat initialSeat) {
		this.initialSeat = initialSeat;
		AssignSeat(initialSeat);
	}
	
	public bool IsSeatUnderMyLuggage(Seat nearSeat) {
		return plane.IsSeatUnderLuggage(nearSeat, initialSeat);
	}
}
