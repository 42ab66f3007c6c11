/*
 * Switches a pair of child panels to match whether the local user is signed in to the social
 * platform, and forwards button presses to SocialWrapper for sign-in, leaderboards and
 * achievements. Start sets the Android icon and caches the panels, and Update touches them only
 * when the sign-in state changes.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class GameServiceButton : MonoBehaviour {
    public Sprite androidIcon;
    public Sprite iosIcon;

    private GameObject activePanel;
    private GameObject deactivePanel;
    /// <summary>
    /// Starts false, so a user who is not signed in causes no toggle, and both panels keep their
    /// scene-set visibility until the first sign-in.
    /// </summary>
    private bool preState = false;

    void Start() {
        Utility.RecursiveSearch(transform, "ButtonImage").GetComponent<Image>().sprite = androidIcon;
        activePanel = Utility.RecursiveSearch(transform, "Active").gameObject;
        deactivePanel = Utility.RecursiveSearch(transform, "Deactive").gameObject;
    }

    void Update() {
        if (SocialWrapper.Authenticated != preState) {
            if (SocialWrapper.Authenticated) {
                activePanel.SetActive(true);
                deactivePanel.SetActive(false);
            }
            else {
                activePanel.SetActive(false);
                deactivePanel.SetActive(true);
            }
            preState = SocialWrapper.Authenticated;
        }
    }

    public void AuthenticateGameService() {
        SocialWrapper.Authenticate();
    }

    public void ShowLeaderboardUI() {
        SocialWrapper.ShowLeaderboardUI();
    }

    public void ShowAchievementsUI() {
        SocialWrapper.ShowAchievementsUI();
    }
}
