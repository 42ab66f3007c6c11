/*
 * Tracks whether the user passenger overlaps this raft seat through trigger callbacks. Slide fills
 * the row, column and free fields when it creates the component.
 */
using UnityEngine;

[System.Serializable]
public class RaftSeat : MonoBehaviour {
	public GameObject myGameObject;
	public int row;
	public Schemas.SeatColumnType column;
	public bool free;
	public bool occupiedByUser;

	void OnTriggerEnter(Collider other)
	{
		// Only counts while the collider is a trigger. Once Slide locks the seat and makes its
		// collider solid, occupiedByUser stops changing.
		if (GetComponent<Collider>().isTrigger)
		{
			if (other.GetComponent<UserPassenger>())
			{
				this.occupiedByUser = true;
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (GetComponent<Collider>().isTrigger)
		{
			if (other.GetComponent<UserPassenger>())
			{
				this.occupiedByUser = false;
			}
		}
	}
}
