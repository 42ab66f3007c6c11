/*
 * Marks an aisle trigger with its name and cross-cabin position, and counts passengers inside for
 * audio through its base class.
 */
using UnityEngine;
using System.Xml.Serialization;
using Schemas;

public class Aisle : PassengerTriggeredAudioSource {
	public enum AisleName {Doors1, WingsTo1, WingDoors, WingsTo2, From1To2L, From1To2R, Doors2, From2To3L, From2To3R, Doors3, From3To4L, From3To4R,
		Doors4, From4To5L, From4To5R, Doors5};
	public enum AislePosition {Right, Left, Center, FullWidth};
	
	public AislePosition aislePosition;
	public AisleName aisleName;
}
