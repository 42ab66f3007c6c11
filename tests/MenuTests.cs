// The main menu: the first-visit warning, settings, Back, links, the level carousel and starting a level, the return from a level.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the menu scene through GameRun commands and reads the outcome back from PlayerPrefs, from
/// each page's MobileMenu.IsOpen, and from the sprite names that mark which toggle or radio button
/// is selected.
/// </summary>
public class MenuTests
{
    static bool Open(string page) => GameObject.Find("GUI/" + page).GetComponent<MobileMenu>().IsOpen;
    static string Sprite(string path) => GameObject.Find("GUI/" + path).GetComponent<Image>().sprite.name;
    /// <summary>
    /// The name is built as "Level_0" + i, so only single-digit i match a panel; Level(4) reads
    /// Level_04/Base.
    /// </summary>
    static Transform Level(int i) => GameObject.Find("GUI/Levels/LevelPanel").transform.Find("Level_0" + i + "/Base");
    /// <summary>
    /// The anchored x is rounded to a whole number so the asserts can compare exact floats once the
    /// snap has settled; the pages lie at multiples of -340, so page 2 is at -680.
    /// </summary>
    static float CarouselX => Mathf.Round(((RectTransform)GameObject.Find("GUI/Levels/LevelPanel").transform).anchoredPosition.x);

    [Fact]
    public void FirstVisitWarnsOnceSettingsAreKeptBackGoesUpAndATappedLevelLoads()
    {
        using var run = new GameRun("EG_Menu_Mobile");
        // Waits until the run's output holds "WWW POST", so the scene has started up before the
        // warning is checked.
        run.Until(() => run.Printed("WWW POST"));
        Assert.True(Open("QualityWarning"));
        run.Do("click GUI/QualityWarning/Base/Continue", "click GUI/Main/Base/Settings", "click GUI/Settings/Base/Controls");
        // The warning is stored as shown once Continue is clicked, and a menu started again opens
        // on Main, as the check at the second start shows.
        Assert.Equal(1, PlayerPrefs.GetInt("GraphicsWarningShown"));
        // Escape backs out one page at a time, so each settings page is entered again from
        // Settings.
        run.Do("slider GUI/Controls/Base/Slider 73", "click GUI/Controls/Base/Toggle_Y", "key Escape", "click GUI/Settings/Base/Graphics",
            "click GUI/Graphics/Base/Toggle_Low", "key Escape", "click GUI/Settings/Base/Audio", "click GUI/Audio/Base/Toggle_Disabled");
        // Pairs each stored setting with what the clicks above should have saved; Low is expected
        // to give quality level 8, and disabling audio is expected to store UseSubtitles as 0.
        Assert.Equal((73, "Yes", "", "Low", 8, 0), (PlayerPrefs.GetInt("IntSensitivity"), PlayerPrefs.GetString("InvertVerticalAxis"),
            PlayerPrefs.GetString("InvertHorizontalAxis"), PlayerPrefs.GetString("MobileQuality"), QualitySettings.GetQualityLevel(), PlayerPrefs.GetInt("UseSubtitles")));

        // Starting the scene again keeps PlayerPrefs, so the pages below must show the values
        // stored above.
        run.Start("EG_Menu_Mobile");
        run.Do("wait 1");
        Assert.True(Open("Main"));
        run.Do("click GUI/Main/Base/Settings", "click GUI/Settings/Base/Controls");
        Assert.Equal("73%", GameObject.Find("GUI/Controls/Base/Perc").GetComponent<Text>().text);
        Assert.Equal(("Toggle_Active", "Toggle_Deactive"), (Sprite("Controls/Base/Toggle_Y"), Sprite("Controls/Base/Toggle_X")));
        run.Do("click GUI/Controls/Base/Back", "click GUI/Settings/Base/Graphics");
        Assert.Equal(("Radio_Active", "Radio_Deactive"), (Sprite("Graphics/Base/Toggle_Low"), Sprite("Graphics/Base/Toggle_High")));
        run.Do("click GUI/Graphics/Base/Toggle_High", "click GUI/Graphics/Base/Back", "click GUI/Settings/Base/Audio");
        // High is expected to give quality level 7, where Low gave 8.
        Assert.Equal(("High", 7), (PlayerPrefs.GetString("MobileQuality"), QualitySettings.GetQualityLevel()));
        Assert.Equal(("Radio_Active", "Radio_Deactive"), (Sprite("Audio/Base/Toggle_Disabled"), Sprite("Audio/Base/Toggle_Enabled")));
        // Two Escapes climb from Audio to Settings and then to Main without requesting a quit; an
        // Escape on Main does request one, as the end of the test checks.
        run.Do("key Escape", "key Escape");
        Assert.True(Open("Main") && !Engine.QuitRequested);
        foreach (var link in new[] { "MoreGames", "Site", "Facebook", "Twitter", "YouTube" }) run.Do("click GUI/Main/Base/" + link);
        // Each link click is expected to print a "[url]" line; only two of these lines are
        // checked.
        Assert.True(run.Printed("[url] http://studio.example/apps/") && run.Printed("[url] https://www.youtube.com/user/ExampleStudio"));

        // On a new profile a locked level's page takes no tap; the tutorial and the level before it unlock it.
        run.Do("click GUI/Main/Base/Play", "tap GUI/Levels/LevelPanel/Level_02/Base/Locked/Label_Locked", "wait 1");
        // The tap on the locked label loads no EG02 scene, and the Levels page stays open.
        Assert.True(Open("Levels") && !run.Printed("[scene] EG02"));
        PlayerPrefs.SetInt("TutorialPlayed", 1);
        PlayerPrefs.SetString("LV1BestScoreWings", "Bronze");
        run.Do("key Escape", "click GUI/Main/Base/Play", "swipe 300 200 200 200", "wait 1");
        // The swipe moves the carousel by exactly one page.
        Assert.Equal(-340f, CarouselX);
        // The aircraft object stays inactive while the menu is up.
        Assert.False(GameRun.Active("Scene/Aircraft"));
        run.Do("tap GUI/Levels/LevelPanel/Level_02/Base/Unlocked", "wait 1");
        Assert.True(Open("Loading"));
        Assert.Equal("AIRBUS A320", GameObject.Find("GUI/Loading/PlaneText").GetComponent<Text>().text);
        Assert.True(GameRun.Active("GUI/Loading/Base/Here2"));
        // The Loading page shows the selected level's plane name and only the Here2 marker.
        Assert.False(GameRun.Active("GUI/Loading/Base/Here1") || GameRun.Active("GUI/Loading/Base/MapImage777"));
        run.Do("key Escape");
        // On the Loading page, Escape does not request a quit.
        Assert.False(Engine.QuitRequested);
        run.Until(() => GameRun.Active("GUI/Loading/TouchToStartButton"));
        run.Do("click GUI/Loading/TouchToStartButton", "wait 1");
        Assert.Equal("EG02_UnplannedDitching_A320", run.Scene);
        run.Start("EG_Menu_Mobile");
        run.Do("key Escape");
        // On the freshly started menu Main is open, so this single Escape requests the quit.
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void LevelsUnlockFromStoredProgressSwipesMoveByPageAndAReturnOpensTheNextOrSameLevel()
    {
        using var run = new GameRun("EG_Menu_Mobile");
        PlayerPrefs.SetInt("TutorialPlayed", 1);
        PlayerPrefs.SetString("LV1BestScoreWings", "Silver");
        PlayerPrefs.SetInt("LV1BestTimeScore", 125);
        // Level 2 is unlocked by level 1's stored score. Level 3 stays locked because no LV2 key
        // is stored. Level 4 unlocks even though LV3's badge is "None", so it is the key's
        // presence that unlocks the next level.
        PlayerPrefs.SetString("LV3BestScoreWings", "None");
        run.Do("wait 1", "click GUI/QualityWarning/Base/Continue", "click GUI/Main/Base/Play");
        bool Locked(int i) => Level(i).Find("Locked").gameObject.activeSelf && !Level(i).Find("Unlocked").gameObject.activeSelf;
        Assert.Equal((false, false, false, true, false), (Locked(0), Locked(1), Locked(2), Locked(3), Locked(4)));
        // The 125 s stored as the best time shows as minutes plus zero-padded seconds.
        Assert.Equal("2m 05s", Level(1).Find("Unlocked/Label_Score").GetComponent<Text>().text);
        Assert.Equal("SilverMedal", Level(1).Find("Unlocked/Badge").GetComponent<Image>().sprite.name);
        // Level 2 is unlocked but has no stored score, so it shows its description and no badge.
        Assert.True(Level(2).Find("Unlocked/Label_Description1").gameObject.activeSelf && !Level(2).Find("Unlocked/Badge").gameObject.activeSelf);
        PlayerPrefs.SetInt("TutorialPlayed", 0);
        // Once TutorialPlayed is cleared, reopening the Levels page locks level 1 again, so the
        // lock state is read each time the page opens.
        run.Do("key Escape", "click GUI/Main/Base/Play");
        Assert.True(Locked(1));

        // A quick flick moves one page, two past 120 px; a slow drag snaps to the page nearest to where it left the carousel.
        run.Do("swipe 400 200 250 200", "wait 1");
        Assert.Equal((-680f, "Radio_Active"), (CarouselX, Sprite("Levels/PointsPanel/Point2")));
        // Both slow drags move right and leave the carousel on the page at -340.
        run.Do("swipe 100 200 300 200 0.5", "wait 1", "swipe 100 200 200 200 0.5", "wait 1");
        Assert.Equal(-340f, CarouselX);
        // A slow 300 px drag from -340 ends on the first page.
        run.Do("swipe 100 200 400 200 0.5", "wait 1");
        Assert.Equal(0f, CarouselX);

        // Each case leaves a Logger object behind before the menu loads. A completed level 2 opens
        // page 3, a completed level 4 stays on page 4 because no later page exists, and an
        // uncompleted level 1 reopens page 1.
        foreach (var (level, completed, shown) in new[] { (2, true, 3), (4, true, 4), (1, false, 1) })
        {
            var logger = new GameObject("Logger").AddComponent<EvacGameLogger>();
            logger.levelNum = level;
            logger.isCompleted = completed;
            Engine.LoadScene("EG_Menu_Mobile");
            run.Do("wait 1");
            Assert.True(Open("Levels"));
            Assert.Equal((shown * -340f, "Radio_Active"), (CarouselX, Sprite("Levels/PointsPanel/Point" + shown)));
            // No object named Logger is left active once the menu has read it.
            Assert.False(GameRun.Active("Logger") || GameRun.Active("Scene/Aircraft"));
        }
    }
}
