/*
 * Drives the pause screen and the settings stored in PlayerPrefs. Start reads each setting, fills
 * in defaults for sensitivity and subtitles, and shows the values. The UI callbacks write changes
 * back and save them at once. PauseGame freezes time and pauses and mutes audio, and ResumeGame
 * undoes this and applies the stored sensitivity and subtitle choice. ResumeGame reuses the audio
 * list collected by PauseGame, so it must follow a pause.
 */
using UnityEngine;
using UnityEngine.UI;

public class PausePanel : MonoBehaviour
{
    GameObject pauseButton;
    GameObject pauseMenu;
    Slider sensitivitySlider;
    Text sensitivityText;
    Image toggleXImage, toggleYImage, radioSubOneImage, radioSubTwoImage, radioSubOffImage, radioSubOnImage;
    Sprite toggleActiveSprite, toggleDeactiveSprite, radioActiveSprite, radioDeactiveSprite;
    bool invertedX, invertedY;
    AudioSource[] audioSources;
    /// <summary>
    /// Mirrors whether the pause menu is open; set by PauseGame and ResumeGame.
    /// </summary>
    public bool paused;


    // Use this for initialization
    void Start()
    {
        paused = false;

        pauseButton = transform.Find("PauseButton").gameObject;
        pauseMenu = transform.Find("PauseMenu").gameObject;

        pauseButton.SetActive(true);
        pauseMenu.SetActive(false);

        toggleActiveSprite = Resources.Load<Sprite>("Toggle_Active");
        toggleDeactiveSprite = Resources.Load<Sprite>("Toggle_Deactive");
        radioActiveSprite = Resources.Load<Sprite>("Radio_Active");
        radioDeactiveSprite = Resources.Load<Sprite>("Radio_Deactive");

        sensitivitySlider = GameObject.Find("Canvas/PausePanel/PauseMenu/Controls/Slider").GetComponent<Slider>();
        sensitivityText = GameObject.Find("Canvas/PausePanel/PauseMenu/Controls/Perc").GetComponent<Text>();
        // -1 marks a missing key; on first run the default of 50 is stored and saved.
        int s = PlayerPrefs.GetInt("IntSensitivity", -1);

        if (s == -1)
        {
            PlayerPrefs.SetInt("IntSensitivity", 50);
            PlayerPrefs.Save();
            s = 50;
            sensitivityText.text = "50%";
        }

        sensitivitySlider.value = (float)s;

        toggleXImage = GameObject.Find("Canvas/PausePanel/PauseMenu/Controls/Toggle_X").GetComponent<Image>();
        toggleYImage = GameObject.Find("Canvas/PausePanel/PauseMenu/Controls/Toggle_Y").GetComponent<Image>();

        // Anything other than "Yes", including a missing key, counts as not inverted.
        if (PlayerPrefs.GetString("InvertVerticalAxis").Equals("Yes"))
        {
            toggleYImage.sprite = toggleActiveSprite;
            invertedY = true;
        }
        else
        {
            toggleYImage.sprite = toggleDeactiveSprite;
            invertedY = false;
        }

        if (PlayerPrefs.GetString("InvertHorizontalAxis").Equals("Yes"))
        {
            toggleXImage.sprite = toggleActiveSprite;
            invertedX = true;
        }
        else
        {
            toggleXImage.sprite = toggleDeactiveSprite;
            invertedX = false;
        }
        radioSubOnImage = GameObject.Find("Canvas/PausePanel/PauseMenu/Subtitles/Toggle_Enabled").GetComponent<Image>();
        radioSubOffImage = GameObject.Find("Canvas/PausePanel/PauseMenu/Subtitles/Toggle_Disabled").GetComponent<Image>();
        // Subtitles use 1 for on and 0 for off; with no stored choice, an English system language
        // defaults to off and any other language to on, and that default is saved.
        if (PlayerPrefs.GetInt("UseSubtitles", -1) == 1)
        {
            radioSubOffImage.sprite = radioDeactiveSprite;
            radioSubOnImage.sprite = radioActiveSprite;
        }
        else if (PlayerPrefs.GetInt("UseSubtitles", -1) == 0)
        {
            radioSubOffImage.sprite = radioActiveSprite;
            radioSubOnImage.sprite = radioDeactiveSprite;
        }
        else
        {
            if (Application.systemLanguage == SystemLanguage.English)
            {
                radioSubOffImage.sprite = radioActiveSprite;
                radioSubOnImage.sprite = radioDeactiveSprite;
                PlayerPrefs.SetInt("UseSubtitles", 0);
            }
            else
            {
                radioSubOffImage.sprite = radioDeactiveSprite;
                radioSubOnImage.sprite = radioActiveSprite;
                PlayerPrefs.SetInt("UseSubtitles", 1);
            }
            PlayerPrefs.Save();
        }
    }

    public void PauseGame()
    {
        paused = true;
        pauseButton.SetActive(false);
        pauseMenu.SetActive(true);
        EvacGameLogger.loggerInstance.GamePaused();
        // With timeScale 0, movement and speed ramps driven by deltaTime stop.
        Time.timeScale = 0;

        // Pause All audio
        audioSources = UnityEngine.Object.FindObjectsOfType<AudioSource>();
        for (int i = 0; i < audioSources.Length; i++)
        {
            audioSources[i].Pause();
        }
        AudioListener.volume = 0;
    }

    public void ResumeGame()
    {
        paused = false;
        pauseButton.SetActive(true);
        pauseMenu.SetActive(false);
        EvacGameLogger.loggerInstance.GameResumed();
        // Update controller sensitivity
        GameObject.Find("MaleUser").GetComponent<UserControls>().UpdateSensitivity();
        // The default here is 0, so a missing key means off; turning subtitles off also clears the
        // subtitle currently shown.
        if (PlayerPrefs.GetInt("UseSubtitles", 0) == 0)
        {
            SimulationManager.simulationManagerInstance.useSubtitles = false;
            SubtitleManager.subtitleManagerInstance.StartNewSubtitle(string.Empty);
        }
        else
        {
            SimulationManager.simulationManagerInstance.useSubtitles = true; ;
        }
        Time.timeScale = 1;
        //Continue currently paused audios
        for (int i = 0; i < audioSources.Length; i++)
        {
            audioSources[i].UnPause();
        }
        AudioListener.volume = 1;

    }

    public void ExitToMenu()
    {
        GameObject.Find("MaleUser").GetComponent<UserControls>().ReturnToMenu();
        // Restores time and volume, since the menu may be left while paused.
        Time.timeScale = 1;
        AudioListener.volume = 1;

    }

    public void SetSensitivity()
    {
        // The slider value is truncated to an int for both the label and the stored value; for
        // example, 72.9 shows and saves as 72.
        sensitivityText.text = ((int)sensitivitySlider.value) + "%";
        PlayerPrefs.SetInt("IntSensitivity", (int)sensitivitySlider.value);
        PlayerPrefs.Save();
    }

    public void SetInvertVAxis()
    {
        if (invertedY)
        {
            toggleYImage.sprite = toggleDeactiveSprite;
            invertedY = false;
            PlayerPrefs.SetString("InvertVerticalAxis", "No");
        }
        else
        {
            toggleYImage.sprite = toggleActiveSprite;
            invertedY = true;
            PlayerPrefs.SetString("InvertVerticalAxis", "Yes");
        }
        PlayerPrefs.Save();
    }

    public void SetInvertHAxis()
    {
        if (invertedX)
        {
            toggleXImage.sprite = toggleDeactiveSprite;
            invertedX = false;
            PlayerPrefs.SetString("InvertHorizontalAxis", "No");
        }
        else
        {
            toggleXImage.sprite = toggleActiveSprite;
            invertedX = true;
            PlayerPrefs.SetString("InvertHorizontalAxis", "Yes");
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Any nonzero onOff shows subtitles as on and is saved as given; ResumeGame treats anything
    /// but 0 as on.
    /// </summary>
    public void SetSubtitles(int onOff)
    {
        if (onOff == 0)
        {
            radioSubOnImage.sprite = radioDeactiveSprite;
            radioSubOffImage.sprite = radioActiveSprite;
        }
        else
        {
            radioSubOffImage.sprite = radioDeactiveSprite;
            radioSubOnImage.sprite = radioActiveSprite;
        }
        PlayerPrefs.SetInt("UseSubtitles", onOff);
        PlayerPrefs.Save();
    }
}
