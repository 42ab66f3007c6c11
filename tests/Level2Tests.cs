// Level 2, the unplanned ditching (EG02_UnplannedDitching_A320), played from the menu with the player's input: the stick
// axes and the behaviour buttons. The belt at 22 s and the brace before its window (70-73 s) in both runs; after the impact
// one run makes the level's mistakes (no vest, the vest inflated inside, the door under water, the raft seat across the way)
// and the other takes the vest, goes forward to door 1L, onto its raft, inflates the vest there and sits down: Gold.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Level;
using Fatal = EvacGameErrorManager.FatalErrorCause;
using NonFatal = EvacGameErrorManager.NonFatalErrorCause;

public class Level2Tests
{
    // The behaviour buttons: 2 stand, 3 belt, 4 brace, 5 raft seat, 7 door, 8 vest.

    static NonFatal[] NonFatals => Logger.eventList.OfType<EvacGameNonFatalErrorLogEventType>().Select(e => e.errorCause).ToArray();
    static string Errors => string.Join(" ", Fatals) + " | " + string.Join(" ", NonFatals);
    static float WaterLevel => GameObject.Find("Water").transform.position.y;

    // From the menu's level 2 to the level; the belt at 22 s, the brace at 60 s, unbraced after the impact.
    static GameRun Start()
    {
        var run = new GameRun("EG_Menu_Mobile");
        FromMenu(run, 2, "EG02_UnplannedDitching_A320");
        At(run, 22, BehaviorButton + "3");
        At(run, 60, BehaviorButton + "4");
        At(run, 73.5, BehaviorButton + "4");
        Play(() => !User.isBracing);
        return run;
    }

    // The tip after a fatal mistake, touched away once "touch to continue" shows, and the level goes on.
    static void Tip(GameRun run, string tip)
    {
        var text = GameObject.Find("Canvas/MessageTextPanel/GameOverText").GetComponent<Text>();
        Play(() => text.text == tip && text.color.a > 0f, 20);
        Assert.Equal(tip, text.text);
        Play(() => GameObject.Find("Canvas/MessageTextPanel/TouchToContinue").GetComponent<Text>().enabled, 5);
        run.Do("touch 100 100");
        Play(() => SimulationManager.simulationManagerInstance.simulationClockSpeed > 0f, 15);
    }

    // Out of the seat with the belt unfastened, onto the aisle on the right.
    static void ToAisle(GameRun run)
    {
        run.Do("wait 0.2", BehaviorButton + "2");
        Play(() => !User.isSeated);
        run.Do("axis Horizontal 1");
        Play(() => User.currentAisles.Count > 0 && User.currentLeafBehavior.Name == "Idle");
        run.Do("axis Horizontal 0", "wait 0.2");
    }

    // Forward along the aisle to door 1L, left through it onto its raft, the vest inflated there.
    static void OntoTheRaft(GameRun run)
    {
        run.Do("axis Vertical 1");
        Play(() => User.transform.position.z > -0.2f);
        run.Do("axis Vertical 0", "wait 0.3", "axis HorizontalR -1", "wait 1.1", "axis HorizontalR 0", "axis Vertical 1");
        Play(() => User.chosenExit == "1L");
        run.Do("axis Vertical 0", "wait 0.5", BehaviorButton + "8");
        Play(() => User.hasInflatedLiveVest, 5);
        run.Do("wait 0.3");
    }

    [Fact]
    public void DitchingMistakesAreCaughtAndRewoundAndAGoldRunSitsOnTheRaft()
    {
        using (var run = Start())
        {
            // Standing up without the vest: scolded, and after 10 s put back in the seat.
            run.Do("wait 0.2", BehaviorButton + "3");
            Play(() => !User.hasSeatBeltFastened, 5);
            run.Do("wait 0.2", BehaviorButton + "2");
            Play(() => Fatals.Length > 0, 20);
            Assert.Equal("NoTakeLifeVest | StandNoVest", Errors);
            Tip(run, "Take the life vest\nunder your seat");
            Assert.True(User.isSeated && User.currentSeat == User.initialSeat);
            // The vest taken, then inflated in the seat: the advice, and the vest deflated again.
            run.Do("wait 0.2", BehaviorButton + "8");
            Play(() => User.hasLifeVest, 10);
            run.Do("wait 0.2", BehaviorButton + "8");
            Play(() => Fatals.Length > 1, 10);
            Assert.Equal("NoTakeLifeVest EarlyInflateLiveVest | StandNoVest", Errors);
            Tip(run, "Do not inflate the life vest\ninside the aircraft");
            Assert.False(User.hasInflatedLiveVest);
            // Back along the aisle to 2R, where the sea has come in (the water up by 0.1 m), and opening it: the water rises
            // over the user's head, then the door is shut, the water back, and the user inside again.
            ToAisle(run);
            float door = GameObject.Find("2R").transform.position.z;
            run.Do("axis Vertical -1");
            Play(() => User.transform.position.z < door + 0.1f, 30);
            run.Do("axis Vertical 0", "wait 0.3", "axis HorizontalR 1", "wait 1.1", "axis HorizontalR 0", "axis Vertical 1");
            Play(() => User.transform.position.x > 0.5f, 5);
            run.Do("axis Vertical 0", "wait 0.3");
            var water = WaterLevel;
            Assert.True(Scenes.Find<WaterEffectManager>().activated);
            Assert.Equal(Scenes.CabinFloor - 0.2f, water, 3);
            run.Do(BehaviorButton + "7");
            Play(() => Fatals.Length > 2 && WaterLevel > water + 1.9f, 5);
            Assert.Equal(Fatal.WaterDoor, Fatals[2]);   // (the redirecting passenger at 2R has logged a WrongDirection too)
            Assert.True(DrownEffect.instance.activated && WaterLevel > GameObject.Find("UserCamera").transform.position.y);
            Tip(run, "When the door is under the water level,\ndo not open it");
            Assert.Equal(water, WaterLevel, 3);
            Assert.False(GameObject.Find("2R").GetComponent<Door>().open);
            Assert.True(Vector3.Distance(GameObject.Find("2R/InsideRespawnPlace").transform.position, User.transform.position) < 0.1f);
            // Forward to 1L and onto its raft, then out along it and sitting across the way: advice, not seated.
            run.Do("axis HorizontalR -1", "wait 1.1", "axis HorizontalR 0");
            OntoTheRaft(run);
            run.Do("axis Vertical 1");
            Play(() => User.transform.position.x < -5.3f, 10);
            run.Do("axis Vertical 0", "wait 0.3", BehaviorButton + "5");
            Play(() => NonFatals.Contains(NonFatal.SitOnRaftBlocking), 5);
            Assert.Equal("NoTakeLifeVest EarlyInflateLiveVest WaterDoor | StandNoVest WrongDirection SitOnRaftBlocking", Errors);
            run.Do("wait 3");
            Assert.False(User.isSeated || User.scenarioCompleted);
        }
        using (var run = Start())
        {
            // The vest, the belt, out to the aisle leaving the bag, to 1L, onto the raft, the vest inflated there, sitting down.
            run.Do("wait 0.2", BehaviorButton + "8");
            Play(() => User.hasLifeVest, 10);
            run.Do("wait 0.2", BehaviorButton + "3");
            Play(() => !User.hasSeatBeltFastened, 5);
            ToAisle(run);
            OntoTheRaft(run);
            run.Do(BehaviorButton + "5");
            Play(() => run.Scene == "EG_Debriefing_Mobile", 10);
            Assert.Equal(("Gold", (int)Logger.playSeconds, true), (Logger.currentBadge, Logger.timeScore, Logger.isCompleted));
            Assert.Equal("Gold", PlayerPrefs.GetString("LV2BestScoreWings"));
            var inflate = Logger.eventList.OfType<EvacGameActionLogEvent>().Single(e => e.behaviorName == "InflateLifeVest");
            Assert.InRange(inflate.position.x, -3.85f, -2.5f);   // on the raft, out of door 1L (x -1.85) and not yet 2 m from it
            string session = Session(run);
            foreach (var part in new[] { "WaterLanding", "\"Errors\":[]", "TakeAndWearLifeVest", "InflateLifeVest", "SeatOnRaft\",\"BehaviorTarget\":\"1L" })
                Assert.Contains(part, session);
            Assert.DoesNotContain("TakeLuggage", session);
        }
    }
}
