/*
 * Wraps Unity's Social API with Google Play Games activated as the platform. The component
 * instance activates the platform, may try sign-in on Awake, and is kept across scene loads. The
 * PlayerPrefs key "SocialAuthenticated" remembers the last sign-in outcome: 0 if none was
 * recorded, 1 after success, 2 after failure.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class SocialWrapper : MonoBehaviour {
    private static bool waitingForAuthentication = false;
    public static bool Authenticated {
        get { return Social.localUser.authenticated; }
    }

    void Awake() {
        PlayGamesPlatform.Activate();
        AuthenticateAtStart();
        DontDestroyOnLoad(gameObject);
    }

    public static void AuthenticateAtStart() {
        // Values 0 and 1 both attempt sign-in. Value 2, a failed last attempt, skips it at
        // startup, but Authenticate can still be called from a button.
        switch (PlayerPrefs.GetInt("SocialAuthenticated", 0)) {
            case 0:
                Authenticate();
                break;
            case 1:
                Authenticate();
                break;
            case 2:
                break;
        }
    }

    public static void Authenticate() {
        // The waiting flag blocks a second request while a callback is pending. The callback
        // clears it on both success and failure.
        if (!waitingForAuthentication && !Social.localUser.authenticated) {
            waitingForAuthentication = true;
            Social.localUser.Authenticate((bool result) => {
                if (result) {
                    Debug.Log("Success " + Social.localUser.userName);
                    PlayerPrefs.SetInt("SocialAuthenticated", 1);
                } else {
                    PlayerPrefs.SetInt("SocialAuthenticated", 2);
                    Debug.Log("Failed");
                }
                waitingForAuthentication = false;
            }); 
        }
    }

    public static void ReportScore(long score, string board) {
        Social.ReportScore(score, board, (bool result) => {
            if (result) {
                Debug.Log("Success Post");
            } else {
                Debug.Log("Failed Post");
            }
        });
    }

    public static void ShowLeaderboardUI() {
        Social.ShowLeaderboardUI();
    }

    public static void ReportProgress(string achievementID, double progress) {
        Social.ReportProgress(achievementID, progress, (bool result) => {
            if(result) {
                Debug.Log("Success Ack");
            }
            else {
                Debug.Log("Failed Ack");
            }
        });
    }

    public static void ShowAchievementsUI() {
        Social.ShowAchievementsUI();
    }

    public static string GetPlayerID() {
        if(Social.localUser.authenticated) {
            return Social.localUser.id;
        }
        // Gives an empty string rather than null when nobody is signed in.
        return string.Empty;
    }
}
