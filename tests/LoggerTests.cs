// The session logger's score and badge rules, through its own SaveLog: 15 s a fatal and 5 s a non-fatal occurrence, the
// badge from the causes, and the best badge and time kept per level.
using System;
using UnityEngine;
using Xunit;
using Fatal = EvacGameErrorManager.FatalErrorCause;
using NonFatal = EvacGameErrorManager.NonFatalErrorCause;

public class LoggerTests
{
    [Fact]
    public void PenaltiesAddToThePlayTimeTheBadgeFollowsTheCausesAndTheBestIsKept()
    {
        using var run = new GameRun("NoLevelYet");
        var cases = new (Enum[] errors, int score, string badge)[]
        {
            (new Enum[] { Fatal.NoBrace, NonFatal.TakenLuggage, Fatal.NoBrace }, 10 + 30 + 5, "None"),
            (new Enum[] { NonFatal.TakenLuggage, NonFatal.WastedTimeOnSeat }, 10 + 10, "Bronze"),
            (new Enum[0], 10, "Gold"),
            (new Enum[] { NonFatal.WastedTimeOnAisle, NonFatal.WastedTimeOnAisle }, 10 + 10, "Silver"),
        };
        var loggers = Array.ConvertAll(cases, c => new GameObject("Logger").AddComponent<EvacGameLogger>());
        run.Do("wait 10.5");
        for (int i = 0; i < cases.Length; i++)
        {
            loggers[i].levelNum = 1;
            foreach (var e in cases[i].errors)
                loggers[i].AddLogEvent(e is Fatal f ? new EvacGameFatalErrorLogEvent(DateTime.Now, Vector3.zero, f)
                    : new EvacGameNonFatalErrorLogEventType(DateTime.Now, Vector3.zero, (NonFatal)e));
            loggers[i].SaveLog(true);
            Assert.Equal((cases[i].score, cases[i].badge), (loggers[i].timeScore, loggers[i].currentBadge));
        }
        Assert.Equal("Gold", PlayerPrefs.GetString("LV1BestScoreWings"));
        Assert.Equal(10, PlayerPrefs.GetInt("LV1BestTimeScore"));
    }
}
