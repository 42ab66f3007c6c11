// The first scene: terms, first-run settings, the device profile record, and where it leads.
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class StarterTests
{
    /// <summary>
    /// Finds the scene's DBManager and calls its non-public instance Decrypt through reflection,
    /// passing the line and a fixed second string, so tests read log lines the way the game reads
    /// them; a DBManager must already be loaded.
    /// </summary>
    internal static string Decrypt(string line)
    {
        var db = Object.FindObjectOfType<DBManager>();
        return (string)typeof(DBManager).GetMethod("Decrypt", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(db, new object[] { line, "KEY_PLACEHOLDER!" });
    }
    /// <summary>
    /// Returns an empty array while the log file does not exist yet, so it can be polled before the
    /// first write; blank lines are skipped before decrypting.
    /// </summary>
    internal static string[] Records(GameRun run)
    {
        return File.Exists(run.LogFile) ? File.ReadAllLines(run.LogFile).Where(l => l.Length > 0).Select(Decrypt).ToArray() : new string[0];
    }

    [Fact]
    public void FirstStartShowsTermsWritesProfileAndAcceptingLeadsToTheTest()
    {
        using var run = new GameRun();
        // Writing the first record takes real time, so frames run until it appears or ten seconds
        // pass.
        run.Until(() => Records(run).Length > 0);
        Assert.NotNull(GameObject.Find("StarterGUI"));
        Assert.Equal("English", PlayerPrefs.GetString("Language"));
        Assert.Equal("High", PlayerPrefs.GetString("MobileQuality"));
        Assert.Equal(50, PlayerPrefs.GetInt("IntSensitivity"));
        Assert.Equal("No", PlayerPrefs.GetString("InvertVerticalAxis"));
        Assert.Equal("No", PlayerPrefs.GetString("InvertHorizontalAxis"));
        // A default of -1 tells a stored zero apart from a missing key.
        Assert.Equal(0f, PlayerPrefs.GetFloat("TotalAppUsage", -1f));
        string id = PlayerPrefs.GetString("DeviceID");
        Assert.NotEqual("", id);
        var records = Records(run);
        Assert.Single(records);
        Assert.Contains("\"type\":\"DeviceProfile\"", records[0]);
        Assert.Contains(id, records[0]);

        run.Do("click Canvas/StarterGUI/AcceptButton", "wait 1");
        Assert.Equal(1, PlayerPrefs.GetInt("TermsAccepted"));
        Assert.Equal("EG_Test", run.Scene);

        // The second start on the same data directory must skip the terms, go straight to the test
        // scene and add no second profile.
        run.Start("EG_Starter_Mobile");
        run.Do("wait 1");
        Assert.Null(GameObject.Find("StarterGUI"));
        // Pending file work from this start ends first, so a late extra record would show up in
        // the count below.
        GameRun.Settle();
        Assert.Single(Records(run));
        Assert.Equal("EG_Test", run.Scene);
    }

    [Fact]
    public void EscapeBeforeTheTermsQuits()
    {
        using var run = new GameRun();
        // GetInt returns 0 for a missing key, so this also shows that quitting stored no
        // acceptance.
        run.Do("key Escape");
        Assert.True(Engine.QuitRequested);
        Assert.Equal(0, PlayerPrefs.GetInt("TermsAccepted"));
    }
}
