// Level 0, the boarding tutorial (EG00_Tutorial_A320), played with the player's input from the menu: through the jet bridge
// to the crew, the turn down the aisle, the walk to row 19, the bag on the shelf, the side steps to the window seat, sitting
// down, the belt and the look out of the window; a stale button, pause and resume on Escape, and leaving from the pause menu.
using System;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class TutorialTests
{
    const string Button = "click Canvas/BehaviorPanel/PanelWithBehaviorButtons/BehaviorButton";   // 2 sit, 3 belt, 6 bag
    static BoardingTutorialUserControlsA320 User => Scenes.Find<BoardingTutorialUserControlsA320>();
    static EvacGameLogger Logger => EvacGameLogger.loggerInstance;
    static string Phase => typeof(BoardingTutorialUserControlsA320).GetField("currentPhase", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(User).ToString();
    static void Play(Func<bool> until, float seconds = 30f)
    {
        for (int i = 0; i < seconds / Engine.FrameTime && !until(); i++) Engine.Step();
    }

    static void StartTutorial(GameRun run, bool first = true)
    {
        run.Do("wait 1", first ? "click GUI/QualityWarning/Base/Continue" : "wait 0", "click GUI/Main/Base/Play", "tap GUI/Levels/LevelPanel/Level_00/Base/Unlocked", "wait 1");
        run.Until(() => GameRun.Active("GUI/Loading/TouchToStartButton"));
        run.Do("click GUI/Loading/TouchToStartButton", "wait 2");
        Assert.Equal("EG00_Tutorial_A320", run.Scene);
    }

    [Fact]
    public void TheTutorialTeachesEachStepInOrderThenUnlocksLevel1()
    {
        using var run = new GameRun("EG_Menu_Mobile");
        StartTutorial(run);
        Transform user = User.transform, seat = GameObject.Find("SeatPlaceholderOnAisle").transform;
        // Escape pauses (the clock and the walk stop) and resumes.
        run.Do("axis Vertical 1", "key Escape");
        float played = Logger.playSeconds, x = user.position.x;
        run.Do("wait 2");
        Assert.True(GameRun.Active("Canvas/PausePanel/PauseMenu"));
        Assert.Equal((played, x, 0f), (Logger.playSeconds, user.position.x, Time.timeScale));
        run.Do("key Escape", "wait 0.5");
        Assert.True(Logger.playSeconds > played && user.position.x > x && !GameRun.Active("Canvas/PausePanel/PauseMenu"));

        Play(() => Phase == "InFrontGalley");
        run.Do("axis Vertical 0", "axis HorizontalR 1", "wait 1.1", "axis HorizontalR 0");
        Play(() => Phase == "OnAisleBeforeSeat", 1);
        run.Do("axis Vertical 1");
        Play(() => user.position.z - seat.position.z < 0.5f);
        run.Do("axis Vertical 0", "wait 0.3", Button + "6");
        Play(() => Phase == "OnSeatBlock" && User.interactionEnabled);
        Assert.True(GameObject.Find("LuggageOnShelf").activeSelf);
        // The bag's button still shows on the seat block, where it does nothing.
        int logged = Logger.eventList.Count;
        run.Do(Button + "6", "wait 0.5");
        Assert.Equal((logged, "OnSeatBlock"), (Logger.eventList.Count, Phase));
        run.Do("axis Horizontal 1");
        Play(() => Phase == "OnRightSeat");
        run.Do("axis Horizontal 0", "wait 0.3", Button + "2");
        Play(() => Phase == "Seated");
        run.Do("wait 0.3", Button + "3");
        Play(() => Phase == "End");
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialPlayed"));
        run.Do("wait 1", "axis HorizontalR 1");
        Play(() => run.Scene == "EG_Menu_Mobile");
        run.Do("axis HorizontalR 0", "wait 1");

        string[] titles = { "Reach the crew inside the aircraft", "Turn in the direction shown by the crew", "Reach the seat shown by the crew", "Drop your luggage",
                            "Reach the seat near the window", "Sit down on your seat", "Fasten your seat belt", "Look outside the window to complete" };
        Assert.Equal(titles, run.Output.Where(l => l.StartsWith("[text] Canvas/TutorialTitlePanel/TutorialTitleText")).Select(l => l.Split('"')[1]).Distinct());
        Assert.Equal(new[] { "PutLuggage", "SideStep Right", "SideStep Right", "SitDown", "FastenSeatBelt" },
            Logger.eventList.OfType<EvacGameActionLogEvent>().Select(e => (e.behaviorName + " " + e.behaviorTarget).Trim()));
        Assert.Equal(("Gold", (int)Logger.playSeconds, true), (PlayerPrefs.GetString("LV0BestScoreWings"), PlayerPrefs.GetInt("LV0BestTimeScore"), Logger.isCompleted));
        string session = Level.Session(run);
        Assert.Contains("\"Level\":\"Tutorial\"", session);
        Assert.Contains("\"BehaviorName\":\"SitDown\"", session);
        Assert.True(PlayGamesPlatform.Instance.AchievementProgress.ContainsKey("FIRST_LEVEL_COMPLETED_ACHIEVEMENT_ID"));
        Assert.True(GameRun.Active("GUI/Levels/LevelPanel/Level_01/Base/Unlocked") && !GameRun.Active("GUI/Levels/LevelPanel/Level_01/Base/Locked"));

        // Again, left from the pause menu: a log saved as not completed, the best scores kept.
        run.Start("EG_Menu_Mobile");
        StartTutorial(run, false);
        run.Do("click Canvas/PausePanel/PauseButton", "click Canvas/PausePanel/PauseMenu/Exit", "wait 2");
        Assert.Equal(("EG_Menu_Mobile", false), (run.Scene, Logger.isCompleted));
        Assert.Contains("\"Score\":-1", Level.Session(run, 2));
        Assert.Equal("Gold", PlayerPrefs.GetString("LV0BestScoreWings"));
    }
}
