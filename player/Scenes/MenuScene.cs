// The main menu scene (EG_Menu_Mobile): MobileMenuManager on "GUI" with its pages, the settings controls, the level carousel
// with its touch panels, the Loading page, the background "Scene", the button sound, the fade and the game-services button.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static readonly string[] menuPages = { "Main", "Settings", "Controls", "Graphics", "Audio", "About", "Terms", "QualityWarning", "Levels", "Loading" };
    static readonly string[] levelTitles = { "Tutorial", "Runway overrun", "Water landing", "Ground collision", "Crash landing" };

    static void MainMenu()
    {
        var gui = Canvas("GUI");
        var manager = gui.gameObject.AddComponent<MobileMenuManager>();
        var scene = Obj("Scene").AddComponent<MenuBackSceneManager>();
        Obj("Aircraft", scene.transform);
        Obj("Runway", scene.transform);
        var sound = Obj("ButtonSound");
        sound.AddComponent<AudioSource>().clip = AudioClip.CreateBlank("ButtonClick");
        sound.AddComponent<PlayEffect>();

        var page = new Dictionary<string, MobileMenu>();
        var at = new Dictionary<string, Transform>();
        foreach (var name in menuPages)
        {
            page[name] = Menu(Ui(name, gui));
            at[name] = Ui("Base", page[name].transform);
        }
        manager.mainMenu = page["Main"]; manager.settingsMenu = page["Settings"]; manager.termsMenu = page["Terms"];
        manager.levelMenu = page["Levels"]; manager.loadingMenu = page["Loading"]; manager.graphicsWarningMenu = page["QualityWarning"];
        manager.myMenuBackSceneManager = scene;
        // A page button: the back scene hides behind the settings and levels pages and shows again on Main.
        Action To(string name, bool? showScene = null)
        {
            return () => { if (showScene == true) scene.Show(); if (showScene == false) scene.Hide(); manager.ShowMenu(page[name]); };
        }

        Button(at["Main"], "Play", To("Levels", false));
        Button(at["Main"], "Settings", To("Settings", false));
        Button(at["Main"], "MoreGames", manager.OpenMoreGames);
        Button(at["Main"], "Site", manager.OpenSite);
        Button(at["Main"], "Facebook", manager.OpenFacebook);
        Button(at["Main"], "Twitter", manager.OpenTwitter);
        Button(at["Main"], "YouTube", manager.OpenYouTube);
        GameServices(at["Main"]);
        Label(at["QualityWarning"], "WarningText", "If the game runs slowly, choose low quality in the graphics settings.");
        Button(at["QualityWarning"], "Continue", To("Main"));
        Button(at["QualityWarning"], "Graphics", To("Graphics", false));
        // These names must also be in menuPages, or at[name] throws. Each settings sub-page gets
        // an opening button on Settings and a Back button that returns to Settings.
        foreach (var name in new[] { "Controls", "Graphics", "Audio", "About", "Terms" })
        {
            Button(at["Settings"], name, To(name));
            Button(at[name], "Back", To("Settings"));
        }
        // Leaving Settings for Main passes true, so the back scene that Play and Settings hid
        // shows again.
        Button(at["Settings"], "Back", To("Main", true));
        Label(at["About"], "AboutText", "A cabin evacuation training game.");
        Label(at["Terms"], "TermsText", "By playing you accept the terms of use.");

        // The slider's range is 0-100 in whole steps. The listener drops the new value v and calls
        // SetSensitivity with no argument.
        var slider = Ui("Slider", at["Controls"]).gameObject.AddComponent<Slider>();
        slider.maxValue = 100;
        slider.wholeNumbers = true;
        slider.onValueChanged.AddListener(v => manager.SetSensitivity());
        Label(at["Controls"], "Perc", "0%");
        Button(at["Controls"], "Toggle_X", manager.SetInvertHAxis);
        Button(at["Controls"], "Toggle_Y", manager.SetInvertVAxis);
        // The quality argument is 1 for high and 0 for low.
        Button(at["Graphics"], "Toggle_High", () => manager.SetQualityLevel(1));
        Button(at["Graphics"], "Toggle_Low", () => manager.SetQualityLevel(0));
        // The subtitles argument is 1 for enabled and 0 for disabled.
        Button(at["Audio"], "Toggle_Enabled", () => manager.SetSubtitles(1));
        Button(at["Audio"], "Toggle_Disabled", () => manager.SetSubtitles(0));

        // The carousel: the part of each level's page shown while it is unlocked is a touch panel; a tap on it (no swipe) starts that level.
        var levels = page["Levels"].transform;
        var panel = Ui("LevelPanel", levels);
        var points = Ui("PointsPanel", levels);
        // Builds five carousel entries, Level_00 to Level_04. Each has Base/Unlocked, which starts
        // active, and Base/Locked, which starts inactive. levelTitles must have at least five
        // entries for this loop.
        for (int i = 0; i < 5; i++)
        {
            // The copy n is needed because the GoToLevel lambda would otherwise capture the shared
            // loop variable i. That variable ends at 5, so every point button would get the same
            // index. myLevel is assigned at once, so it takes i directly.
            int n = i;
            var level = Ui("Level_0" + i, panel);
            var unlocked = Ui("Unlocked", Ui("Base", level));
            unlocked.gameObject.AddComponent<EGTouchPanel>().myLevel = i;
            Label(unlocked, "Label_Description1", levelTitles[i]);
            Label(unlocked, "Label_Description2", "Not played yet");
            foreach (var name in new[] { "Label_BestScore", "Label_Trophy", "Label_Score" })
                Label(unlocked, name, name == "Label_BestScore" ? "Best time" : name == "Label_Trophy" ? "Badge" : "").gameObject.SetActive(false);
            Picture(unlocked, "Badge", false);
            // level.Find("Base") returns the Base made two lines above, so Locked is that Base's
            // sibling of Unlocked.
            Label(Ui("Locked", level.Find("Base"), false), "Label_Locked", "Complete the previous level to unlock");
            Button(points, "Point" + i, () => manager.GoToLevel(n));
        }
        Button(at["Levels"], "Back", To("Main", true));

        var loading = page["Loading"].transform;
        // Here0 to Here4 start hidden.
        for (int i = 0; i < 5; i++) Picture(at["Loading"], "Here" + i, false);
        Picture(at["Loading"], "MapImage777");
        Picture(at["Loading"], "MapImage320");
        Label(at["Loading"], "LevelDescriptionText");
        // These three sit directly on the Loading page, not under its Base. The start button
        // begins hidden.
        Label(loading, "PlaneText");
        Label(loading, "LoadingText", "Loading...");
        Button(loading, "TouchToStartButton", manager.ContinueToScene, false);

        // The fade is made after every page, so it is GUI's last child and draws over all of them.
        // It starts black.
        var fade = Picture(gui, "FadePanel");
        fade.color = Color.black;
        fade.gameObject.AddComponent<FadeInOut>();
    }

    // The game-services button: its icon, the signed-in panel (leaderboards, achievements) and the signed-out one (sign in).
    static void GameServices(Transform parent)
    {
        // The root holds the icon image and two panels. Active, with leaderboards and
        // achievements, starts hidden. Deactive, with sign in, starts shown.
        var root = Ui("GameServiceButton", parent);
        var service = root.gameObject.AddComponent<GameServiceButton>();
        service.androidIcon = new Sprite { name = "PlayGamesIcon" };
        Picture(root, "ButtonImage");
        var active = Ui("Active", root, false);
        Button(active, "Leaderboards", service.ShowLeaderboardUI);
        Button(active, "Achievements", service.ShowAchievementsUI);
        Button(Ui("Deactive", root), "SignIn", service.AuthenticateGameService);
    }
}
