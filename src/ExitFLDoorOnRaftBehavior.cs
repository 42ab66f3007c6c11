using UnityEngine;

/// <summary>
/// Jumps out of an open floor-level door onto its slide-raft, as ExitFLDoorOnWings does on the
/// wing but with "ExitOnRaft": the person lands by the first free seat of the raft (or, with no
/// raft seat, at the door's OutsideRespawnPlace).
/// </summary>
public class ExitFLDoorOnRaftBehavior : ExitFLDoorOnWingsBehavior {
	protected override string AnimationName {
		get { return "ExitOnRaft"; }
	}

	protected override Transform Landing () {
		Slide raft = door.GetComponent<Slide>();
		RaftSeat seat = raft ? raft.GetFirstFreeSeat(myPerson is UserPassenger) : null;
		return seat ? seat.transform : base.Landing();
	}
}
