/*
 * One seat row with separate left, central and right arrays sized by the constructor counts. Their
 * entries start null, alongside the row's class and its spacing from the previous row.
 */
using UnityEngine;
using Schemas;

[System.Serializable]
public class SeatRow {
	public int rowNumber;
	public SeatClassType seatClass;
	public Seat[] leftSeats;
	public Seat[] centralSeats;
	public Seat[] rightSeats;
	public float distanceFromPrevious;

	public SeatRow (int rowNumber, SeatClassType seatClass, int leftSeatsCount, int centralSeatsCount, int rightSeatsCount, float distanceFromPrevious)
	{
		this.rowNumber = rowNumber;
		this.seatClass = seatClass;
		this.leftSeats = new Seat[leftSeatsCount];
		this.centralSeats = new Seat[centralSeatsCount];
		this.rightSeats = new Seat[rightSeatsCount];
		this.distanceFromPrevious = distanceFromPrevious;
	}
}
