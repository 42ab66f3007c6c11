// Level 4, the crash landing (EG04_Survivor), played with the player's input: the stick axes and the behaviour buttons.
// The oxygen mask in its window (33-38 s), the belt (44-48 s), the brace at the crash (56-60 s); after it, out of the
// seat to the aisle beside the second overwing exits, "open left" (to the left exit, opened if still shut, and through
// it), along the wing to its slide, down and away to the safe area. The right exit has the fire behind it.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Level;
using Fatal = EvacGameErrorManager.FatalErrorCause;

public class Level4Tests
{
    // The behaviour buttons: 1 left exit, 2 stand, 3 belt, 4 brace or right exit, 7 jump, 8 mask.

    static Fatal[] Mistakes() => Logger.eventList.OfType<EvacGameFatalErrorLogEvent>().Select(e => e.errorCause).ToArray();
    static bool InState(string state) => User.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

    // The fatal mistake made, its consequence (the user's animator state) and, once the tip is shown and the level goes
    // on, the clock.
    static double Mistake(GameRun run, Fatal cause, string consequence, string tip)
    {
        Play(() => Mistakes().Length > 0 && Mistakes().Last() == cause, 40);
        Assert.Equal(cause, Mistakes().Last());
        Play(() => InState(consequence), 5);
        Assert.True(InState(consequence), consequence);
        var text = GameObject.Find("Canvas/MessageTextPanel/GameOverText").GetComponent<Text>();
        Play(() => text.text == tip && text.color.a > 0f, 15);
        Assert.Equal(tip, text.text);
        Play(() => GameObject.Find("Canvas/MessageTextPanel/TouchToContinue").GetComponent<Text>().enabled, 5);
        run.Do("touch 100 100");
        Play(() => SimulationManager.simulationManagerInstance.simulationClockSpeed > 0f, 5);
        return Clock();
    }

    // From the menu's level 4 to the level.
    static GameRun Start()
    {
        var run = new GameRun("EG_Menu_Mobile");
        FromMenu(run, 4, "EG04_Survivor");
        return run;
    }

    // After the crash: rise from the brace, release the belt, stand and step left onto the aisle, beside the exits.
    static void ToTheAisle(GameRun run)
    {
        At(run, 60.2, BehaviorButton + "4");
        Play(() => !User.isBracing, 5);
        run.Do("wait 0.2", BehaviorButton + "3");
        Play(() => !User.hasSeatBeltFastened, 5);
        run.Do("wait 0.2", BehaviorButton + "2");
        Play(() => !User.isSeated, 5);
        run.Do("axis Horizontal -1");
        Play(() => User.currentAisles.Count > 0 && User.currentLeafBehavior.Name == "Idle", 10);
        run.Do("axis Horizontal 0", "wait 0.3");
    }

    // Through the left exit beside the aisle, out on the wing facing away from the cabin.
    static void OntoTheWing(GameRun run)
    {
        run.Do("wait 0.2", BehaviorButton + "1");
        Play(() => User.chosenExit == "LeftOverwing2" && User.currentLeafBehavior.Name == "Idle", 20);
        Assert.Equal(("LeftOverwing2", true), (User.chosenExit, GameObject.Find("LeftOverwing2").GetComponent<Door>().open));
        run.Do("wait 0.3");
    }

    [Fact]
    public void TheMaskBeltBraceAndLeftExitGetGoldEachMistakeHasItsConsequenceAndRewind()
    {
        using (var run = Start())
        {
            // No mask by 33 s: suffocating, back to 24 s; then the mask on, in time.
            Assert.Equal(24, Math.Round(Mistake(run, Fatal.NoOxygenMask, "EGOBump", "When the oxygen mask drops down,\nwear it immediately")));
            run.Do("wait 0.2", BehaviorButton + "8");
            At(run, 41, BehaviorButton + "3");
            // No brace at the crash: the bump, back to 48 s with the fuselage whole again; braced the second time.
            Assert.Equal(48, Math.Round(Mistake(run, Fatal.NoBrace, "EGOBump", "During an emergency landing, assume the\nbrace position with your seat belts fastened")));
            Assert.False(GameObject.Find("Sez_A").GetComponent<Animator>().GetBool("Crashed"));
            Assert.NotNull(User.oxygenMask);
            At(run, 50, BehaviorButton + "4");
            ToTheAisle(run);
            // The right exit, with the fire behind it: burnt, then back on the aisle before it, the exit shut.
            run.Do(BehaviorButton + "4");
            Mistake(run, Fatal.FireDoor, "DeathFireSeated", "When there is fire behind a door,\ndo not open it");
            Assert.False(GameObject.Find("RightOverwing2").GetComponent<Door>().open);
            Assert.InRange(Vector3.Distance(GameObject.Find("RightOverwing2/AislePlace").transform.position, User.transform.position), 0f, 0.05f);
            // Out through the left exit, then forward off the wing's leading edge: the fall, back on the wing by its slide.
            OntoTheWing(run);
            run.Do("axis HorizontalR 1", "wait 1.1", "axis HorizontalR 0", "axis Vertical 1");
            Play(() => Mistakes().Length == 4, 10);
            run.Do("axis Vertical 0");
            Mistake(run, Fatal.FallFromWings, "EGOSlip", "Leave the wings\nusing the wing slides");
            Assert.InRange(Vector3.Distance(GameObject.Find("WingRespawnPlace").transform.position, User.transform.position), 0f, 0.05f);
            Assert.Equal(new[] { Fatal.NoOxygenMask, Fatal.NoBrace, Fatal.FireDoor, Fatal.FallFromWings }, Mistakes());
            Assert.False(run.Printed("[exception]"));
        }

        using (var run = Start())
        {
            At(run, 25, BehaviorButton + "8");
            At(run, 41, BehaviorButton + "3");
            At(run, 50, BehaviorButton + "4");
            ToTheAisle(run);
            OntoTheWing(run);
            // Turn to the slide behind, jump, and walk off to the safe area.
            run.Do("axis HorizontalR -1", "wait 1.1", "axis HorizontalR 0", "axis Vertical 1");
            Play(() => User.avaiableBehaviors.Any(b => b.Name == "JumpAndSlide"), 10);
            run.Do("axis Vertical 0", "wait 0.1", BehaviorButton + "7");
            Play(() => User.currentLeafBehavior.Name == "Idle", 10);
            run.Do("axis Vertical 1");
            Play(() => run.Scene == "EG_Debriefing_Mobile", 20);
            run.Do("axis Vertical 0");
            Assert.Equal(("Gold", true, 4, "CrashLanding"), (Logger.currentBadge, Logger.isCompleted, Logger.levelNum, Logger.levelName));
            Assert.Empty(Logger.eventList.Where(e => e is EvacGameFatalErrorLogEvent || e is EvacGameNonFatalErrorLogEventType));
            string session = Session(run);
            foreach (var part in new[] { "CrashLanding", "\"Errors\":[]", "TakeAndWearOxygenMask", "FastenSeatBelt", "Brace", "OpenDoorAndExitOnWings\",\"BehaviorTarget\":\"LeftOverwing2", "JumpAndSlide" })
                Assert.Contains(part, session);
            Assert.Equal("Gold", PlayerPrefs.GetString("LV4BestScoreWings"));
            // The first knowledge test done, the second not yet proposed: leaving the debriefing leads to it.
            PlayerPrefs.SetInt("FirstTestCompleted", 1);
            PlayerPrefs.SetInt("SecondTestProposed", 0);
            run.Do("click GUI/ScoreDebriefing/Base/ForwardButton", "wait 1.5");
            Assert.Equal("EG_Test", run.Scene);
            Assert.False(run.Printed("[exception]"));
        }
    }
}
