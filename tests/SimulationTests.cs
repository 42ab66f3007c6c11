// The desktop flow (issue 9): the scenario picked in DesktopStart played in A320_0, and the rules the evacuation rests on.
using System;
using System.Linq;
using Schemas;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs the desktop scenes: the full desktop scenario, the boolean conditions, sequence and choice
/// behaviours, a door with its slide, and the first-person controls.
/// </summary>
public class SimulationTests
{
    /// <summary>
    /// Is and Not build the schema's condition objects that BooleanCondition.Evaluate takes.
    /// </summary>
    static BooleanConditionType Is(AtomicBooleanConditionNameType name) { return new AtomicBooleanConditionType { Name = name }; }
    static BooleanConditionType Not(BooleanConditionType c) { return new NotBooleanConditionType { BooleanCondition = c }; }
    static SimulationManager Sim { get { return SimulationManager.simulationManagerInstance; } }
    // The desktop scenario's passengers in track order: the user (6C), 3A, 7D, 10A, 11F, 24F.
    static Passenger P(int track) { return Sim.passengers[track]; }

    [Fact]
    public void EveryPassengerOfTheDesktopScenarioReachesASafeArea()
    {
        using var run = new GameRun("DesktopStart");
        // The gui commands pick automatic camera control and the runway-excursion scenario from
        // its start; 85 s is the time allowed for everyone to get out.
        run.Do("gui Auto Camera Control", "gui A320_RunwayExcursion", "gui FromBeginning", "gui Start", "wait 85");
        Assert.Equal("A320_0", run.Scene);
        var safe = GameObject.Find("SafeAreas").transform.GetComponentsInChildren<Collider>();
        // Each passenger's position must lie inside the bounds of at least one collider under
        // SafeAreas.
        Assert.All(Sim.passengers, p => Assert.Contains(safe, area => area.bounds.Contains(p.transform.position)));
        Assert.True(Sim.userPassenger.scenarioCompleted);
        // These lines trace the evacuation through the flight phase, both doors, both slides, the
        // crew's steps and each passenger's behaviour steps.
        foreach (var line in new[] { "[flight] PostImpact", "[door] 1L open", "[door] 2R open", "1L completed deploying slide", "RightOverwingSlide completed deploying slide",
            "Flight Assistant 1 completed OpenFloorLevelDoor 1L", "Flight Assistant 2 started ManageFlowOnExit 2R", "Passenger 3A completed UnfastenSeatBelt",
            "Passenger 3A completed StandUp", "Passenger 24F completed SideStep Left", "Passenger 7D completed StepOnAisle", "Passenger 7D completed MoveOnAisle 1L",
            "Passenger 24F completed JumpAndSlide 2R", "Passenger 10A completed OpenOverwingDoor LeftOverwing1", "Passenger 11F completed ExitOverwingDoor RightOverwing2",
            "Passenger 11F completed JumpAndSlide RightOverwing2", "Passenger 3A completed MoveToSafePlaceOnLand", "[user] User 6C completed the scenario" })
            Assert.True(run.Printed(line), line);
        Assert.False(run.Printed("[exception]"));
    }

    [Fact]
    public void BooleanConditionsReadThePersonTheCabinAndTheExits()
    {
        using var run = new GameRun("A320_0");
        run.Do("wait 1");
        // Wraps Evaluate around a single atomic condition; the target is null where the condition
        // reads only the person.
        Func<AtomicBooleanConditionNameType, Person, string, bool> holds = (name, person, target) => BooleanCondition.Evaluate(Is(name), person, target);
        Passenger a3 = P(1), f11 = P(4);
        Assert.True(holds(AtomicBooleanConditionNameType.PersonSeated, a3, null) && holds(AtomicBooleanConditionNameType.PersonIsOnSeatBlock, a3, null));
        Assert.True(holds(AtomicBooleanConditionNameType.PersonIsOnLeftSeats, a3, null) && !holds(AtomicBooleanConditionNameType.PersonIsOnRightSeats, a3, null));
        // From 3A a free seat exists only to the right, and from 11F (next line) only to the left.
        Assert.True(holds(AtomicBooleanConditionNameType.SeatOnRightExists, a3, null) && !holds(AtomicBooleanConditionNameType.SeatOnLeftExists, a3, null));
        Assert.True(holds(AtomicBooleanConditionNameType.SeatTowardsTargetExists, f11, "Left") && !holds(AtomicBooleanConditionNameType.SeatTowardsTargetExists, f11, "Right"));
        Assert.True(holds(AtomicBooleanConditionNameType.SeatIsOnTargetOverwingBlock, f11, "RightOverwing2") && !holds(AtomicBooleanConditionNameType.SeatIsOnTargetOverwingBlock, f11, "LeftOverwing2"));
        Assert.True(holds(AtomicBooleanConditionNameType.PersonIsFacedTowardsFront, a3, null) && holds(AtomicBooleanConditionNameType.ExitIsForward, a3, "1L") && !holds(AtomicBooleanConditionNameType.ExitIsForward, a3, "2R"));
        Assert.True(holds(AtomicBooleanConditionNameType.ExitIsOnLeft, a3, "LeftOverwing1") && holds(AtomicBooleanConditionNameType.ExitIsOnRight, a3, "2R") && !holds(AtomicBooleanConditionNameType.ExitIsOnLeft, a3, "2R"));
        Assert.True(holds(AtomicBooleanConditionNameType.DoorIsFloorLevel, a3, "1L") && !holds(AtomicBooleanConditionNameType.DoorIsFloorLevel, a3, "LeftOverwing1"));
        Assert.True(holds(AtomicBooleanConditionNameType.ExitIsOnWings, a3, "LeftOverwing1") && !holds(AtomicBooleanConditionNameType.ExitIsOnWings, a3, "1L"));
        // One second in, 1L is neither openable nor open, and the evacuation is not on water.
        Assert.False(holds(AtomicBooleanConditionNameType.DoorIsOpenable, a3, "1L") || holds(AtomicBooleanConditionNameType.DoorIsOpen, a3, "1L") || holds(AtomicBooleanConditionNameType.EvacuationIsOnWater, a3, null));
        // An overwing exit's slide is its side's wing slide.
        Assert.False(holds(AtomicBooleanConditionNameType.SlideIsDeployed, a3, "LeftOverwing1"));
        GameObject.Find("LeftOverwingSlide").GetComponent<Slide>().deployed = true;
        // After only the left wing slide is marked deployed, the condition holds for LeftOverwing2
        // as well, but not for a right exit.
        Assert.True(holds(AtomicBooleanConditionNameType.SlideIsDeployed, a3, "LeftOverwing2") && !holds(AtomicBooleanConditionNameType.SlideIsDeployed, a3, "RightOverwing1"));
        // Not, And (all hold) and Or (one holds).
        var seated = Is(AtomicBooleanConditionNameType.PersonSeated);
        var belted = Is(AtomicBooleanConditionNameType.SeatBeltFastened);
        // One second in, 3A is seated with its belt unfastened, so And needs Not(belted) to hold.
        Assert.True(BooleanCondition.Evaluate(new AndBooleanConditionType { BooleanCondition = new[] { seated, Not(belted) } }, a3, null));
        Assert.False(BooleanCondition.Evaluate(new AndBooleanConditionType { BooleanCondition = new[] { seated, belted } }, a3, null));
        Assert.True(BooleanCondition.Evaluate(new OrBooleanConditionType { BooleanCondition = new[] { belted, seated } }, a3, null));
        Assert.False(BooleanCondition.Evaluate(new OrBooleanConditionType { BooleanCondition = new[] { belted, Not(seated) } }, a3, null));
    }

    [Fact]
    public void ASequenceTakesItsStepsInTurnAndAChoiceTheFirstThatHolds()
    {
        using var run = new GameRun("A320_0");
        run.Do("wait 6");
        // LeaveSeat, belted by the track: no unbracing nor life vest (on land), the belt, standing up, two side steps to
        // the aisle seat (a repeated step), the step onto the aisle.
        var f24 = P(5);
        // Output lines from before this point are skipped, so only the new behaviour's trace is
        // read.
        int from = run.Output.Count;
        f24.SetTrackBehavior(new PersonBehaviorType { Name = "LeaveSeat", Target = "2R" });
        run.Do("wait 12");
        // Keeps 24F's "[behaviour]" lines and cuts each one to the text after the seat name.
        var steps = run.Output.Skip(from).Where(l => l.StartsWith("[behaviour]") && l.Contains(" Passenger 24F ")).Select(l => l.Substring(l.IndexOf("24F ") + 4));
        // The trace is read from "started LeaveSeat" onward for 14 lines; the repeated SideStep
        // pair shows the same step run twice.
        Assert.Equal(new[] { "started LeaveSeat 2R", "started UnfastenSeatBelt", "completed UnfastenSeatBelt", "started StandUp", "completed StandUp",
            "started GetToAisle", "started SideStep Left", "completed SideStep Left", "started SideStep Left", "completed SideStep Left", "started StepOnAisle",
            "completed StepOnAisle", "completed GetToAisle", "completed LeaveSeat 2R" }, steps.SkipWhile(l => !l.StartsWith("started LeaveSeat")).Take(14));
        Assert.True(f24.currentSeat == null && !f24.isSeated && f24.currentAisles.Any(a => a.name == "WingsTo2"));

        // A choice starts the behaviour of the first choice whose condition holds (here a Wait that never ends, named by its
        // target), and with none holding it is done at once.
        var choice = new ChoiceBehaviorType { Name = "WhereAmI", Choice = new[] {
            new ChoiceType { BooleanCondition = Is(AtomicBooleanConditionNameType.PersonSeated), SubBehavior = new PersonBehaviorType { Name = "Wait", Target = "seated" } },
            new ChoiceType { BooleanCondition = Is(AtomicBooleanConditionNameType.AlwaysTrue), SubBehavior = new PersonBehaviorType { Name = "Wait", Target = "standing" } } } };
        Func<Person, ChoiceBehavior> pick = person =>
        {
            // The person's current main behaviour is destroyed before the choice replaces it.
            person.mainBehavior.SafelyDestroy();
            var c = person.gameObject.AddComponent<ChoiceBehavior>();
            c.SetXML(choice);
            return (ChoiceBehavior)(person.mainBehavior = c);
        };
        // 3A is still seated, so the first choice is taken; 24F is on the aisle, so only
        // AlwaysTrue holds.
        ChoiceBehavior onSeat = pick(P(1)), onAisle = pick(f24);
        run.Do("wait 0.2");
        Assert.Equal("seated", onSeat.subBehavior.target);
        Assert.Equal("standing", onAisle.subBehavior.target);
        choice.Choice = choice.Choice.Take(1).ToArray();
        var none = pick(f24);
        run.Do("wait 0.2");
        // With only the seated choice left and 24F standing, no choice holds: the component has
        // already been destroyed, so Unity's bool conversion gives false, and the person's main
        // behaviour is Idle.
        Assert.True(!none && f24.mainBehavior.behaviorName == "Idle");
    }

    [Fact]
    public void AFloorLevelDoorOpensOnlyWhenOpenableAndThenDeploysItsSlide()
    {
        using var run = new GameRun("A320_0");
        run.Do("wait 2");
        var crew = Sim.crew[0];
        var door = GameObject.Find("1L").GetComponent<Door>();
        crew.SetTrackBehavior(new PersonBehaviorType { Name = "OpenFloorLevelDoor", Target = "1L" });
        run.Do("wait 7");
        // While 1L is not openable, the behaviour still completes, but the door stays shut and no
        // slide is requested.
        Assert.True(!door.open && !door.opening && run.Printed("Flight Assistant 1 completed OpenFloorLevelDoor 1L"));
        Assert.False(door.GetComponent<Slide>().deployingRequested);
        door.openable = true;   // as the scenario's door track makes it at 46 s
        crew.SetTrackBehavior(new PersonBehaviorType { Name = "OpenFloorLevelDoor", Target = "1L" });
        run.Do("wait 2.8");
        // Opening takes time: 2.8 s after the order the door is opening, and it is open 3 s later.
        Assert.True(door.opening && !door.open);
        run.Do("wait 3");
        Assert.True(door.open && run.Printed("[door] 1L open"));
        // Its slide deploys once the scenario makes it deployable.
        door.GetComponent<Slide>().deployable = true;
        run.Do("wait 4");
        Assert.True(door.GetComponent<Slide>().deployed && run.Printed("1L completed deploying slide"));
    }

    [Fact]
    public void InFirstPersonActiveTheMouseTurnsTheUserAndTheMouseAndKeysMoveIt()
    {
        using var run = new GameRun("DesktopStart");
        run.Do("gui First Person Active", "gui A320_RunwayExcursion", "gui FromBeginning", "gui Start", "wait 2");
        var user = Sim.userPassenger;
        var controls = user.GetComponent<UserControls>();
        // In "First Person Active" the user is not passive, and both UserControls and the user
        // camera are on.
        Assert.True(!user.passiveMode && controls.enabled && Sim.userCamera.enabled);
        // Seated, the mouse (button 0 held) turns the head only.
        var head = user.transform.Find("UserCameraParent");
        run.Do("axis Mouse X 0.2", "mouse 0 down", "wait 0.3", "mouse 0 up", "axis Mouse X 0");
        // Holding button 0 with Mouse X at 0.2 for 0.3 s turns the head by 10 to 90 degrees.
        Assert.InRange(head.localEulerAngles.y, 10f, 90f);
        // Up and onto the aisle through the behaviours UserPassenger offers (the desktop's buttons that chose them are gone).
        foreach (var name in new[] { "StandUp", "StepOnAisle" })
        {
            // Each step is chosen from the behaviours the user is offered at that moment, so
            // StepOnAisle is only found after StandUp.
            user.SetUserSelectedBehavior(user.avaiableBehaviors.Find(b => b.Name == name));
            run.Do("wait 3");
        }
        // Off the seat, the animator's OnSeatBlock flag is false.
        Assert.True(user.currentSeat == null && !controls.GetComponent<Animator>().GetBool("OnSeatBlock"));
        // On the aisle the mouse turns the whole body, the right button walks it forward, the Horizontal keys turn it.
        float yaw = user.transform.eulerAngles.y;
        run.Do("axis Mouse X 0.1", "mouse 0 down", "wait 0.2", "mouse 0 up", "axis Mouse X 0");
        // On the aisle a positive Mouse X turns the body right, and a negative Horizontal (next
        // step) turns it left.
        Assert.InRange(Mathf.DeltaAngle(yaw, user.transform.eulerAngles.y), 20f, 80f);
        yaw = user.transform.eulerAngles.y;
        run.Do("axis Horizontal -0.2", "wait 0.2", "axis Horizontal 0");
        Assert.InRange(Mathf.DeltaAngle(yaw, user.transform.eulerAngles.y), -30f, -10f);
        var start = user.transform.position;
        run.Do("mouse 1 down", "wait 1.5", "mouse 1 up", "wait 0.5");
        Assert.InRange(Vector3.Distance(start, user.transform.position), 1f, 5f);
        // The right-button walk covers 1 to 5 m and keeps the user at cabin floor height.
        Assert.InRange(user.transform.position.y, Scenes.CabinFloor - 0.1f, Scenes.CabinFloor + 0.05f);
    }
}
