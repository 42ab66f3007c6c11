// Game services: sign-in at start and its stored state, the menu's game-services button, reports shown by the UIs.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameServicesTests
{
    const string Button = "GUI/Main/Base/GameServiceButton/";
    /// <summary>
    /// Gives a pair: whether the button's Active child is shown and whether its Deactive child is
    /// shown. (true, false) means signed in; (false, true) means signed out.
    /// </summary>
    static (bool, bool) Shown() => (GameRun.Active(Button + "Active"), GameRun.Active(Button + "Deactive"));

    [Fact]
    public void SignInAtStartIsStoredRefusalIsNotRetriedAtStartAndTheButtonSignsInAndShowsReports()
    {
        using var run = new GameRun();
        run.Do("wait 1");
        // A successful sign-in at start stores 1 under SocialAuthenticated; a refused sign-in
        // stores 2 (checked further down).
        Assert.Equal(1, PlayerPrefs.GetInt("SocialAuthenticated"));
        Assert.True(run.Printed("[log] Success Player"));
        Assert.Equal("local-player", SocialWrapper.GetPlayerID());

        run.Start("EG_Menu_Mobile");
        run.Do("wait 1", "click GUI/QualityWarning/Base/Continue");
        Assert.Equal((true, false), Shown());
        Assert.Equal("PlayGamesIcon", GameObject.Find(Button + "ButtonImage").GetComponent<Image>().sprite.name);
        SocialWrapper.ReportScore(125000, "LV1_TIME_LEADERBOARD_ID");
        SocialWrapper.ReportProgress("LV1_GOLD_ACHIEVEMENT_ID", 100);
        run.Do("click " + Button + "Active/Leaderboards", "click " + Button + "Active/Achievements");
        Assert.True(run.Printed("LV1_TIME_LEADERBOARD_ID: best 125000") && run.Printed("LV1_GOLD_ACHIEVEMENT_ID: 100% unlocked"));

        // This run refuses the sign-in, so the refusal's stored state and the signed-out button
        // can be checked.
        run.Start("EG_Menu_Mobile", o => o.RefuseSignIn = true);
        run.Do("wait 1");
        Assert.Equal(2, PlayerPrefs.GetInt("SocialAuthenticated"));
        Assert.Equal((false, true), Shown());
        Assert.Equal("", SocialWrapper.GetPlayerID());
        // A score reported while signed out prints "Failed Post" instead of reaching the
        // leaderboard.
        SocialWrapper.ReportScore(1, "LV1_TIME_LEADERBOARD_ID");
        Assert.True(run.Printed("[log] Failed Post"));

        // This run accepts sign-ins, yet the 2 stored by the refused run keeps the start from
        // trying again. Only the button's SignIn then signs in, storing 1.
        run.Start("EG_Menu_Mobile");
        run.Do("wait 1");
        Assert.False(SocialWrapper.Authenticated);
        run.Do("click " + Button + "Deactive/SignIn", "wait 0.1");
        Assert.Equal((1, "local-player"), (PlayerPrefs.GetInt("SocialAuthenticated"), SocialWrapper.GetPlayerID()));
        Assert.Equal((true, false), Shown());
    }
}
