/*
 * Plain data for one cabin seat: its object, row, column and left, central or right block. A new
 * seat starts free.
 */
using UnityEngine;
using Schemas;

[System.Serializable]
public class Seat {
	public GameObject gameObject;
	public int row;
	public SeatColumnType column;
	public bool free;
	public SeatColumnBlockType columnBlock;

	public Seat(GameObject gameObject, int row, SeatColumnType column, SeatColumnBlockType columnBlock)
	{
		this.gameObject = gameObject;
		this.row = row;
		this.column = column;
		this.free = true;
		this.columnBlock = columnBlock;
	}
}
