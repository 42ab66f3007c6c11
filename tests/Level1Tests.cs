// Level 1, the runway overrun (EG01_Overrun_777), played with the player's input: the stick axes and the behaviour buttons.
// The belt in its window (45-60 s), the brace in its window (92-102 s), out of the seat after the impact, forward along the
// left aisle to door 3, left through it onto the wing, to the slide, down and away to the safe area.
using System;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Level;
using Fatal = EvacGameErrorManager.FatalErrorCause;

public class Level1Tests
{
    // The behaviour buttons: 2 stand, 3 belt, 4 brace, 6 bag, 7 jump.



    // From the menu's level 1 to the level.
    static GameRun Start()
    {
        var run = new GameRun("EG_Menu_Mobile");
        FromMenu(run, 1, "EG01_Overrun_777");
        return run;
    }

    // After the impact: rise, release the belt, stand and step out to the left aisle.
    static void ToTheAisle(GameRun run)
    {
        At(run, 103.5, BehaviorButton + "4");
        Play(() => !User.isBracing);
        run.Do("wait 0.2", BehaviorButton + "3");
        Play(() => !User.hasSeatBeltFastened);
        run.Do("wait 0.2", BehaviorButton + "2");
        Play(() => !User.isSeated);
        run.Do("axis Horizontal 1");
        Play(() => User.currentAisles.Count > 0 && User.currentLeafBehavior.Name == "Idle");
        run.Do("axis Horizontal 0", "wait 0.2");
    }

    // Out to the aisle (taking the bag down and dropping it, if asked), walk to door 3, turn to 3L and go through it onto
    // the wing, turn to the slide, jump, and walk off to the safe area.
    static void Evacuate(GameRun run, bool luggage = false)
    {
        ToTheAisle(run);
        if (luggage)
        {
            run.Do(BehaviorButton + "6");
            Play(() => User.hasLuggage, 10);
            run.Do("wait 1", BehaviorButton + "6", "wait 0.5", "axis HorizontalR 1", "wait 1.1", "axis HorizontalR 0");
        }
        float door = GameObject.Find("3L").transform.position.z;
        run.Do("axis Vertical 1");
        Play(() => User.transform.position.z > door - 0.2f);
        run.Do("axis Vertical 0", "wait 0.3", "axis HorizontalR -1", "wait 1.1", "axis HorizontalR 0", "axis Vertical 1");
        Play(() => User.chosenExit == "3L");
        run.Do("axis Vertical 0", "axis HorizontalR -1", "wait 0.66", "axis HorizontalR 0", "axis Vertical 1");
        Play(() => User.avaiableBehaviors.Any(b => b.Name == "JumpAndSlide"));
        run.Do("axis Vertical 0", "wait 0.1", BehaviorButton + "7");
        Play(() => User.currentLeafBehavior.Name == "Idle");
        run.Do("axis Vertical 1");
        Play(() => run.Scene == "EG_Debriefing_Mobile", 20);
        run.Do("axis Vertical 0");
    }


    [Fact]
    public void AGoldRunFromTheMenuIsScoredLoggedSentAndDebriefed()
    {
        using var run = Start();
        At(run, 22, BehaviorButton + "3");
        At(run, 85, BehaviorButton + "4");
        Evacuate(run);
        Assert.Equal(("Gold", (int)Logger.playSeconds, true), (Logger.currentBadge, Logger.timeScore, Logger.isCompleted));
        Assert.Equal(("Gold", Logger.timeScore), (PlayerPrefs.GetString("LV1BestScoreWings"), PlayerPrefs.GetInt("LV1BestTimeScore")));
        string session = Session(run);
        foreach (var part in new[] { "RunwayOverrun", "\"Errors\":[]", "FastenSeatBelt", "Brace", "StandUp", "JumpAndSlide\",\"BehaviorTarget\":\"3L", "PlaySeconds" })
            Assert.Contains(part, session);
        bool Posted() => run.Output.FindLastIndex(l => l.StartsWith("WWW POST")) > run.Output.FindIndex(l => l.StartsWith("[scene] EG01"));
        run.Until(Posted);
        Assert.True(Posted());
        Assert.Equal("EG_Debriefing_Mobile", run.Scene);
        run.Do("wait 3.5");
        Assert.Equal(new long[] { Logger.timeScore * 1000L }, PlayGamesPlatform.Instance.ReportedScores["LV1_TIME_LEADERBOARD_ID"]);
        Assert.True(PlayGamesPlatform.Instance.AchievementProgress.ContainsKey("LV1_GOLD_ACHIEVEMENT_ID"));
        Assert.True(PlayGamesPlatform.Instance.AchievementProgress.ContainsKey("LV1_FAST_ACHIEVEMENT_ID"));
    }

    // The tip after a fatal mistake, and the frames until the level goes on (the clock runs again), touching once the
    // "touch to continue" shows, or not.
    static float Tip(GameRun run, string tip, bool touch)
    {
        var text = GameObject.Find("Canvas/MessageTextPanel/GameOverText").GetComponent<Text>();
        Play(() => text.text == tip && text.color.a > 0f, 15);
        float shown = Time.time;
        if (touch)
        {
            Play(() => GameObject.Find("Canvas/MessageTextPanel/TouchToContinue").GetComponent<Text>().enabled, 5);
            run.Do("touch 100 100");
        }
        Play(() => SimulationManager.simulationManagerInstance.simulationClockSpeed > 0f, 15);
        return Time.time - shown;
    }

    [Fact]
    public void MissedWindowsRewindShowTheTipAndCostFifteenSecondsEachTheirEdgesHold()
    {
        using var run = Start();
        // No belt when its window opens at 45 s: the bump, back to 34 s, the tip until a touch, and the level goes on.
        Play(() => Logger.eventList.Count > 0);
        Assert.Equal(Fatal.NoSeatBelt, ((EvacGameFatalErrorLogEvent)Logger.eventList[0]).errorCause);
        Assert.InRange(Clock(), 45, 45.2);
        Assert.False(User.GetComponent<EvacGameUserControlsNew>().interactionEnabled);
        Play(() => User.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("EGOBump"), 3);
        Assert.InRange(Tip(run, "In case of aircraft instability or turbulence,\nfasten your seat belts", true), 3f, 4.5f);
        Assert.InRange(Clock(), 34, 34.1);
        // Fastened just before the window, released after it (61 s) and fastened again: no mistake.
        At(run, 40, BehaviorButton + "3");
        At(run, 61, BehaviorButton + "3");
        At(run, 70, BehaviorButton + "3");
        At(run, 85, BehaviorButton + "4");
        // Rising from the brace before the impact window ends (102 s) is a mistake: back to 78 s, the tip for its time.
        At(run, 100.5, BehaviorButton + "4");
        Play(() => Logger.eventList.OfType<EvacGameFatalErrorLogEvent>().Count() == 2, 3);
        Assert.Equal(Fatal.NoBrace, Logger.eventList.OfType<EvacGameFatalErrorLogEvent>().Last().errorCause);
        Assert.InRange(Tip(run, "During an emergency landing, assume the\nbrace position with your seat belts fastened", false), 7.5f, 8.5f);
        Assert.InRange(Clock(), 78, 78.1);
        At(run, 85, BehaviorButton + "4");
        // Rising after the window (in Evacuate, at 103.5 s) is right.
        Evacuate(run);
        Assert.Equal(2, Logger.eventList.OfType<EvacGameFatalErrorLogEvent>().Count());
        Assert.Equal(("None", (int)Logger.playSeconds + 30), (Logger.currentBadge, Logger.timeScore));
        Assert.Contains("\"Cause\":\"NoSeatBelt\"", Session(run));
    }

    [Fact]
    public void TheBagCostsFiveSecondsAndSilverPauseStopsTheClockAndSound()
    {
        using var run = Start();
        At(run, 22, BehaviorButton + "3", "click Canvas/PausePanel/PauseButton");
        double clock = Clock();
        float played = Logger.playSeconds;
        var engine = GameObject.Find("EngineAudioSource").GetComponent<AudioSource>();
        run.Do("wait 3");
        Assert.Equal((clock, played, false), (Clock(), Logger.playSeconds, engine.isPlaying));
        Assert.True(GameRun.Active("Canvas/PausePanel/PauseMenu"));
        run.Do("click Canvas/PausePanel/PauseMenu/Resume", "wait 1");
        Assert.True(Clock() > clock + 0.9 && Logger.playSeconds > played && engine.isPlaying);
        At(run, 85, BehaviorButton + "4");
        Evacuate(run, luggage: true);
        Assert.Equal(EvacGameErrorManager.NonFatalErrorCause.TakenLuggage, Logger.eventList.OfType<EvacGameNonFatalErrorLogEventType>().Single().errorCause);
        Assert.Equal(("Silver", (int)Logger.playSeconds + 5), (Logger.currentBadge, Logger.timeScore));
    }

    [Fact]
    public void TheCabinSideStopsTheUserAndWalkingOffTheWingAwayFromItsSlideIsAFall()
    {
        using var run = Start();
        At(run, 22, BehaviorButton + "3");
        At(run, 85, BehaviorButton + "4");
        ToTheAisle(run);
        // Into the cabin's side just in front of door 3: the user stops at the wall, on the cabin floor.
        var door = GameObject.Find("3L").transform.position;
        run.Do("axis Vertical 1");
        Play(() => User.transform.position.z > door.z + 0.75f);
        run.Do("axis Vertical 0");
        Turn(run, 270f);
        run.Do("axis Vertical 1", "wait 3", "axis Vertical 0");
        Assert.True(User.transform.position.x > door.x && User.transform.position.y == Scenes.CabinFloor, User.transform.position.ToString());
        // Along the wall to the door, once open, and out through it onto the wing; on along the wing, and off its trailing
        // edge away from the slide: the fall, back by the door.
        Play(() => GameObject.Find("3L").GetComponent<Door>().open, 10);
        Turn(run, 180f);
        run.Do("axis Vertical 1");
        Play(() => User.chosenExit == "3L", 10);
        run.Do("axis Vertical 0");
        Play(() => User.currentLeafBehavior.Name == "Idle", 10);
        run.Do("axis Vertical 1");
        Play(() => User.transform.position.x < door.x - 5f, 10);
        run.Do("axis Vertical 0");
        Turn(run, 180f);
        run.Do("axis Vertical 1");
        Play(() => Fatals.Length > 0, 10);
        run.Do("axis Vertical 0");
        Assert.Equal(new[] { Fatal.FallFromWings }, Fatals);
        Tip(run, "Leave the wings\nusing the wing slides", true);
        Assert.True(Vector3.Distance(GameObject.Find("3L/OutsideRespawnPlace").transform.position, User.transform.position) < 0.1f);
    }

    [Fact]
    public void ExitToMenuSavesAnUncompletedLogAndTheMenuOpensOnLevel1()
    {
        using var run = Start();
        run.Do("wait 5", "click Canvas/PausePanel/PauseButton", "click Canvas/PausePanel/PauseMenu/Exit", "wait 2");
        Assert.Equal("EG_Menu_Mobile", run.Scene);
        Assert.False(Logger.isCompleted);
        Assert.Contains("\"Score\":-1", Session(run));
        Assert.True(GameObject.Find("GUI/Levels").GetComponent<MobileMenu>().IsOpen);
        Assert.Equal(-340f, Mathf.Round(((RectTransform)GameObject.Find("GUI/Levels/LevelPanel").transform).anchoredPosition.x));
    }
}
