/*
 * Evaluates condition trees from the behavior schema against a person and a target name. Evaluate
 * recurses through Not, And and Or nodes and ends at atomic checks. These checks read flags on the
 * person, on the simulation manager, or on a Door or Slide found in the scene by name. Door and
 * Slide lookups go through two static name-keyed caches that last until ResetDictionaries clears
 * them, so each name is searched for once.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BooleanCondition
{
    /// <summary>
    /// Both caches start null and are created on the first lookup; being static, they are shared by
    /// every caller.
    /// </summary>
    private static Dictionary<string, Door> doorCache;
    private static Dictionary<string, Slide> slideCache;

    private static Door GetDoor(string doorName)
    {
        Door door;
        // On a miss the object is found with GameObject.Find, which yields null for a missing or
        // inactive object, so the target must name an active object; an object without a Door
        // component is cached as null.
        if (doorCache == null || !doorCache.TryGetValue(doorName, out door))
        {
            if (doorCache == null)
            {
                doorCache = new Dictionary<string, Door>();
            }
            door = GameObject.Find(doorName).GetComponent<Door>();
            doorCache.Add(doorName, door);
        }
        return door;
    }

    private static Slide GetSlide(string slideName)
    {
        Slide slide;
        if (slideCache == null || !slideCache.TryGetValue(slideName, out slide))
        {
            if (slideCache == null)
            {
                slideCache = new Dictionary<string, Slide>();
            }
            // Names containing "Overwing" lose their last character and gain "Slide", so
            // "Overwing1" and "Overwing2" both resolve to the object "OverwingSlide", while the
            // cache entry keeps the original name.
            if (slideName.Contains("Overwing"))
            {
                slide = GameObject.Find(slideName.Substring(0,slideName.Length-1) + "Slide").GetComponent<Slide>();
            } else
            {
                slide = GameObject.Find(slideName).GetComponent<Slide>();
            }
            slideCache.Add(slideName, slide);
        }
        return slide;
    }

    /// <summary>
    /// After this, the next GetDoor or GetSlide call for any name runs GameObject.Find again.
    /// </summary>
    public static void ResetDictionaries()
    {
        doorCache = null;
        slideCache = null;
    }

    /// <summary>
    /// The node must be one of the four schema subclasses, since anything else leaves atomic null
    /// and the switch throws; every child is evaluated with the same person and target.
    /// </summary>
    public static bool Evaluate(Schemas.BooleanConditionType booleanConditionType, Person person, string target)
    {
        Schemas.NotBooleanConditionType n = booleanConditionType as Schemas.NotBooleanConditionType;
        Schemas.AndBooleanConditionType and = booleanConditionType as Schemas.AndBooleanConditionType;
        Schemas.OrBooleanConditionType or = booleanConditionType as Schemas.OrBooleanConditionType;
        Schemas.AtomicBooleanConditionType atomic = booleanConditionType as Schemas.AtomicBooleanConditionType;
        if (n != null)
        {
            return !Evaluate(n.BooleanCondition,person,target);
        }
        else if (and != null) {
            // Stops at the first false child; an empty And yields true.
            for (int i = 0; i < and.BooleanCondition.Length; i++) {
                if (!Evaluate(and.BooleanCondition[i],person,target)) { 
                    return false;
                }
            }
            return true;
        }
        else if (or != null)
        {
            // Stops at the first true child; an empty Or yields false.
            for (int i = 0; i < or.BooleanCondition.Length; i++)
            {
                if (Evaluate(or.BooleanCondition[i], person, target))
                {
                    return true;
                }
            }
            return false;
        }
        switch (atomic.Name)
        {
            case Schemas.AtomicBooleanConditionNameType.AlwaysTrue:
                return true;
            case Schemas.AtomicBooleanConditionNameType.DoorIsOpen:
                return GetDoor(target).open;
            case Schemas.AtomicBooleanConditionNameType.DoorIsOpenable:
                return GetDoor(target).openable;
            case Schemas.AtomicBooleanConditionNameType.DoorIsOpening:
                return GetDoor(target).opening;
            case Schemas.AtomicBooleanConditionNameType.DoorIsFloorLevel:
                return GetDoor(target).isFloorLevel;
            case Schemas.AtomicBooleanConditionNameType.ExitIsForward:
                return person.IsExitForward(target);
            case Schemas.AtomicBooleanConditionNameType.ExitIsOnLeft:
                // Side comes from the first or last letter of the target: "L2" and "2L" both count
                // as left, and so does "Left".
                return target.StartsWith("L") || target.EndsWith("L");
            case Schemas.AtomicBooleanConditionNameType.ExitIsOnRight:
                return target.StartsWith("R") || target.EndsWith("R");
            case Schemas.AtomicBooleanConditionNameType.ExitIsOnWings:
                return (GetDoor(target).isOnWings);
            case Schemas.AtomicBooleanConditionNameType.PersonIsFacedTowardsFront:
                return person.IsFacedTowardsFront();
            case Schemas.AtomicBooleanConditionNameType.PersonIsOnCentralSeats:
                return person.IsOnCentralSeat();
            case Schemas.AtomicBooleanConditionNameType.PersonIsOnCentralSeatsCloserToLeft:
                return person.IsOnCentralSeatCloserToLeft();
            case Schemas.AtomicBooleanConditionNameType.PersonIsOnCentralSeatsCloserToRight:
                return person.IsOnCentralSeatCloserToRight();
            case Schemas.AtomicBooleanConditionNameType.PersonIsOnLeftSeats:
                return person.IsOnLeftSeat();
            case Schemas.AtomicBooleanConditionNameType.PersonIsOnRightSeats:
                return person.IsOnRightSeat();
            case Schemas.AtomicBooleanConditionNameType.PersonIsOnSeatBlock:
                return person.IsOnSeatBlock();
            case Schemas.AtomicBooleanConditionNameType.PersonSeated:
                return person.isSeated;
            case Schemas.AtomicBooleanConditionNameType.SeatBeltFastened:
                return person.hasSeatBeltFastened;
            case Schemas.AtomicBooleanConditionNameType.SeatIsOnTargetOverwingBlock:
                return person.IsOnSeatNearOverwingExit(target);
            case Schemas.AtomicBooleanConditionNameType.SeatOnLeftExists:
                return person.GetSeatOnLeft() != null;
            case Schemas.AtomicBooleanConditionNameType.SeatOnRightExists:
                return person.GetSeatOnRight() != null;
            case Schemas.AtomicBooleanConditionNameType.SeatTowardsTargetExists:
                // Only the exact target "Left" looks left; any other target, including "L1",
                // checks the seat on the right.
                if (target == "Left")
                    return person.GetSeatOnLeft() != null;
                return person.GetSeatOnRight() != null;
            case Schemas.AtomicBooleanConditionNameType.SlideIsDeployed:
                // A slide object without a Slide component gives null here, which counts as
                // deployed.
                Slide slide = GetSlide(target);
                return (slide == null || slide.deployed);
            case Schemas.AtomicBooleanConditionNameType.EvacuationIsOnWater:
                return SimulationManager.simulationManagerInstance.evacuationIsOnWater;
            case Schemas.AtomicBooleanConditionNameType.PersonHasLifeVest:
                return person.hasLifeVest;
            case Schemas.AtomicBooleanConditionNameType.PersonIsBracing:
                return person.isBracing;
            case Schemas.AtomicBooleanConditionNameType.PersonHasInflatedLifeVest:
                return person.hasInflatedLiveVest;
            // Reached only for a name value with no case above, and such a condition is false.
            default:
                Debug.Log("Should never reach this line!");
                return false;
        }
    }
}
