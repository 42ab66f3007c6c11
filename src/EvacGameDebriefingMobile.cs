using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class EvacGameDebriefingMobile : MonoBehaviour 
{
	/// <summary>
	/// An array containing the different completion time text.
	/// </summary>
	private string[] completionTimeText;

	/// <summary>
	/// An array containing the different completion achievement text.
	/// </summary>
	private string[] achievementText;

	/// <summary>
	/// The fatal error scrollbar.
	/// </summary>
	private Scrollbar fatalScrollbar;

	/// <summary>
	/// The non fatal error scrollbar.
	/// </summary>
	private Scrollbar nonFatalScrollbar;

	/// <summary>
	/// The fatal error animator.
	/// </summary>
	private Animator fatalAnimator;

	/// <summary>
	/// The non fatal error animator.
	/// </summary>
	private Animator nonFatalAnimator;

	/// <summary>
	/// The panel containing the score debriefing.
	/// </summary>
	private GameObject scoreDebriefing;

	/// <summary>
	/// The panel containing the error debriefing.
	/// </summary>
	private GameObject errorDebriefing;

	/// <summary>
	/// The panel containing the rating panel.
	/// </summary>
	private GameObject ratingPanel;

	/// <summary>
	/// Is true if the achievement has been unlocked.
	/// </summary>
	private bool achievementUnlocked = false;

	/// <summary>
	/// The animator of the score debriefing.
	/// </summary>
	public Animator scoreAnimator;

	private void Start()
	{
		ratingPanel = GameObject.Find("Rating");
		ratingPanel.SetActive(false);
		// Set the error times.
		int negativeTimescore = (EvacGameLogger.loggerInstance.timeScore - (int)EvacGameLogger.loggerInstance.playSeconds);
		// Integer division and remainder split the penalty into minutes and seconds; a negative
		// gap would give a negative minute and a signed seconds part.
		int negativeScoreMinutes = negativeTimescore / 60;
		int negativeScoreSeconds = negativeTimescore % 60;
		this.transform.Find("ErrorDebriefing/Base/PenaltyTime").GetComponent<Text>().text = negativeScoreMinutes + "m " + negativeScoreSeconds.ToString("00") + "s";
		this.transform.Find("ErrorDebriefing/Base/EvacuationTime").GetComponent<Text>().text = (int)EvacGameLogger.loggerInstance.playSeconds / 60 + "m " + ((int)EvacGameLogger.loggerInstance.playSeconds % 60).ToString("00") + "s";
		// Set the error descriptions in the scroll panel.
		int index = 0;
		string errorDescriptions = string.Empty;
		string errorMultipliers = string.Empty;
		string errorPenalties = string.Empty;
		// Add fatal errors (FatalError).
		for (int i = 0; i < Enum.GetNames(typeof(EvacGameErrorManager.FatalErrorCause)).Length; ++i)
		{
			// Only count occurred ones.
			if (EvacGameLogger.loggerInstance.fatalErrors[i] > 0)
			{
				// The loop index is cast back to the enum, so fatalErrors must be indexed in the
				// same order as FatalErrorCause and hold at least as many entries.
				errorDescriptions += EvacGameErrorManager.errorManagerInstance.GetFatalErrorMessage((EvacGameErrorManager.FatalErrorCause)i) + "\n";
				errorMultipliers += "x" + EvacGameLogger.loggerInstance.fatalErrors[i] + "\n";
				// Each fatal error is listed at 15 seconds; e.g. x3 is shown as "+45".
				errorPenalties += "+" + (EvacGameLogger.loggerInstance.fatalErrors[i] * EvacGameLogger.fatalPenality) + "\n";
				index++;
			}
		}
		// Add nonfatal errors (NonFatalError).
		int nonFatalIndex = 0;
		// nonFatalErrors must follow NonFatalErrorCause order in the same way; this check uses !=
		// 0, so a negative count would also be listed.
		for (int i = 0; i < Enum.GetNames(typeof(EvacGameErrorManager.NonFatalErrorCause)).Length; ++i)
		{
			// Only count occurred ones.
			if (EvacGameLogger.loggerInstance.nonFatalErrors[i] != 0)
			{
				errorDescriptions += EvacGameErrorManager.errorManagerInstance.GetNonFatalErrorMessage((EvacGameErrorManager.NonFatalErrorCause)i) + "\n";
				errorMultipliers += "x" + EvacGameLogger.loggerInstance.nonFatalErrors[i] + "\n";
				// Each non-fatal error is listed at 5 seconds.
				errorPenalties += "+" + (EvacGameLogger.loggerInstance.nonFatalErrors[i] * EvacGameLogger.nonFatalPenality) + "\n";
				nonFatalIndex++;
			}
		}
		// Set the content size.
		this.transform.Find("ErrorDebriefing/Base/Scroll/Viewport/Content").GetComponent<RectTransform>().sizeDelta = new Vector2(0, Mathf.Max(200, 40 * (index + nonFatalIndex)));
		this.transform.Find("ErrorDebriefing/Base/Scroll/Viewport/Content/ErrorDescriptionText").GetComponent<Text>().text = errorDescriptions;
		this.transform.Find("ErrorDebriefing/Base/Scroll/Viewport/Content/ErrorMultiplierText").GetComponent<Text>().text = errorMultipliers;
		this.transform.Find("ErrorDebriefing/Base/Scroll/Viewport/Content/ErrorPenaltyText").GetComponent<Text>().text = errorPenalties;
		// Get medals.
		UnityEngine.Object[] allMedals = Resources.LoadAll("Medals", typeof(Sprite));
		// Set the badge icon.
		this.transform.Find("ScoreDebriefing/Base/Trophy").GetComponent<Image>().sprite = (Sprite)Array.Find(allMedals, x => x.name == EvacGameLogger.loggerInstance.currentBadge + "Medal");
		// Set the time scores.
		this.transform.Find("ScoreDebriefing/Base/TimeScore").GetComponent<Text>().text = EvacGameLogger.loggerInstance.timeScore / 60 + "m " + (EvacGameLogger.loggerInstance.timeScore % 60).ToString("00") + "s";
		// Hide and lock the cursor.
		Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Locked;
		// Check achievements.
		achievementUnlocked = false;
		// GameObject.Find only returns active objects, so both panels are looked up before either
		// is deactivated below; later lookups by name would fail.
		scoreDebriefing = GameObject.Find("ScoreDebriefing");
		errorDebriefing = GameObject.Find("ErrorDebriefing");
		// Start with error debriefing, or score debriefing.
		if ((nonFatalIndex + index) > 0)
		{
			// With errors, the error panel shows first and ForwardPressed later switches to the
			// score panel, starting the achievement timer and music there instead.
			scoreDebriefing.SetActive(false);
		} else {
			errorDebriefing.SetActive(false);
			// Runs only on the path that shows the score panel at once; the error path defers it
			// to ForwardPressed.
			StartCoroutine(UnlockAchievement());
			// If baloon scream, start music.
			if (EvacGameLogger.loggerInstance.currentBadge != "None")
			{
				this.transform.Find("ScoreDebriefing/Base/TrophyLabelNone").gameObject.SetActive(false);
				scoreAnimator.SetBool("Trophy", true);
				// The longer delay lets the trophy sound finish before the base music starts.
				StartCoroutine(StartBaseMusic(3.5f));
			}
			else
			{
				scoreAnimator.SetBool("Trophy", false);
				// If not, just play
				StartCoroutine(StartBaseMusic(0.6f));
			}
		}
		StartCoroutine(FadeIn());
	}

	private void Update()
    {
		// Test key.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Unlock achievement if it's not.
			if (!achievementUnlocked)
			{
				// Leaving early must still record the achievement and time score once, as the
				// delayed coroutine may not have run yet.
				EvacGameLogger.loggerInstance.UnlockAchievementAndSendTimeScore();
				achievementUnlocked = true;
			}
			StartCoroutine(FadeOutAndLoadMenu());
		}
	}

	/// <summary>
	/// Called when the forward button is pressed.
	/// </summary>
	public void ForwardPressed()
	{
		// The rating panel is only reached from the score panel, and leaving it marks it shown so
		// it is never offered again.
		if (ratingPanel.activeSelf)
		{
			PlayerPrefs.SetInt("RatingShown", 1);
			PlayerPrefs.Save();
			if (!achievementUnlocked)
			{
				EvacGameLogger.loggerInstance.UnlockAchievementAndSendTimeScore();
				achievementUnlocked = true;
			}
			StartCoroutine(FadeOutAndLoadMenu());
		}
		else if (scoreDebriefing.activeSelf)
		{
			// The rating prompt appears only after level 2 and only while RatingShown is still 0.
			if (EvacGameLogger.loggerInstance.levelNum == 2 && PlayerPrefs.GetInt("RatingShown", 0) == 0)
			{
				ratingPanel.SetActive(true);
				scoreDebriefing.SetActive(false);
			}
			else
			{
				// Unlock achievement if it's not.
				if (!achievementUnlocked)
				{
					EvacGameLogger.loggerInstance.UnlockAchievementAndSendTimeScore();
					achievementUnlocked = true;
				}
				StartCoroutine(FadeOutAndLoadMenu());
			}
		}
		else
		{
			// Reaching this branch means the error panel is showing; it mirrors the no-error path
			// in Start.
			scoreDebriefing.SetActive(true);
			errorDebriefing.SetActive(false);
			StartCoroutine(UnlockAchievement());
			// If baloon scream, start music.
			if (EvacGameLogger.loggerInstance.currentBadge != "None")
			{
				this.transform.Find("ScoreDebriefing/Base/TrophyLabelNone").gameObject.SetActive(false);
				scoreAnimator.SetBool("Trophy", true);
				StartCoroutine(StartBaseMusic(3.5f));
			}
			else
			{
				scoreAnimator.SetBool("Trophy", false);
				// If not, just play
				StartCoroutine(StartBaseMusic(0.6f));
			}
		}
	}
	/// <summary>
	/// Starts the base music after this amount of seconds (the ballon scream will have played).
	/// </summary>
	/// <returns>The base music.</returns>
	/// <param name="delay">Delay.</param>
	private IEnumerator StartBaseMusic(float delay)
	{
		yield return new WaitForSeconds(delay);
		GetComponent<AudioSource>().Play();
	}

	/// <summary>
	/// Unlocks the achievement after the total time.
	/// </summary>
	/// <returns>The achievement.</returns>
	private IEnumerator UnlockAchievement()
	{
		// Wait before sending achievement - ios hangs.
		yield return new WaitForSeconds(3f);
		// The flag prevents a second send when Escape, Forward or Replay already sent it during
		// the 3 second wait.
		if (!achievementUnlocked)
		{
			// Call the unlock achievement adn send time score function.
			EvacGameLogger.loggerInstance.UnlockAchievementAndSendTimeScore();
			// Next time do not reload.
			achievementUnlocked = true;
		}
	}
	/// <summary>
	/// Replay this scene.
	/// </summary>
	public void Replay()
	{
		// Unlock achievement if it's not.
		if (!achievementUnlocked)
		{
			// Replay destroys the logger, so the unlock must happen before the logger is gone.
			EvacGameLogger.loggerInstance.UnlockAchievementAndSendTimeScore();
			achievementUnlocked = true;
		}
		// Load scene.
		StartCoroutine(FadeAndLoadLevel());
	}

	/// <summary>
	/// Fades in. Called at start.
	/// </summary>
	private IEnumerator FadeIn()
	{
		// Wait a little more.
		yield return new WaitForSeconds(0.25f);
		// Fade in.
		FadeInOut.instance.FadeIn(1.0f);
	}

	/// <summary>
	/// Fades light, waits and loads the main menu.
	/// </summary>
	private IEnumerator FadeOutAndLoadMenu()
    {
        // Fade out.
        FadeInOut.instance.FadeOut(1.0f);
		// Waits slightly longer than the 1 second fade so the screen is fully dark before the
		// scene changes.
		yield return new WaitForSeconds(1.1f);
		// Test if user has to take the second test and she/he was already shown. If so, load it.
		if (EvacGameLogger.loggerInstance.levelNum == 4 && PlayerPrefs.GetInt("FirstTestCompleted", 0) == 1 && PlayerPrefs.GetInt("SecondTestProposed", 0) == 0)
		{
			// The follow-up test is only loaded after level 4, once the first test is completed
			// and the second not yet proposed.
			SceneManager.LoadScene("EG_Test");
		}
		else
		{
			// Load menu.
			SceneManager.LoadScene("EG_Menu_Mobile");
		}
    }

    /// <summary>
    /// In a nutshell, it Fades Light and Loads the appropriate level.
    /// </summary>
    private IEnumerator FadeAndLoadLevel()
    {
        // An unlisted levelNum leaves the name empty and the scene load fails.
        string sceneName = string.Empty;
        switch (EvacGameLogger.loggerInstance.levelNum)
        {
            case 0:
                sceneName = "EG00_Tutorial_A320";
                break;
            case 1:
                sceneName = "EG01_Overrun_777";
                break;
            case 2:
                sceneName = "EG02_UnplannedDitching_A320";
                break;
            case 3:
                sceneName = "EG03_AFatalEncounter";
                break;
            case 4:
                sceneName = "EG04_Survivor";
                break;
        }
        // Destroy the logger from last scene.
        Destroy(EvacGameLogger.loggerInstance.gameObject);
        // Fade out.
        FadeInOut.instance.FadeOut(0.3f);
        yield return new WaitForSeconds(0.3f);
        // Load level.
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// Go to the app store rating.
    /// </summary>
    public void OpenStore()
    {
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
    }

    /// <summary>
    /// Open a new mail message.
    /// </summary>
    public void SendFeedback()
    {
		string email = "feedback@example.com";
        // EscapeURL encodes spaces as "+", which mail clients would show literally in a mailto
        // link, so they are turned into %20.
        string subject = WWW.EscapeURL("Prepare for Impact - Feedback").Replace("+", "%20");
        string body = WWW.EscapeURL(string.Empty).Replace("+", "%20");
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }
}
