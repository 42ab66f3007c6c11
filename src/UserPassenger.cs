/*
 * Drives the passenger the user controls. Each frame it checks whether the evacuation goal is
 * reached and advances a stack of scenario behaviors. It then either runs the next scenario
 * behavior by itself in passive mode or, while idle, rebuilds the behaviors the user may pick from
 * posture, seat, aisle, nearby doors and the land or water scenario. SetTrackBehavior loads the
 * scenario root onto userBehaviorStack, and CalculateBehaviors walks down its sequence and choice
 * nodes until a leaf is on top. SetUserSelectedBehavior and DoNextRightBehavior replace
 * mainBehavior, and Passenger.Update runs afterwards unless the goal check returns early.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Schemas;

/// <summary>
/// Class for the passenger controlled by the user (Extends class Passenger)
/// </summary>
public class UserPassenger : Passenger
{
    /// <summary>
    /// Rebuilt from scratch on every idle frame and cleared when a behavior is chosen, so it only
    /// holds options while mainBehavior is null or named Idle.
    /// </summary>
    public List<PersonBehaviorType> avaiableBehaviors; //Available avitars behaviors to be permormed by the user
    /// <summary>
    /// One-shot extras: the next idle rebuild copies them into avaiableBehaviors and then clears
    /// this list, so each extra appears in one rebuild only.
    /// </summary>
    public List<PersonBehaviorType> behaviorsToAdd; //Behaviors to add to the avaiable behaviors list to be performed
    public bool passiveMode; //If the users turn the passiveMode on, it will be run behaviors recosrdeded from a scenario file
    public bool scenarioCompleted; //If the user complete learning scenario

    /// <summary>
    /// Path from the scenario's root behavior down to the current leaf. The top is the behavior
    /// expected next, and it is popped when a mainBehavior of the same name completes.
    /// </summary>
    private System.Collections.Generic.Stack<UserBehavior> userBehaviorStack; //Stack of scenario behaviors performed sequentially by the user
    /// <summary>
    /// Doors found during Awake whose isPlaceholderOnly is false; doors created later are not in
    /// this array.
    /// </summary>
    private Door[] doors;
    /// <summary>
    /// chosenSlide and chosenDoor are looked up once from the object named by chosenExit and reused
    /// on later frames.
    /// </summary>
    private Slide chosenSlide;
    private Door chosenDoor;

    protected override void Awake()
    {
        // The base Awake runs first, and the collections are created here before any Update reads
        // them.
        base.Awake();
        scenarioCompleted = false;
        userBehaviorStack = new System.Collections.Generic.Stack<UserBehavior>();
        avaiableBehaviors = new List<PersonBehaviorType>();
        behaviorsToAdd = new List<PersonBehaviorType>();
        //Obtain the door scripts from the doors gameobjects in the plane
        Door[] doorsAux = Object.FindObjectsOfType<Door>();
        // Placeholder doors are left out, so no door-based option below can target them.
        List<Door> doorList = new List<Door>();
        for (int i = 0; i < doorsAux.Length; i++)
        {
            if(doorsAux[i].isPlaceholderOnly == false)
            {
                doorList.Add(doorsAux[i]);
            }
        }
        doors = doorList.ToArray();
    }

    protected override void Update()
    {
        //Verify if evacuation was completed
        if (chosenExit != string.Empty)
        {
            // GameObject.Find by name runs only while the cached component is null. If the named
            // object has no Slide or Door, the lookup repeats every frame.
            if (chosenSlide == null)
                chosenSlide = GameObject.Find(chosenExit).GetComponent<Slide>();
            if (chosenDoor == null)
                chosenDoor = GameObject.Find(chosenExit).GetComponent<Door>();
            // On water, a wing door counts as done once the user is more than 2.5 m from the exit
            // by floor distance, and any other door once the user is seated. Each success returns
            // at once, which also skips Passenger.Update for that frame.
            if (SimulationManager.simulationManagerInstance.evacuationIsOnWater)
            {
                if (chosenDoor.isOnWings)
                {
                    if (Utils.FloorDistance(myTransform.position, GameObject.Find(chosenExit).transform.position) > 2.5f)
                    {
                        scenarioCompleted = true;
                        return;
                    }
                }
                else if (isSeated)
                {
                    scenarioCompleted = true;
                    return;
                }
            }
            else
            {
                // On land, completion is reached once any safe-area collider reports the user
                // inside. When the array is null, no land completion is detected here.
                if (SimulationManager.simulationManagerInstance.safeAreaColliders != null)
                {
                    for (int i = 0; i < SimulationManager.simulationManagerInstance.safeAreaColliders.Length; i++)
                    {
                        if (SimulationManager.simulationManagerInstance.safeAreaColliders[i].userIsIn)
                        {
                            scenarioCompleted = true;
                            return;
                        }
                    }
                }
            }
        }
        //If the current user tracked behavior ends, we remove the behavior from the track. The new behavior of the track is performed.
        if(mainBehavior != null && mainBehavior.completed && userBehaviorStack.Count > 0 && mainBehavior.behaviorName == userBehaviorStack.Peek().name)
        {
            // The pop happens only when the completed mainBehavior has the same name as the top of
            // the stack, so a different user-chosen behavior finishing does not advance the
            // scenario. CalculateBehaviors then descends from the parent to the next leaf.
            userBehaviorStack.Pop();
            this.CalculateBehaviors();
        }
        //If passiveMode is on, the next right behavior is performed
        if (passiveMode)
        {
            // Runs every frame, but DoNextRightBehavior only replaces mainBehavior when its name
            // differs from the top of the stack.
            DoNextRightBehavior();
        }
        else
        {   //Only if the current behavior is 'Idle', a list of available behaviors are composed for the user. They can be performed only one at a time
            //If a current behavior is running, we assume that it will never end until the user perform one of these composed behaviors
            if (mainBehavior == null || mainBehavior.behaviorName == "Idle")
            {
                // The list is rebuilt from nothing on each idle frame, so an option disappears as
                // soon as its condition stops holding.
                avaiableBehaviors.Clear();
                foreach (PersonBehaviorType behaviorToAdd in behaviorsToAdd)
                {
                    avaiableBehaviors.Add(behaviorToAdd);
                }

                behaviorsToAdd.Clear();

                // Offered in every posture while luggage is carried.
                if (hasLuggage)
                {
                    PersonBehaviorType dropLuggageBehavior = new PersonBehaviorType();
                    dropLuggageBehavior.Name = "DropLuggage";
                    avaiableBehaviors.Add(dropLuggageBehavior);
                }

                // Seat-block posture is read from the animator parameter rather than from a field.
                bool isOnSeatBlock = personAnimator.GetBool("OnSeatBlock");
                // While bent down, Rise is always offered.
                if (isBentDown)
                {
                    PersonBehaviorType rise = new PersonBehaviorType();
                    rise.Name = "Rise";
                    avaiableBehaviors.Add(rise);

                    // Moving options while bent down need the user in an aisle, not seated, not on
                    // a seat block and without a chosen exit.
                    if (!isSeated && !isOnSeatBlock && chosenExit == string.Empty && currentAisles.Count > 0)
                    {
                        //Obtain the the obstacle behind the current user position
                        var layer = 1 << LayerMask.NameToLayer("Person");
                        RaycastHit hitInfo;
                        // Casts 1.2 m forward from 1.5 m above the position and hits only
                        // colliders on the Person layer. Here only a luggage carrier ahead gives
                        // an option, while the standing aisle case also offers Push.
                        if (Physics.Raycast(myTransform.position + new Vector3(0, 1.5f, 0), myTransform.forward, out hitInfo, 1.2f, layer)) //Detectar se existe alguém a frente para se puder afastar
                        {
                            Passenger p = hitInfo.transform.GetComponent<Passenger>();
                            if (p && p.hasLuggage)
                            {
                                PersonBehaviorType warnLuggagerBehavior = new PersonBehaviorType();
                                warnLuggagerBehavior.Name = "WarnLuggager";
                                warnLuggagerBehavior.Target = hitInfo.transform.name;
                                avaiableBehaviors.Add(warnLuggagerBehavior);
                            }
                        }


                        // On a full-width aisle, a floor-level door qualifies when the floor angle
                        // between the user's and the door's rotations is within ±90 degrees and
                        // the door is under 1.5 m away. A closed door that is openable and not
                        // already opening gives OpenFloorLevelDoor.
                        if (currentAisles.Exists(x => x.aislePosition == Aisle.AislePosition.FullWidth))
                        {
                            //Obtain behavior to open a floor level door to obtain evacuation
                            for (int i = 0; i < doors.Length; i++)
                            {
                                if (doors[i].isFloorLevel)
                                {
                                    float angle = Utils.FloorAngle(myTransform.rotation, doors[i].transform.rotation);
                                    if (angle < 90 && angle > -90)
                                    {
                                        if (Utils.FloorDistance(doors[i].transform.position, myTransform.position) < 1.5f)
                                        {
                                            if (doors[i].open)
                                            {
                                                // Exiting needs the closer 0.75 m range. An open
                                                // door between 0.75 and 1.5 m away offers nothing
                                                // until the user steps closer.
                                                if (Utils.FloorDistance(doors[i].transform.position, myTransform.position) < 0.75f)
                                                {
                                                    //If the door is on wings, jump to the wings and serve as water for next passengers
                                                    if (doors[i].isOnWings)
                                                    {
                                                        PersonBehaviorType exitFLDoorOnWingsBehavior = new PersonBehaviorType();
                                                        exitFLDoorOnWingsBehavior.Name = "ExitFLDoorOnWings";
                                                        exitFLDoorOnWingsBehavior.Target = doors[i].name;
                                                        avaiableBehaviors.Add(exitFLDoorOnWingsBehavior);
                                                    }
                                                    //Else, jump to the raft to evacuate to water
                                                    else
                                                    {
                                                        // A door not on the wings leads to a raft on water
                                                        // and otherwise to JumpAndSlide on land.
                                                        if (SimulationManager.simulationManagerInstance.evacuationIsOnWater)
                                                        {
                                                            PersonBehaviorType exitFLDoorOnRaftBehavior = new PersonBehaviorType();
                                                            exitFLDoorOnRaftBehavior.Name = "ExitFLDoorOnRaft";
                                                            exitFLDoorOnRaftBehavior.Target = doors[i].name;
                                                            avaiableBehaviors.Add(exitFLDoorOnRaftBehavior);
                                                        }
                                                        //Else, evacuate by land
                                                        else
                                                        {
                                                            PersonBehaviorType exitFLDoorBehavior = new PersonBehaviorType();
                                                            exitFLDoorBehavior.Name = "JumpAndSlide";
                                                            exitFLDoorBehavior.Target = doors[i].name;
                                                            avaiableBehaviors.Add(exitFLDoorBehavior);
                                                        }
                                                    }
                                                }
                                            }
                                            //Else, open the door if it hasn't been opened yet
                                            else if(!doors[i].opening && doors[i].openable)
                                            {
                                                PersonBehaviorType openFLDoorBehavior = new PersonBehaviorType();
                                                openFLDoorBehavior.Name = "OpenFloorLevelDoor";
                                                openFLDoorBehavior.Target = doors[i].name;
                                                avaiableBehaviors.Add(openFLDoorBehavior);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        //Else, the behaviors on seat block are avaible
                        else
                        {
                            // Otherwise, the first aisle that is not full width gives the seat-row
                            // side. A free seat on either side allows stepping onto that seat
                            // block.
                            Seat seat = GetSeatOnAisleOnSide("Right", currentAisles.Find(x => !(x.aislePosition == Aisle.AislePosition.FullWidth)).aislePosition);
                            if (seat.free)
                            {
                                PersonBehaviorType stepOnSeatBlockBehaviorRight = new PersonBehaviorType();
                                stepOnSeatBlockBehaviorRight.Name = "StepOnSeatBlock";
                                stepOnSeatBlockBehaviorRight.Target = "Right";
                                avaiableBehaviors.Add(stepOnSeatBlockBehaviorRight);
                            }

                            seat = GetSeatOnAisleOnSide("Left", currentAisles.Find(x => !(x.aislePosition == Aisle.AislePosition.FullWidth)).aislePosition);
                            if (seat.free)
                            {
                                PersonBehaviorType stepOnSeatBlockBehaviorLeft = new PersonBehaviorType();
                                stepOnSeatBlockBehaviorLeft.Name = "StepOnSeatBlock";
                                stepOnSeatBlockBehaviorLeft.Target = "Left";
                                avaiableBehaviors.Add(stepOnSeatBlockBehaviorLeft);
                            }
                        }
                    }
                }
                //Else, if the user is not bent down
                else
                {
                    // Inflating is offered in any upright posture once a vest is worn and not yet
                    // inflated.
                    if (hasLifeVest && !hasInflatedLiveVest)
                    {
                        PersonBehaviorType inflateLifeVestBehavior = new PersonBehaviorType();
                        inflateLifeVestBehavior.Name = "InflateLifeVest";
                        avaiableBehaviors.Add(inflateLifeVestBehavior);
                    }
                    // Seated options only apply before an exit is chosen. While bracing, Unbrace
                    // is the only seated option added.
                    if (isSeated && chosenExit == string.Empty)
                    {
                        //Else, other behaviors are avaible
                        if (isBracing)
                        {
                            PersonBehaviorType unbraceBehavior = new PersonBehaviorType();
                            unbraceBehavior.Name = "Unbrace";
                            avaiableBehaviors.Add(unbraceBehavior);
                        }
                        else
                        {
                            PersonBehaviorType braceBehavior = new PersonBehaviorType();
                            braceBehavior.Name = "Brace";
                            avaiableBehaviors.Add(braceBehavior);

                            PersonBehaviorType standUpBehavior = new PersonBehaviorType();
                            standUpBehavior.Name = "StandUp";
                            avaiableBehaviors.Add(standUpBehavior);

                            // The mask is offered once the simulation has triggered masks and the
                            // user wears none yet.
                            if (SimulationManager.simulationManagerInstance.masksTriggered && oxygenMask == null)
                            {
                                PersonBehaviorType takeAndWearOxygenMaskBehavior = new PersonBehaviorType();
                                takeAndWearOxygenMaskBehavior.Name = "TakeAndWearOxygenMask";
                                avaiableBehaviors.Add(takeAndWearOxygenMaskBehavior);

                            }

                            // The life vest can only be taken from the user's own initial seat.
                            if (!hasLifeVest && currentSeat == initialSeat)
                            {
                                PersonBehaviorType takeAndWearLifeVestBehavior = new PersonBehaviorType();
                                takeAndWearLifeVestBehavior.Name = "TakeAndWearLifeVest";
                                avaiableBehaviors.Add(takeAndWearLifeVestBehavior);

                            }
                            //Verify any behaviors to push any passenger in seat at left and its avaiability
                            Seat seatTemp = GetSeatOnLeft();
                            // From a seat, an occupied neighbor can only be pushed. A null
                            // neighbor adds nothing.
                            if (seatTemp != null && !seatTemp.free)
                            {
                                PersonBehaviorType pushLeftBehavior = new PersonBehaviorType();
                                pushLeftBehavior.Name = "Push";
                                pushLeftBehavior.Target = "Left";
                                avaiableBehaviors.Add(pushLeftBehavior);
                            }
                            //Verify any behaviors to push any passenger in seat at right and its avaiability
                            seatTemp = GetSeatOnRight();
                            if (seatTemp != null && !seatTemp.free)
                            {
                                PersonBehaviorType pushRightBehavior = new PersonBehaviorType();
                                pushRightBehavior.Name = "Push";
                                pushRightBehavior.Target = "Right";
                                avaiableBehaviors.Add(pushRightBehavior);
                            }
                            //Verify wheter a seatbelt is fastened or not
                            if (hasSeatBeltFastened)
                            {
                                // Exactly one of fasten or unfasten is offered, matching the
                                // current belt state.
                                PersonBehaviorType unfastenSeatBeltBehavior = new PersonBehaviorType();
                                unfastenSeatBeltBehavior.Name = "UnfastenSeatBelt";
                                avaiableBehaviors.Add(unfastenSeatBeltBehavior);
                            }
                            else
                            {
                                PersonBehaviorType fastenSeatBeltBehavior = new PersonBehaviorType();
                                fastenSeatBeltBehavior.Name = "FastenSeatBelt";
                                avaiableBehaviors.Add(fastenSeatBeltBehavior);
                            }
                        }
                    }
                    //If the user is on seat block
                    else if (isOnSeatBlock)
                    {
                        // On a seat block, SitDown is always offered.
                        PersonBehaviorType sitDownBehavior = new PersonBehaviorType();
                        sitDownBehavior.Name = "SitDown";
                        avaiableBehaviors.Add(sitDownBehavior);

                        if (!hasLifeVest && currentSeat == initialSeat)
                        {
                            PersonBehaviorType takeAndWearLifeVestBehavior = new PersonBehaviorType();
                            takeAndWearLifeVestBehavior.Name = "TakeAndWearLifeVest";
                            avaiableBehaviors.Add(takeAndWearLifeVestBehavior);

                        }
                        //Verify any behaviors to move side way to any seat at left and its avaiability
                        Seat seatTemp = GetSeatOnLeft();
                        // A free left neighbor gives SideStep and an occupied one gives Push. With
                        // no seat on the left, a right or central seat leads to StepOnAisle if
                        // IsNearbyAisleFree holds. When neither holds, nearby overwing doors give
                        // Exit if open, or Open if openable and not already opening.
                        if (seatTemp != null)
                        {
                            if (seatTemp.free)
                            {
                                PersonBehaviorType sideStepLeftBehavior = new PersonBehaviorType();
                                sideStepLeftBehavior.Name = "SideStep";
                                sideStepLeftBehavior.Target = "Left";
                                avaiableBehaviors.Add(sideStepLeftBehavior);
                            }
                            else
                            {
                                PersonBehaviorType pushLeftBehavior = new PersonBehaviorType();
                                pushLeftBehavior.Name = "Push";
                                pushLeftBehavior.Target = "Left";
                                avaiableBehaviors.Add(pushLeftBehavior);
                            }
                        }
                        else if (IsOnRightSeat() || IsOnCentralSeat())
                        {
                            if (IsNearbyAisleFree())
                            {
                                PersonBehaviorType stepOnAisleBehavior = new PersonBehaviorType();
                                stepOnAisleBehavior.Name = "StepOnAisle";
                                avaiableBehaviors.Add(stepOnAisleBehavior);
                            }
                        }
                        else
                        {
                            // Only doors that are not floor level are overwing candidates, matched
                            // to the seat by IsOnSeatNearOverwingExit using the door name.
                            for (int i = 0; i < doors.Length; i++)
                            {
                                if (!doors[i].isFloorLevel)
                                {
                                    if (IsOnSeatNearOverwingExit(doors[i].name))
                                    {
                                        if (doors[i].open)
                                        {
                                            PersonBehaviorType exitOverwingDoorBehavior = new PersonBehaviorType();
                                            exitOverwingDoorBehavior.Name = "ExitOverwingDoor";
                                            exitOverwingDoorBehavior.Target = doors[i].name;
                                            avaiableBehaviors.Add(exitOverwingDoorBehavior);
                                        }
                                        else
                                        {
                                            if (!doors[i].opening && doors[i].openable)
                                            {
                                                PersonBehaviorType openOverwingDoorBehavior = new PersonBehaviorType();
                                                openOverwingDoorBehavior.Name = "OpenOverwingDoor";
                                                openOverwingDoorBehavior.Target = doors[i].name;
                                                avaiableBehaviors.Add(openOverwingDoorBehavior);
                                            }
                                        }
                                    }
                                }
                            }
                        }


                        //Verify any behaviors to move side way to any seat at right and its avaiability
                        seatTemp = GetSeatOnRight();
                        // Mirrors the left-side check with the sides swapped. Both sides are
                        // examined, so one seat can gain options from each side.
                        if (seatTemp != null)
                        {
                            if (seatTemp.free)
                            {
                                PersonBehaviorType sideStepRightBehavior = new PersonBehaviorType();
                                sideStepRightBehavior.Name = "SideStep";
                                sideStepRightBehavior.Target = "Right";
                                avaiableBehaviors.Add(sideStepRightBehavior);
                            }
                            else
                            {
                                PersonBehaviorType pushRightBehavior = new PersonBehaviorType();
                                pushRightBehavior.Name = "Push";
                                pushRightBehavior.Target = "Right";
                                avaiableBehaviors.Add(pushRightBehavior);
                            }
                        }
                        else if (IsOnLeftSeat() || IsOnCentralSeat())
                        {
                            if (IsNearbyAisleFree())
                            {
                                PersonBehaviorType stepOnAisleBehavior = new PersonBehaviorType();
                                stepOnAisleBehavior.Name = "StepOnAisle";
                                avaiableBehaviors.Add(stepOnAisleBehavior);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < doors.Length; i++)
                            {
                                if (!doors[i].isFloorLevel)
                                {
                                    if (IsOnSeatNearOverwingExit(doors[i].name))
                                    {
                                        if (doors[i].open)
                                        {
                                            PersonBehaviorType exitOverwingDoorBehavior = new PersonBehaviorType();
                                            exitOverwingDoorBehavior.Name = "ExitOverwingDoor";
                                            exitOverwingDoorBehavior.Target = doors[i].name;
                                            avaiableBehaviors.Add(exitOverwingDoorBehavior);
                                        }
                                        else
                                        {
                                            if (!doors[i].opening && doors[i].openable)
                                            {
                                                PersonBehaviorType openOverwingDoorBehavior = new PersonBehaviorType();
                                                openOverwingDoorBehavior.Name = "OpenOverwingDoor";
                                                openOverwingDoorBehavior.Target = doors[i].name;
                                                avaiableBehaviors.Add(openOverwingDoorBehavior);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                    //Else, the user is on the aisle
                    else if (currentAisles.Count > 0)
                    {
                        //Behavior to be bent down to vacant seats, being able to crowl to other seats.
                        PersonBehaviorType bendDownBehavior = new PersonBehaviorType();
                        // In an aisle, BendDown is always offered.
                        bendDownBehavior.Name = "BendDown";
                        avaiableBehaviors.Add(bendDownBehavior);

                        //We set the raycast on the avatar position
                        var layer = 1 << LayerMask.NameToLayer("Person");
                        RaycastHit hitInfo;
                        // Same forward ray as the bent-down case. Any person hit can be pushed by
                        // name, and a luggage carrier can also be warned.
                        if (Physics.Raycast(myTransform.position + new Vector3(0, 1.5f, 0), myTransform.forward, out hitInfo, 1.2f, layer)) //Detectar se existe alguém a frente para se afastar
                        {
                            PersonBehaviorType pushBehavior = new PersonBehaviorType();
                            pushBehavior.Name = "Push";
                            pushBehavior.Target = hitInfo.transform.name;
                            avaiableBehaviors.Add(pushBehavior);

                            Passenger p = hitInfo.transform.GetComponent<Passenger>();
                            if (p && p.hasLuggage)
                            {
                                PersonBehaviorType warnLuggagerBehavior = new PersonBehaviorType();
                                warnLuggagerBehavior.Name = "WarnLuggager";
                                warnLuggagerBehavior.Target = hitInfo.transform.name;
                                avaiableBehaviors.Add(warnLuggagerBehavior);
                            }


                        }
                        //Verify all three evacuation cenarios (Land, Water or in case of emergency in the air) to show the available behaviors
                        if (currentAisles.Exists(x => x.aislePosition == Aisle.AislePosition.FullWidth))
                        {
                            // Same range, angle and exit rules as the bent-down case, with one
                            // difference: a closed floor-level door in range also gets a Push
                            // option that targets the door.
                            for (int i = 0; i < doors.Length; i++)
                            {
                                if (doors[i].isFloorLevel)
                                {
                                    float angle = Utils.FloorAngle(myTransform.rotation, doors[i].transform.rotation);
                                    if (angle < 90 && angle > -90)
                                    {
                                        if (Utils.FloorDistance(doors[i].transform.position, myTransform.position) < 1.5f)
                                        {
                                            if (doors[i].open)
                                            {
                                                if (Utils.FloorDistance(doors[i].transform.position, myTransform.position) < 0.75f)
                                                {
                                                    //If the door is on wings, jump to the wings and serve as water for next passengers
                                                    if (doors[i].isOnWings)
                                                    {
                                                        PersonBehaviorType exitFLDoorOnWingsBehavior = new PersonBehaviorType();
                                                        exitFLDoorOnWingsBehavior.Name = "ExitFLDoorOnWings";
                                                        exitFLDoorOnWingsBehavior.Target = doors[i].name;
                                                        avaiableBehaviors.Add(exitFLDoorOnWingsBehavior);
                                                    }
                                                    //Else, jump to the raft to evacuate to water
                                                    else
                                                    {
                                                        if (SimulationManager.simulationManagerInstance.evacuationIsOnWater)
                                                        {
                                                            PersonBehaviorType exitFLDoorOnRaftBehavior = new PersonBehaviorType();
                                                            exitFLDoorOnRaftBehavior.Name = "ExitFLDoorOnRaft";
                                                            exitFLDoorOnRaftBehavior.Target = doors[i].name;
                                                            avaiableBehaviors.Add(exitFLDoorOnRaftBehavior);
                                                        }
                                                        //Else, evacuate by land
                                                        else
                                                        {
                                                            PersonBehaviorType exitFLDoorBehavior = new PersonBehaviorType();
                                                            exitFLDoorBehavior.Name = "JumpAndSlide";
                                                            exitFLDoorBehavior.Target = doors[i].name;
                                                            avaiableBehaviors.Add(exitFLDoorBehavior);
                                                        }
                                                    }
                                                }
                                            }
                                            //Else, open the door if it hasn't been opened yet
                                            else
                                            {
                                                PersonBehaviorType pushBehavior = new PersonBehaviorType();
                                                pushBehavior.Name = "Push";
                                                pushBehavior.Target = doors[i].name;
                                                avaiableBehaviors.Add(pushBehavior);

                                                // The Push on the door is added whatever the door's
                                                // state. OpenFloorLevelDoor is added only if the
                                                // door is openable and not already opening.
                                                if (!doors[i].opening && doors[i].openable)
                                                {
                                                    PersonBehaviorType openFLDoorBehavior = new PersonBehaviorType();
                                                    openFLDoorBehavior.Name = "OpenFloorLevelDoor";
                                                    openFLDoorBehavior.Target = doors[i].name;
                                                    avaiableBehaviors.Add(openFLDoorBehavior);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        //Only emergency cenarios behaviors on seat block
                        else
                        {
                            // GetSeatOnAisleOnSide gets the side and the position of the first
                            // aisle that is not full width. A free seat allows StepOnSeatBlock on
                            // that side.
                            Seat seat = GetSeatOnAisleOnSide("Right", currentAisles.Find(x => !(x.aislePosition == Aisle.AislePosition.FullWidth)).aislePosition);
                            if (seat.free)
                            {
                                PersonBehaviorType stepOnSeatBlockBehaviorRight = new PersonBehaviorType();
                                stepOnSeatBlockBehaviorRight.Name = "StepOnSeatBlock";
                                stepOnSeatBlockBehaviorRight.Target = "Right";
                                avaiableBehaviors.Add(stepOnSeatBlockBehaviorRight);
                            }

                            // TakeLuggage needs hadLuggage false and the right-hand seat under the
                            // user's luggage. The yaw minus 90, wrapped into 0 to 360, must fall
                            // outside 135 to 225. For example, yaw 0 gives 270 and is allowed,
                            // while yaw 270 gives 180 and is not.
                            if (!hadLuggage && IsSeatUnderMyLuggage(seat))
                            {
                                float angle = (myTransform.rotation.eulerAngles.y - 90);
                                if (angle < 0)
                                    angle += 360;
                                if (angle < 135 || angle > 225)
                                {
                                    PersonBehaviorType takeLuggageBehavior = new PersonBehaviorType();
                                    takeLuggageBehavior.Name = "TakeLuggage";
                                    avaiableBehaviors.Add(takeLuggageBehavior);
                                }
                            }

                            seat = GetSeatOnAisleOnSide("Left", currentAisles.Find(x => !(x.aislePosition == Aisle.AislePosition.FullWidth)).aislePosition);
                            if (seat.free)
                            {
                                PersonBehaviorType stepOnSeatBlockBehaviorLeft = new PersonBehaviorType();
                                stepOnSeatBlockBehaviorLeft.Name = "StepOnSeatBlock";
                                stepOnSeatBlockBehaviorLeft.Target = "Left";
                                avaiableBehaviors.Add(stepOnSeatBlockBehaviorLeft);
                            }

                            // The left-hand check uses yaw plus 90 instead. Yaw 0 gives 90 and is
                            // allowed, while yaw 90 gives 180 and is not.
                            if (!hadLuggage && IsSeatUnderMyLuggage(seat))
                            {
                                float angle = (myTransform.rotation.eulerAngles.y + 90);
                                if (angle > 360)
                                    angle -= 360;
                                if (angle < 135 || angle > 225)
                                {
                                    PersonBehaviorType takeLuggageBehavior = new PersonBehaviorType();
                                    takeLuggageBehavior.Name = "TakeLuggage";
                                    avaiableBehaviors.Add(takeLuggageBehavior);
                                }
                            }
                            //Behaviors to be bent down to vacants seats, without be able to crowl to other seats.
                            PersonBehaviorType leanLeftBehavior = new PersonBehaviorType();
                            // Leaning either way is always offered on a seat-block aisle, whatever
                            // the state of the seats.
                            leanLeftBehavior.Name = "Lean";
                            leanLeftBehavior.Target = "Left";
                            avaiableBehaviors.Add(leanLeftBehavior);

                            PersonBehaviorType leanRightBehavior = new PersonBehaviorType();
                            leanRightBehavior.Name = "Lean";
                            leanRightBehavior.Target = "Right";
                            avaiableBehaviors.Add(leanRightBehavior);
                        }

                    }
                    //Else, the user is outside plane
                    else
                    {
                        //Behavior to be seat on Raft
                        if (SimulationManager.simulationManagerInstance.evacuationIsOnWater)
                        {
                            // This branch is reached when the user is not seated without an exit,
                            // not on a seat block and in no aisle. On water, a user who is not
                            // seated and whose chosen door is not on the wings may sit on the raft
                            // when chosenSlide reports a free seat near the user.
                            if (!isSeated && chosenDoor && !chosenDoor.isOnWings)
                            {
                                if (chosenSlide && chosenSlide.IsCloserSeatFree(myTransform.position))
                                {
                                    PersonBehaviorType seatOnRaft = new PersonBehaviorType();
                                    seatOnRaft.Name = "SeatOnRaft";
                                    seatOnRaft.Target = chosenExit;
                                    avaiableBehaviors.Add(seatOnRaft);
                                }
                            }
                        }
                        else
                        {
                            //Behavior to jump and slide from overwing exits
                            if (chosenDoor && chosenDoor.isOnWings)
                            {
                                // On land with a wing exit, JumpAndSlide is offered within 1.5 m
                                // of the door's SlidePlace child. This uses full 3D distance,
                                // unlike the floor distances used elsewhere.
                                if (Vector3.Distance(myTransform.position, chosenDoor.transform.FindChild("SlidePlace").position) < 1.5f)
                                {
                                    PersonBehaviorType jumpAndSlideBehavior = new PersonBehaviorType();
                                    jumpAndSlideBehavior.Name = "JumpAndSlide";
                                    jumpAndSlideBehavior.Target = chosenExit;
                                    avaiableBehaviors.Add(jumpAndSlideBehavior);
                                }
                            }
                        }
                    }
                }
            }
        }

        //Call the second update procedure of a passenger
        base.Update();
    }

    /// <summary>
    /// Method to define the track behavior from the scenario XML
    /// </summary>
    /// <param name="personBehavior">avatar behavior definition</param>
    public override void SetTrackBehavior(PersonBehaviorType personBehavior)
    {
        // Any previous track is discarded. The root from BehaviorManager is pushed, and
        // CalculateBehaviors descends until a leaf, or nothing, is on top.
        userBehaviorStack.Clear();
        UserBehavior userBehavior = BehaviorManager.behaviorManagerInstance.InitializeUserBehavior(personBehavior);
        userBehaviorStack.Push(userBehavior);
        this.CalculateBehaviors();
    }

    /// <summary>
    /// Method to perform the behavior selected by the user
    /// </summary>
    /// <param name="personBehavior">avatar behavior definition</param>
    public void SetUserSelectedBehavior(PersonBehaviorType personBehavior)
    {
        // The running behavior is destroyed before the new one is created through BehaviorManager,
        // so one mainBehavior replaces the other. Clearing the list hides all options until the
        // new behavior is Idle or gone. The scenario stack only advances if this behavior's name
        // matches the top when it completes.
        if(mainBehavior)
            mainBehavior.SafelyDestroy();
        mainBehavior = BehaviorManager.behaviorManagerInstance.AddElevaidBehavior(gameObject, personBehavior.Name, personBehavior.Target, personBehavior.BooleanCondition, personBehavior.HealthCondition);
        currentLeafBehavior = personBehavior;
        avaiableBehaviors.Clear();
    }

    /// <summary>
    /// Method to calculate a behavior tracked by the user, considering sequence and choice behavior elements contained in the complex behavior XML files
    /// </summary>
    private void CalculateBehaviors()
    {
        // Recursive descent: a sequence or choice on top pushes the sub-behavior it returns, or is
        // popped when it returns null, and the method then calls itself again. It stops when the
        // stack is empty or the top is neither kind, i.e. a leaf. For example, with a root
        // sequence over leaves A and B, the sequence pushes A and A ends the walk. After A
        // completes, Update pops it and asks the sequence again.
        if (userBehaviorStack.Count > 0)
        {
            UserBehavior userBehavior = userBehaviorStack.Peek();
            UserSequenceBehavior userSequenceBehavior = userBehavior as UserSequenceBehavior;
            UserChoiceBehavior userChoiceBehavior = userBehavior as UserChoiceBehavior;

            if (userSequenceBehavior != null)
            {
                // GetCurrentSubBehavior receives this passenger, so the sequence can base its
                // answer on the user's state.
                UserBehavior subBehavior = userSequenceBehavior.GetCurrentSubBehavior(this);

                if (subBehavior == null)
                {
                    userBehaviorStack.Pop();
                }
                else
                {
                    userBehaviorStack.Push(subBehavior);
                }

                this.CalculateBehaviors();
            }
            else if (userChoiceBehavior != null)
            {
                // GetSubBehavior also receives this passenger to pick a branch. A null result ends
                // the choice the same way a finished sequence ends.
                UserBehavior subBehavior = userChoiceBehavior.GetSubBehavior(this);

                if (subBehavior == null)
                    //No subbehavior found, so it is not possible to move on
                    userBehaviorStack.Pop();
                else
                {
                    userBehaviorStack.Push(subBehavior);
                }

                this.CalculateBehaviors();
            }
        }
    }

    /// <summary>
    /// Method to perform the tracked behaviors in the exactly order
    /// </summary>
    public void DoNextRightBehavior()
    {
        if (userBehaviorStack.Count > 0)
        {
            UserBehavior userBehavior = userBehaviorStack.Peek();

            // Rebuilds mainBehavior only when none runs or its name differs from the top, so a
            // behavior in progress is not restarted each frame. Name, target and boolean condition
            // are copied from the top, while HealthCondition is not set here.
            if (mainBehavior == null || mainBehavior.behaviorName != userBehavior.name)
            {
                if(mainBehavior)
                    mainBehavior.SafelyDestroy();
                PersonBehaviorType personBehavior = new PersonBehaviorType();
                personBehavior.Name = userBehavior.name;
                personBehavior.Target = userBehavior.target;
                personBehavior.BooleanCondition = userBehavior.booleanCondition;
                mainBehavior = BehaviorManager.behaviorManagerInstance.AddElevaidBehavior(gameObject, personBehavior.Name, personBehavior.Target, personBehavior.BooleanCondition, personBehavior.HealthCondition);
                currentLeafBehavior = personBehavior;
            }
        }
    }

    public string GetTopRightBehaviorTarget()
    {
        // Stack<T>.ToArray lists items in pop order, so index 0 is the top. An empty stack throws
        // IndexOutOfRangeException.
        return userBehaviorStack.ToArray()[0].target;
    }
}
