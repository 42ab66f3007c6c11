// What the level tests share: starting a level from the menu, the scenario's clock, running frames, the logged errors.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public static class Level
{
    public const string BehaviorButton = "click Canvas/BehaviorPanel/PanelWithBehaviorButtons/BehaviorButton";
    public static UserPassenger User => Scenes.Find<UserPassenger>();
    public static EvacGameLogger Logger => EvacGameLogger.loggerInstance;
    public static EvacGameErrorManager.FatalErrorCause[] Fatals => Logger.eventList.OfType<EvacGameFatalErrorLogEvent>().Select(e => e.errorCause).ToArray();
    // The last session record, once DBManager's thread has written the run's nth.
    public static string Session(GameRun run, int nth = 1)
    {
        string[] Sessions() => StarterTests.Records(run).Where(r => r.Contains("\"type\":\"EGSession\"")).ToArray();
        run.Until(() => Sessions().Length >= nth);
        return Sessions().Last();
    }

    // Seconds on the scenario's clock since its start.
    public static double Clock()
    {
        var sim = SimulationManager.simulationManagerInstance;
        DateTime Field(string name) => (DateTime)typeof(SimulationManager).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(sim);
        return (Field("currentTime") - Field("initialTime")).TotalSeconds;
    }
    // Runs frames until the condition holds, at most that many game seconds.
    public static void Play(Func<bool> until, float seconds = 150f)
    {
        for (int i = 0; i < seconds / Engine.FrameTime && !until(); i++) Engine.Step();
    }
    public static void At(GameRun run, double clock, params string[] commands) { Play(() => Clock() > clock); run.Do(commands); }

    // Turns the user on the spot to that heading, finely at the end, so that a walk keeps to its line.
    public static void Turn(GameRun run, float yaw)
    {
        float Off() => Mathf.DeltaAngle(User.transform.eulerAngles.y, yaw);
        run.Do("axis HorizontalR " + Mathf.Sign(Off()));
        Play(() => Mathf.Abs(Off()) < 8f, 5);
        run.Do("axis HorizontalR " + 0.1f * Mathf.Sign(Off()));
        Play(() => Mathf.Abs(Off()) < 0.5f, 5);
        run.Do("axis HorizontalR 0");
    }

    // From the menu's level N (its page, unlocked by the tutorial and the previous level, tapped, then "touch to start") to the level's scene.
    public static void FromMenu(GameRun run, int level, string scene, bool firstVisit = true)
    {
        if (level > 0) PlayerPrefs.SetInt("TutorialPlayed", 1);
        if (level > 1 && !PlayerPrefs.HasKey($"LV{level - 1}BestScoreWings")) PlayerPrefs.SetString($"LV{level - 1}BestScoreWings", "Bronze");
        run.Do("wait 1", firstVisit ? "click GUI/QualityWarning/Base/Continue" : "wait 0", "click GUI/Main/Base/Play", $"tap GUI/Levels/LevelPanel/Level_0{level}/Base/Unlocked", "wait 1");
        run.Until(() => GameRun.Active("GUI/Loading/TouchToStartButton"));
        run.Do("click GUI/Loading/TouchToStartButton", "wait 1");
        Assert.Equal(scene, run.Scene);
    }
}
