// Level 3, the ground collision (EG03_AFatalEncounter), played from the menu's level 3 with the player's input: the stick
// axes and the behaviour buttons. A clean run: the belt during the taxi, out of the seat after the impact, back along the
// left aisle past door 3 to the luggager, warned to drop his bag, on to door 4, down its slide and away to the safe area.
// A run with the mistakes: no belt at the crash, standing in the smoke, opening door 3L onto the debris, walking back into
// the fire between doors 2 and 3.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Level;
using Fatal = EvacGameErrorManager.FatalErrorCause;

public class Level3Tests
{
    // The behaviour buttons: 2 stand, 3 belt, 6 warn, 7 open door or jump.

    static void Walk(GameRun run, Func<bool> until, float seconds = 20f) { run.Do("axis Vertical 1"); Play(until, seconds); run.Do("axis Vertical 0"); }
    static bool Offered(string behaviour) => User.avaiableBehaviors.Any(b => b.Name == behaviour);
    static bool Crashed(string path) => GameObject.Find(path).GetComponent<Animator>().GetBool("Crashed");

    // From the menu's level 3 (level 2 done) to the level.
    static GameRun Start()
    {
        var run = new GameRun("EG_Menu_Mobile");
        PlayerPrefs.SetInt("UseSubtitles", 1);
        FromMenu(run, 3, "EG03_AFatalEncounter");
        return run;
    }

    // After the impact window (57-61 s): release the belt, stand and step out to the left aisle, which moves the clock on to 74 s.
    static void LeaveSeat(GameRun run)
    {
        Play(() => Clock() > 61.5);
        run.Do(BehaviorButton + "3");
        Play(() => !User.hasSeatBeltFastened);
        run.Do("wait 0.2", BehaviorButton + "2");
        Play(() => !User.isSeated);
        run.Do("axis Horizontal 1");
        Play(() => User.currentAisles.Count > 0 && User.currentLeafBehavior.Name == "Idle");
        run.Do("axis Horizontal 0");
        Assert.True(Clock() >= 74);
    }

    // The tip after a fatal mistake, until the level goes on (the clock runs again).
    static void Tip(string tip)
    {
        var text = GameObject.Find("Canvas/MessageTextPanel/GameOverText").GetComponent<Text>();
        Play(() => text.text == tip && text.color.a > 0f, 15);
        Assert.Equal(tip, text.text);
        Play(() => SimulationManager.simulationManagerInstance.simulationClockSpeed > 0f, 15);
    }

    [Fact]
    public void AGoldRunWarnsTheLuggagerAndLeavesByDoor4TheMistakesAreCaughtAndRewound()
    {
        using (var run = Start())
        {
            Play(() => Clock() > 15);
            run.Do(BehaviorButton + "3");
            LeaveSeat(run);
            Turn(run, 180f);
            // Behind door 3 the luggage trap moves the clock on to 105 s; the luggager ahead holds his bag until warned.
            Walk(run, () => Offered("WarnLuggager"));
            Assert.InRange(Clock(), 105, 107);
            var luggager = GameObject.Find("LuggagerL").GetComponent<Passenger>();
            Assert.True(luggager.hasLuggage);
            run.Do(BehaviorButton + "6");
            Play(() => !luggager.hasLuggage, 5);
            Walk(run, () => User.transform.position.z < GameObject.Find("4L").transform.position.z);
            Assert.True(Clock() >= 140);
            // The crew at 4L keep calling: each time their clip (a blank 1 s) ends it plays again and shows its subtitle again,
            // so their call came back after the warning's subtitle.
            Assert.True(run.Output.Count(l => l.StartsWith("[text] Canvas/SubtitleText = \"Come here! Use this exit!")) > 1);
            Turn(run, 270f);
            Walk(run, () => Offered("JumpAndSlide"), 3);
            // Holding on at the open exit leaves the user at its sill, inside and still offered the jump.
            Walk(run, () => false, 3);
            Assert.True(User.transform.position.x > GameObject.Find("4L").transform.position.x && Offered("JumpAndSlide"));
            run.Do(BehaviorButton + "7");
            Play(() => User.chosenExit == "4L" && User.currentLeafBehavior.Name == "Idle", 10);
            Walk(run, () => run.Scene == "EG_Debriefing_Mobile");
            Assert.Equal(("EG_Debriefing_Mobile", "Gold", true, "Gold"), (run.Scene, Logger.currentBadge, Logger.isCompleted, PlayerPrefs.GetString("LV3BestScoreWings")));
            string session = Session(run);
            foreach (var part in new[] { "GroundCollision", "\"Errors\":[]", "FastenSeatBelt", "WarnLuggager\",\"BehaviorTarget\":\"LuggagerL", "JumpAndSlide\",\"BehaviorTarget\":\"4L" })
                Assert.Contains(part, session);
        }

        using (var run = Start())
        {
            // No belt at the crash (57 s): the bump, back to 21 s before both crashes, which play again.
            Play(() => Fatals.Length > 0);
            Assert.Equal((Fatal.NoSeatBeltTaxi, true, true), (Fatals[0], Crashed("A320_Extern"), Crashed("PlaneAndPlaceholders/B777Prefab/B777/Sez_A")));
            Assert.InRange(Clock(), 57, 57.2);
            Play(() => User.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("EGOBump"), 3);
            Tip("During the taxi phase,\nkeep your seat belts fastened");
            Assert.Equal((21, false, false, true), (Math.Round(Clock()), Crashed("A320_Extern"), Crashed("PlaneAndPlaceholders/B777Prefab/B777/Sez_A"), GameRun.Active("PlaneAndPlaceholders/B777Prefab/B777/Sez_A_Intact")));
            Play(() => Clock() > 25);
            run.Do(BehaviorButton + "3");
            // Standing still in the aisle where the smoke reaches row 20: after 7 s the user chokes, and goes on from there.
            LeaveSeat(run);
            Play(() => Fatals.Length > 1, 10);
            double smoked = Clock();
            Assert.Equal(Fatal.InsideSmoke, Fatals[1]);
            Play(() => User.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("EGOSmoke"), 3);
            Tip("Bend over and protect\nnose and mouth from smoke");
            Assert.InRange(Clock(), smoked, smoked + 0.1);
            // Back to door 3 and opening 3L: the debris falls, the door shuts and the user gets up inside.
            Turn(run, 180f);
            Walk(run, () => User.transform.position.z < GameObject.Find("3L").transform.position.z);
            Turn(run, 270f);
            Walk(run, () => Offered("OpenFloorLevelDoor"), 3);
            run.Do(BehaviorButton + "7");
            Play(() => Fatals.Length > 2, 5);
            Assert.Equal(Fatal.DebrisDoor, Fatals[2]);
            var scrap = GameObject.Find("Scrap").GetComponent<Animator>();
            Play(() => scrap.GetBool("Scrap"), 3);
            Tip("When there is debris behind a door,\ndo not open it");
            Assert.Equal((false, false), (scrap.GetBool("Scrap"), GameObject.Find("3L").GetComponent<Door>().open));
            Assert.True(Vector3.Distance(User.transform.position, GameObject.Find("3L/InsideRespawnPlace").transform.position) < 0.1f);
            // Behind door 3 past the luggage trap (the clock on to 105 s and capped at 140 s), then forward again into the fire
            // in the aisle between doors 2 and 3: the clock goes back 7 s, not to 95 s (the earliest an aisle rewind may go).
            Turn(run, 180f);
            Walk(run, () => User.transform.position.z < GameObject.Find("LuggageTrapCollider").transform.position.z);
            Assert.InRange(Clock(), 105, 106);
            Turn(run, 0f);
            Walk(run, () => Fatals.Length > 3);
            double burnt = Clock();
            Assert.Equal((Fatal.BurstOnAisle, true), (Fatals[3], User.currentAisles.Exists(a => a.aisleName == Aisle.AisleName.From2To3L)));
            Tip("Quickly reach the closest usable exit\nFollow floor lights");
            Assert.InRange(Clock(), burnt - 7, burnt - 6.9);
        }
    }
}
