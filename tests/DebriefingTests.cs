// The debriefing scene after a completed level: the error page, the score page with its badge, the sends to the game
// services, the rating panel after level 2, replay, and where leaving goes.
using System;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Fatal = EvacGameErrorManager.FatalErrorCause;
using NonFatal = EvacGameErrorManager.NonFatalErrorCause;

public class DebriefingTests
{
    // The run starts on no scene; the level is made by CompleteLevel.
    const string NoScene = "NoLevelYet";

    // What a completed level leaves to the debriefing, made as the level scenes do until they are built: the error
    // manager (its Start fills the messages that the debriefing reads through its static), the Logger (kept across loads)
    // named as the level manager's Start names it, the errors logged through AddLogEvent while the clock runs, then
    // SaveLog(true) and the load of the debriefing.
    public static void CompleteLevel(GameRun run, int num, string name, float seconds, params Enum[] errors)
    {
        Engine.Build(() =>
        {
            Scenes.Obj("SimulationManager").AddComponent<SimulationManagerForEvacGame>().enabled = false;
            Scenes.Obj("MaleUser");
            var canvas = Scenes.Canvas();
            var message = Scenes.Picture(canvas, "MessageTextPanel").transform;
            Scenes.Label(message, "GameOverText");
            Scenes.Picture(message, "Image");
            Scenes.Label(message, "TouchToContinue");
            Scenes.Picture(canvas, "BloodPanel");
            Scenes.Obj("ErrorManager").AddComponent<EvacGameErrorManager>();
            Scenes.Obj("Logger").AddComponent<EvacGameLogger>();
        });
        if (!Scenes.Find<SocialWrapper>()) Scenes.Obj("SocialWrapper").AddComponent<SocialWrapper>();
        var logger = EvacGameLogger.loggerInstance;
        logger.levelName = name;
        logger.levelNum = num;
        run.Do("wait " + seconds);
        foreach (var e in errors)
            logger.AddLogEvent(e is Fatal f ? new EvacGameFatalErrorLogEvent(DateTime.Now, Vector3.zero, f)
                : new EvacGameNonFatalErrorLogEventType(DateTime.Now, Vector3.zero, (NonFatal)e));
        logger.SaveLog(true);
        SceneManager.LoadScene("EG_Debriefing_Mobile");
        run.Do("wait 0.1");
    }

    static GameObject At(string path) => Scenes.Find<EvacGameDebriefingMobile>().transform.Find(path).gameObject;
    static string Text(string path) => At(path).GetComponent<Text>().text;
    static List<long> Sent(string board) =>
        PlayGamesPlatform.Instance.ReportedScores.TryGetValue(board, out var l) ? l : new List<long>();
    static bool Unlocked(string id) => PlayGamesPlatform.Instance.AchievementProgress.ContainsKey(id);

    [Fact]
    public void ErrorsThenScoreSentOnceRatingOnceAfterLevel2PostTestAfterLevel4AndReplay()
    {
        using var run = new GameRun(NoScene);
        CompleteLevel(run, 2, "WaterLanding", 64.5f, Fatal.NoSeatBelt, NonFatal.TakenLuggage, Fatal.NoSeatBelt);
        Assert.Equal("1m 04s", Text("ErrorDebriefing/Base/EvacuationTime"));
        Assert.Equal("0m 35s", Text("ErrorDebriefing/Base/PenaltyTime"));
        const string list = "ErrorDebriefing/Base/Scroll/Viewport/Content/";
        Assert.Equal("Seat belts not fastened\nTook luggage\n", Text(list + "ErrorDescriptionText"));
        Assert.Equal("x2\nx1\n", Text(list + "ErrorMultiplierText"));
        Assert.Equal("+30\n+5\n", Text(list + "ErrorPenaltyText"));
        Assert.False(At("ScoreDebriefing").activeSelf || At("Rating").activeSelf);

        run.Do("click GUI/ErrorDebriefing/Base/ForwardButton", "wait 2.8");
        Assert.Equal("1m 39s", Text("ScoreDebriefing/Base/TimeScore"));
        Assert.Equal("NoneMedal", At("ScoreDebriefing/Base/Trophy").GetComponent<Image>().sprite.name);
        Assert.True(At("ScoreDebriefing/Base/TrophyLabelNone").activeSelf);
        Assert.False(At("ScoreDebriefing/Base/Trophy").GetComponent<Animator>().GetBool("Trophy"));
        Assert.True(At("").GetComponent<AudioSource>().isPlaying);
        Assert.Empty(Sent("LV2_TIME_LEADERBOARD_ID"));
        run.Do("wait 0.3");
        Assert.Equal(new long[] { 99000 }, Sent("LV2_TIME_LEADERBOARD_ID"));
        Assert.True(Unlocked("LV2_FAST_ACHIEVEMENT_ID") && !Unlocked("LV2_GOLD_ACHIEVEMENT_ID"));

        run.Do("click GUI/ScoreDebriefing/Base/ForwardButton");
        Assert.True(At("Rating").activeSelf && !At("ScoreDebriefing").activeSelf);
        run.Do("click GUI/Rating/Base/RateButton", "click GUI/Rating/Base/FeedbackButton", "click GUI/Rating/Base/ForwardButton", "wait 1.2");
        Assert.True(run.Printed("[url] https://play.google.com/store/apps/details?id=com.example.app"));
        Assert.True(run.Printed("[url] mailto:feedback@example.com?subject="));
        Assert.Equal(1, PlayerPrefs.GetInt("RatingShown"));
        Assert.True(run.Printed("[scene] EG_Menu_Mobile"));
        Assert.Single(Sent("LV2_TIME_LEADERBOARD_ID"));

        // No errors: the score page at once with the badge's trophy; leaving through the rating panel sends at once.
        run.Start(NoScene);
        PlayerPrefs.SetInt("RatingShown", 0);
        CompleteLevel(run, 2, "WaterLanding", 10.5f);
        Assert.False(At("ErrorDebriefing").activeSelf);
        Assert.Equal("GoldMedal", At("ScoreDebriefing/Base/Trophy").GetComponent<Image>().sprite.name);
        Assert.False(At("ScoreDebriefing/Base/TrophyLabelNone").activeSelf);
        Assert.True(At("ScoreDebriefing/Base/Trophy").GetComponent<Animator>().GetBool("Trophy"));
        run.Do("click GUI/ScoreDebriefing/Base/ForwardButton", "click GUI/Rating/Base/ForwardButton");
        Assert.Equal(new long[] { 10000 }, Sent("LV2_TIME_LEADERBOARD_ID"));
        Assert.True(Unlocked("LV2_GOLD_ACHIEVEMENT_ID"));
        run.Do("wait 3.5");
        Assert.True(run.Printed("[scene] EG_Menu_Mobile"));
        Assert.Single(Sent("LV2_TIME_LEADERBOARD_ID"));

        // After level 4, with the first test done and the second not yet proposed, Escape leads to the post-test.
        run.Start(NoScene);
        PlayerPrefs.SetInt("FirstTestCompleted", 1);
        CompleteLevel(run, 4, "CrashLanding", 5.5f, NonFatal.WastedTimeOnSeat);
        run.Do("key Escape", "wait 1.2");
        Assert.Equal(new long[] { 10000 }, Sent("LV4_TIME_LEADERBOARD_ID"));
        Assert.Equal("EG_Test", run.Scene);

        run.Start(NoScene);
        CompleteLevel(run, 4, "CrashLanding", 5.5f);
        run.Do("click GUI/ScoreDebriefing/Base/ReplayButton", "wait 0.5");
        Assert.Single(Sent("LV4_TIME_LEADERBOARD_ID"));
        Assert.True(run.Printed("[scene] EG04_Survivor"));
    }
}
