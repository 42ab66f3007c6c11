/*
 * Builds a cabin model from an XML seat map loaded through Unity Resources, then answers seat and
 * aisle queries against it. InitSeats must run first: it fills seatRows, keeps the deserialized
 * map for the overwing exit lookups, and creates three per-row aisle occupancy arrays that all
 * start free. Queries find a row by its number and walk the left, central or right seat arrays of
 * that row. GetNearbyAislePosition maps a seat to the aisle beside it, and the free, lock and
 * unlock methods use that result to pick an occupancy array. The luggage helpers combine the
 * neighbour walks with this aisle rule.
 */
using System;
using System.IO;
using UnityEngine;
using System.Xml.Serialization;
using Schemas;

[System.Serializable]
// Airplane contains a collection of seat rows
public class Airplane {
	/// <summary>
	/// Rows are stored in row-set order, then in ascending row number within each set; each aisle
	/// array index refers to the same row as the seatRows index.
	/// </summary>
	public SeatRow[] seatRows;
	/// <summary>
	/// One flag per seatRows index, true while that stretch of aisle is free; the central and right
	/// arrays follow the same layout.
	/// </summary>
	private bool[] leftAisleFree;
	private bool[] centralAisleFree;
	private bool[] rightAisleFree;
	/// <summary>
	/// Kept after InitSeats so that the overwing exit queries can read OverwingExits later.
	/// </summary>
	private SeatMapType seatMapType;

	// Call in Start of other scripts to trigger XML reading so that airplane information is filled in
	public void InitSeats(string seatMapName) {
		// Read XML for airplane information from the seat map resource
		TextAsset seatMapAsset = (TextAsset) Resources.Load("XML/SeatMaps/"+seatMapName);
		// If the resource is not found, the method returns early and leaves seatRows and the aisle
		// arrays unassigned.
		if(seatMapAsset) {
			XmlSerializer serializer = new XmlSerializer(typeof(SeatMapType));
			using (StringReader reader = new StringReader(seatMapAsset.text)) {
				seatMapType = (SeatMapType) serializer.Deserialize(reader);
			}
			// Row bounds are inclusive, hence the +1: row sets 1–10 and 12–30 give 10 + 19 = 29
			// rows.
			int numberOfSeatRows = 0;
			for(int seatRowSetIndex = 0; seatRowSetIndex < seatMapType.SeatRowSets.Length; seatRowSetIndex++) {
				numberOfSeatRows += seatMapType.SeatRowSets[seatRowSetIndex].ToRow - seatMapType.SeatRowSets[seatRowSetIndex].FromRow + 1;
			}
			seatRows = new SeatRow[numberOfSeatRows];
			int currentSeatRow = 0;
			// The second pass visits the sets in the same order as the count above, so
			// currentSeatRow runs continuously across all sets and ends exactly at the array
			// length.
			for(int currentSeatRowSet = 0; currentSeatRowSet < seatMapType.SeatRowSets.Length; currentSeatRowSet++) {
				SeatRowSetType seatRowSet = seatMapType.SeatRowSets[currentSeatRowSet];
				for(int rowNumber = seatRowSet.FromRow; rowNumber <= seatRowSet.ToRow; rowNumber++) {
					// Reading from the seat row configuration
					int numberOfLeftSeats = 0;
					int numberOfMiddleSeats = 0;
					int numberOfRightSeats = 0;
					// A block missing from the XML deserializes as null and is treated as zero
					// seats.
					if(seatRowSet.SeatRowConfiguration.LeftSeatBlock != null) {
						numberOfLeftSeats = seatRowSet.SeatRowConfiguration.LeftSeatBlock.Length;
					}
					if(seatRowSet.SeatRowConfiguration.CentralSeatBlock != null) {
						numberOfMiddleSeats = seatRowSet.SeatRowConfiguration.CentralSeatBlock.Length;
					}
					if(seatRowSet.SeatRowConfiguration.RightSeatBlock != null) {
						numberOfRightSeats = seatRowSet.SeatRowConfiguration.RightSeatBlock.Length;
					}
					seatRows[currentSeatRow] = new SeatRow(rowNumber, seatRowSet.SeatClass,
					                                       numberOfLeftSeats, numberOfMiddleSeats, numberOfRightSeats, 0f);
					for(int currentSeat = 0; currentSeat < numberOfLeftSeats; currentSeat++) {
						SeatIdentifiersType currentSeatIds = seatRowSet.SeatRowConfiguration.LeftSeatBlock[currentSeat];
						// The scene object name is the placeholder prefix if one is given,
						// otherwise the column's string form, followed by the row number padded to
						// two digits: a column whose string is A gives "A07" in row 7 and "A12" in
						// row 12. The central and right blocks below build names the same way.
						string seatName = string.Empty;
						if(currentSeatIds.PlaceHolderPrefix != null) {
							seatName = currentSeatIds.PlaceHolderPrefix;
						} else {
							seatName = currentSeatIds.SeatColumn.ToString();
						}
						if(rowNumber < 10) {
							seatName += "0" + rowNumber;
						} else {
							seatName += rowNumber;
						}
						// GameObject.Find returns null when no active object has that name, and
						// the Seat is still created in that case.
						seatRows[currentSeatRow].leftSeats[currentSeat] = new Seat(GameObject.Find(seatName), rowNumber,
						                                                           currentSeatIds.SeatColumn, SeatColumnBlockType.Left);
					}
					for(int currentSeat = 0; currentSeat < numberOfMiddleSeats; currentSeat++) {
						SeatIdentifiersType currentSeatIds = seatRowSet.SeatRowConfiguration.CentralSeatBlock[currentSeat];
						string seatName = string.Empty;
						if(currentSeatIds.PlaceHolderPrefix != null) {
							seatName = currentSeatIds.PlaceHolderPrefix;
						} else {
							seatName = currentSeatIds.SeatColumn.ToString();
						}
						if(rowNumber < 10) {
							seatName += "0" + rowNumber;
						} else {
							seatName += rowNumber;
						}
						seatRows[currentSeatRow].centralSeats[currentSeat] = new Seat(GameObject.Find(seatName), rowNumber,
						                                                              currentSeatIds.SeatColumn, SeatColumnBlockType.Central);
					}
					for(int currentSeat = 0; currentSeat < numberOfRightSeats; currentSeat++) {
						SeatIdentifiersType currentSeatIds = seatRowSet.SeatRowConfiguration.RightSeatBlock[currentSeat];
						string seatName = string.Empty;
						if(currentSeatIds.PlaceHolderPrefix != null) {
							seatName = currentSeatIds.PlaceHolderPrefix;
						} else {
							seatName = currentSeatIds.SeatColumn.ToString();
						}
						if(rowNumber < 10) {
							seatName += "0" + rowNumber;
						} else {
							seatName += rowNumber;
						}
						seatRows[currentSeatRow].rightSeats[currentSeat] = new Seat(GameObject.Find(seatName), rowNumber,
						                                                            currentSeatIds.SeatColumn, SeatColumnBlockType.Right);
					}
					// Advances once per row, after all three blocks are filled.
					currentSeatRow++;
				}
			}
		} else {
			return;
		}
		// Setup arrays dedicated to the status of the aisle between seat rows
		leftAisleFree = new bool[seatRows.Length];
		for(int seatIndex = 0; seatIndex < leftAisleFree.Length; seatIndex++) {
			leftAisleFree[seatIndex] = true;
		}
		centralAisleFree = new bool[seatRows.Length];
		for(int seatIndex = 0; seatIndex < centralAisleFree.Length; seatIndex++) {
			centralAisleFree[seatIndex] = true;
		}
		rightAisleFree = new bool[seatRows.Length];
		for(int seatIndex = 0; seatIndex < rightAisleFree.Length; seatIndex++) {
			rightAisleFree[seatIndex] = true;
		}
	}

	// Find the seat row given its row number
	private SeatRow FindSeatRow(int rowNumber) {
		// A linear search by row number, so row numbers need not be contiguous; null when no row
		// has that number.
		for(int rowIndex = 0; rowIndex < seatRows.Length; rowIndex++) {
			if(seatRows[rowIndex].rowNumber == rowNumber) {
				return seatRows[rowIndex];
			}
		}
		return null;
	}
	
	// Find the seat given its seat ID
	public Seat FindSeat(int row, SeatColumnType column) {
		// Searches the left, central and right blocks in that order and returns the first seat
		// whose column matches; null if either the row or the column is absent.
		SeatRow seatRow = FindSeatRow(row);
		if(seatRow == null) {
			return null;
		}
		for(int seatIndex = 0; seatIndex < seatRow.leftSeats.Length; seatIndex++) {
			if(seatRow.leftSeats[seatIndex].column == column) {
				return seatRow.leftSeats[seatIndex];
			}
		}
		for(int seatIndex = 0; seatIndex < seatRow.centralSeats.Length; seatIndex++) {
			if(seatRow.centralSeats[seatIndex].column == column) {
				return seatRow.centralSeats[seatIndex];
			}
		}
		for(int seatIndex = 0; seatIndex < seatRow.rightSeats.Length; seatIndex++) {
			if(seatRow.rightSeats[seatIndex].column == column) {
				return seatRow.rightSeats[seatIndex];
			}
		}
		return null;
	}
	
	// Retrieve the seat on the left
	public Seat GetSeatOnLeft(Seat seat) {
		SeatRow seatRow = FindSeatRow(seat.row);
		// Moves only within the seat's own block. The first seat of a block gets null, even if
		// another block lies across the aisle. A null is also returned if the seat's column is not
		// found in its block.
		switch(seat.columnBlock) {
		case SeatColumnBlockType.Left:
			for(int seatIndex = 0; seatIndex < seatRow.leftSeats.Length; seatIndex++) {
				if(seatRow.leftSeats[seatIndex].column == seat.column && seatIndex > 0) {
					return seatRow.leftSeats[seatIndex-1];
				}
			}
			break;
		case SeatColumnBlockType.Central:
			for(int seatIndex = 0; seatIndex < seatRow.centralSeats.Length; seatIndex++) {
				if(seatRow.centralSeats[seatIndex].column == seat.column && seatIndex > 0) {
					return seatRow.centralSeats[seatIndex-1];
				}
			}
			break;
		case SeatColumnBlockType.Right:
			for(int seatIndex = 0; seatIndex < seatRow.rightSeats.Length; seatIndex++) {
				if(seatRow.rightSeats[seatIndex].column == seat.column && seatIndex > 0) {
					return seatRow.rightSeats[seatIndex-1];
				}
			}
			break;
		}
		return null;
	}
	
	// Retrieve the seat on the right
	public Seat GetSeatOnRight(Seat seat) {
		SeatRow seatRow = FindSeatRow(seat.row);
		// Mirrors GetSeatOnLeft: the last seat of a block has no right neighbour and yields null.
		switch(seat.columnBlock) {
		case SeatColumnBlockType.Left:
			for(int seatIndex = 0; seatIndex < seatRow.leftSeats.Length; seatIndex++) {
				if(seatRow.leftSeats[seatIndex].column == seat.column && seatIndex < seatRow.leftSeats.Length-1) {
					return seatRow.leftSeats[seatIndex+1];
				}
			}
			break;
		case SeatColumnBlockType.Central:
			for(int seatIndex = 0; seatIndex < seatRow.centralSeats.Length; seatIndex++) {
				if(seatRow.centralSeats[seatIndex].column == seat.column && seatIndex < seatRow.centralSeats.Length-1) {
					return seatRow.centralSeats[seatIndex+1];
				}
			}
			break;
		case SeatColumnBlockType.Right:
			for(int seatIndex = 0; seatIndex < seatRow.rightSeats.Length; seatIndex++) {
				if(seatRow.rightSeats[seatIndex].column == seat.column && seatIndex < seatRow.rightSeats.Length-1) {
					return seatRow.rightSeats[seatIndex+1];
				}
			}
			break;
		}
		return null;
	}

	// Check whether the current seat is on target wing exit block
	public bool IsSeatOnOverwingExitBlock(Seat seat, string target) {
		// Only the first exit with a matching Name is checked. The result is true only if the seat
		// has that exit's row and block. With no OverwingExits or no matching name, the result is
		// false.
		if(seatMapType.OverwingExits != null) {
			for(int exitIndex = 0; exitIndex < seatMapType.OverwingExits.Length; exitIndex++) {
				if(seatMapType.OverwingExits[exitIndex].Name == target) {
					return seat.row == seatMapType.OverwingExits[exitIndex].Row
						&& seat.columnBlock == seatMapType.OverwingExits[exitIndex].SeatColumnBlock;
				}
			}
		}
		return false;
	}
	
	// Retrieve the seat on the aisle closest to a given overwing exit
	public Seat GetSeatOnAisleNearOverwingExit(string target) {
		if(seatMapType.OverwingExits != null) {
			for(int exitIndex = 0; exitIndex < seatMapType.OverwingExits.Length; exitIndex++) {
				if(seatMapType.OverwingExits[exitIndex].Name == target) {
					// For a left-block exit, the last left seat is returned; for a right-block
					// exit, the first right seat. These are the same block ends treated as aisle
					// seats elsewhere in this class. An exit in the central block, or a row that
					// is not found, yields null.
					SeatRow seatRow = FindSeatRow(seatMapType.OverwingExits[exitIndex].Row);
					if(seatRow != null) {
						switch(seatMapType.OverwingExits[exitIndex].SeatColumnBlock) {
						case SeatColumnBlockType.Left:
							return seatRow.leftSeats[seatRow.leftSeats.Length - 1];
						case SeatColumnBlockType.Right:
							return seatRow.rightSeats[0];
						}
					}
				}
			}
		}
		return null;
	}

	// Find the index of the seat row given its row number
	private int FindSeatRowIndex(int rowNumber) {
		for(int rowIndex = 0; rowIndex < seatRows.Length; rowIndex++) {
			if(seatRows[rowIndex].rowNumber == rowNumber) {
				return rowIndex;
			}
		}
		return -1;
	}

	// Find out the position of the aisle near a seat
	private Aisle.AislePosition GetNearbyAislePosition(Seat seat, int rowIndex) {
		// A left-block seat borders the left aisle when the row has a central block, and otherwise
		// the single center aisle; the right block mirrors this. A central seat goes to the left
		// aisle when its index is below half the block length, computed as a float. For example,
		// with 4 seats the half is 2.0, so indices 0 and 1 go Left and 2 and 3 go Right. With 3
		// seats the half is 1.5, so the middle index 1 goes Left.
		switch(seat.columnBlock) {
		case SeatColumnBlockType.Left:
			if(seatRows[rowIndex].centralSeats.Length > 0) {
				return Aisle.AislePosition.Left;
			} else {
				return Aisle.AislePosition.Center;
			}
		case SeatColumnBlockType.Central:
			for(int centerSeatIndex = 0; centerSeatIndex < seatRows[rowIndex].centralSeats.Length; centerSeatIndex++) {
				if(seatRows[rowIndex].centralSeats[centerSeatIndex].column == seat.column) {
					if(centerSeatIndex < seatRows[rowIndex].centralSeats.Length / 2f) {
						return Aisle.AislePosition.Left;
					} else {
						return Aisle.AislePosition.Right;
					}
				}
			}
			break;
		case SeatColumnBlockType.Right:
			if(seatRows[rowIndex].centralSeats.Length > 0) {
				return Aisle.AislePosition.Right;
			} else {
				return Aisle.AislePosition.Center;
			}
		}
		// Also reached when a central seat's column is not found in its row.
		return Aisle.AislePosition.FullWidth;
	}
	
	// Check whether the aisle closer to the seat is free
	public bool IsAisleNearSeatFree(Seat currentSeat) {
		int rowIndex = FindSeatRowIndex(currentSeat.row);
		// FullWidth falls through to the default case and is reported as free.
		switch(GetNearbyAislePosition(currentSeat, rowIndex)) {
		case Aisle.AislePosition.Left:
			return leftAisleFree[rowIndex];
		case Aisle.AislePosition.Center:
			return centralAisleFree[rowIndex];
		case Aisle.AislePosition.Right:
			return rightAisleFree[rowIndex];
		default:
			return true;
		}
	}
	
	// Set the aisle closer to the seat occupied
	public void LockAisleNearSeat(Seat currentSeat) {
		// Marks only the seat's own row; a FullWidth result changes nothing.
		int rowIndex = FindSeatRowIndex(currentSeat.row);
		switch(GetNearbyAislePosition(currentSeat, rowIndex)) {
		case Aisle.AislePosition.Left:
			leftAisleFree[rowIndex] = false;
			break;
		case Aisle.AislePosition.Center:
			centralAisleFree[rowIndex] = false;
			break;
		case Aisle.AislePosition.Right:
			rightAisleFree[rowIndex] = false;
			break;
		}
	}
	
	// Free the aisle closer to the previous seat
	public void UnlockAisleNearSeat(Seat prevSeat) {
		// The exact inverse of LockAisleNearSeat for the same seat, so a lock is undone by
		// unlocking with the same seat.
		int rowIndex = FindSeatRowIndex(prevSeat.row);
		switch(GetNearbyAislePosition(prevSeat, rowIndex)) {
		case Aisle.AislePosition.Left:
			leftAisleFree[rowIndex] = true;
			break;
		case Aisle.AislePosition.Center:
			centralAisleFree[rowIndex] = true;
			break;
		case Aisle.AislePosition.Right:
			rightAisleFree[rowIndex] = true;
			break;
		}
	}
	
	// Find the seat on the position of an aisle that the passenger has reached while walking towards an exit
	public Seat GetSeatOnAisleNearPositionAndOnSide(Vector3 personPosition, string side, Aisle.AislePosition aislePosition) {
		// Picks the row whose aisle-side seat is nearest to the person along z, skipping rows that
		// lack the needed block. The aisle and side choose that seat. For the center aisle, side
		// "Left" uses the last left seat and other sides use the first right seat. For the left
		// aisle, they use the last left seat or the first central seat. For the right aisle, they
		// use the last central seat or the first right seat. The strict less-than keeps the
		// earlier row on ties. Any side string other than "Left" takes the right-hand branch.
		// FullWidth returns null.
		int rowIndex = -1;
		float currentZDistance = float.MaxValue;
		switch(aislePosition) {
		case Aisle.AislePosition.Center:
			if(side == "Left") {
				for(int seatIndex = 0; seatIndex < seatRows.Length; seatIndex++) {
					if(seatRows[seatIndex].leftSeats != null && seatRows[seatIndex].leftSeats.Length > 0) {
						float tmpDist = Mathf.Abs(seatRows[seatIndex].leftSeats[seatRows[seatIndex].leftSeats.Length-1].gameObject.transform.position.z - personPosition.z);
						if(tmpDist < currentZDistance) {
							currentZDistance = tmpDist;
							rowIndex = seatIndex;
						}
					}
				}
				return seatRows[rowIndex].leftSeats[seatRows[rowIndex].leftSeats.Length-1];
			} else {
				for(int seatIndex = 0; seatIndex < seatRows.Length; seatIndex++) {
					if(seatRows[seatIndex].rightSeats != null && seatRows[seatIndex].rightSeats.Length > 0) {
						float tmpDist = Mathf.Abs(seatRows[seatIndex].rightSeats[0].gameObject.transform.position.z - personPosition.z);
						if(tmpDist < currentZDistance) {
							currentZDistance = tmpDist;
							rowIndex = seatIndex;
						}
					}
				}
				return seatRows[rowIndex].rightSeats[0];
			}
		case Aisle.AislePosition.Left:
			if(side == "Left") {
				for(int seatIndex = 0; seatIndex < seatRows.Length; seatIndex++) {
					if(seatRows[seatIndex].leftSeats != null && seatRows[seatIndex].leftSeats.Length > 0) {
						float tmpDist = Mathf.Abs(seatRows[seatIndex].leftSeats[seatRows[seatIndex].leftSeats.Length-1].gameObject.transform.position.z - personPosition.z);
						if(tmpDist < currentZDistance) {
							currentZDistance = tmpDist;
							rowIndex = seatIndex;
						}
					}
				}
				return seatRows[rowIndex].leftSeats[seatRows[rowIndex].leftSeats.Length-1];
			} else {
				for(int seatIndex = 0; seatIndex < seatRows.Length; seatIndex++) {
					if(seatRows[seatIndex].centralSeats != null && seatRows[seatIndex].centralSeats.Length > 0) {
						float tmpDist = Mathf.Abs(seatRows[seatIndex].centralSeats[0].gameObject.transform.position.z - personPosition.z);
						if(tmpDist < currentZDistance) {
							currentZDistance = tmpDist;
							rowIndex = seatIndex;
						}
					}
				}
				return seatRows[rowIndex].centralSeats[0];
			}
		case Aisle.AislePosition.Right:
			if(side == "Left") {
				for(int seatIndex = 0; seatIndex < seatRows.Length; seatIndex++) {
					if(seatRows[seatIndex].centralSeats != null && seatRows[seatIndex].centralSeats.Length > 0) {
						float tmpDist = Mathf.Abs(seatRows[seatIndex].centralSeats[seatRows[seatIndex].centralSeats.Length-1].gameObject.transform.position.z - personPosition.z);
						if(tmpDist < currentZDistance) {
							currentZDistance = tmpDist;
							rowIndex = seatIndex;
						}
					}
				}
				return seatRows[rowIndex].centralSeats[seatRows[rowIndex].centralSeats.Length-1];
			} else {
				for(int seatIndex = 0; seatIndex < seatRows.Length; seatIndex++) {
					if(seatRows[seatIndex].rightSeats != null && seatRows[seatIndex].rightSeats.Length > 0) {
						float tmpDist = Mathf.Abs(seatRows[seatIndex].rightSeats[0].gameObject.transform.position.z - personPosition.z);
						if(tmpDist < currentZDistance) {
							currentZDistance = tmpDist;
							rowIndex = seatIndex;
						}
					}
				}
				return seatRows[rowIndex].rightSeats[0];
			}
		}
		return null;
	}
	
	// Check whether a near seat is under the passenger's luggage
	public bool IsSeatUnderLuggage(Seat nearSeat, Seat initialSeat) {
		// Requires the same row and block. In the central block, both seats must also lie on the
		// same side, as judged by IsSeatCloserToRight.
		return nearSeat.row == initialSeat.row && nearSeat.columnBlock == initialSeat.columnBlock && 
			(nearSeat.columnBlock != SeatColumnBlockType.Central || 	// If the luggage is near the central seat block:
			 IsSeatCloserToRight(nearSeat) == IsSeatCloserToRight(initialSeat)); // ...only seats which stay closer to the same side of the init seat are considered suitable.
	}
	
	// Check whether the seat is closer to the right aisle
	public bool IsSeatCloserToRight(Seat currentSeat) {
		// True only for the Right aisle. A seat next to the single center aisle is neither closer
		// to the right nor closer to the left.
		int rowIndex = FindSeatRowIndex(currentSeat.row);
		return GetNearbyAislePosition(currentSeat, rowIndex) == Aisle.AislePosition.Right;
	}
	public bool IsSeatCloserToLeft(Seat currentSeat) {
		int rowIndex = FindSeatRowIndex(currentSeat.row);
		return GetNearbyAislePosition(currentSeat, rowIndex) == Aisle.AislePosition.Left;
	}
	
	// Find the seat where the passenger threw its carry-on luggage
	public Seat FindSeatUnderLuggage(Seat initialSeat) {
		// Walks from the initial seat to the end of its block that borders its aisle. In the left
		// block this is the last seat, reached by stepping right. In the right block it is the
		// first seat, reached by stepping left. A central seat walks left if it is nearer the left
		// aisle, otherwise right. Each step calls the neighbour method twice. The walk stops at
		// the first seat with no neighbour in that direction, which is the initial seat itself if
		// it is already at that end.
		Seat currentSeat = initialSeat;
		switch(currentSeat.columnBlock) {
		case SeatColumnBlockType.Left:
			for(; GetSeatOnRight(currentSeat) != null; currentSeat = GetSeatOnRight(currentSeat)) {}
			break;
		case SeatColumnBlockType.Right:
			for(; GetSeatOnLeft(currentSeat) != null; currentSeat = GetSeatOnLeft(currentSeat)) {}
			break;
		case SeatColumnBlockType.Central:
			if(IsSeatCloserToLeft(initialSeat)) {	// If the seat is closer to the left
				for(; GetSeatOnLeft(currentSeat) != null; currentSeat = GetSeatOnLeft(currentSeat)) {}
			} else {								// Otherwise...
				for(; GetSeatOnRight(currentSeat) != null; currentSeat = GetSeatOnRight(currentSeat)) {}
			}
			break;
		}
		return currentSeat;
	}
}
