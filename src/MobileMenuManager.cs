/*
 * Drives the main menu: it switches between menu panels, saves player settings to PlayerPrefs, and
 * runs a swipeable level carousel that leads to an async scene load. Awake reads a result left by
 * a logger object from the previous play so that Start can open the level menu on the next level.
 * ShowMenu closes the current panel, opens the new one and sets up its controls from stored
 * preferences. The setting handlers and the level-navigation code then depend on the references it
 * cached. In Update, Escape moves back through the menus, and on the Levels panel touch input
 * either slides the carousel or starts the chosen level through the StartTouchedLevel and
 * FadeAndLoad coroutines.
 */
using System;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// The static instance is set in Awake, so other scripts can reach the last-awakened menu manager.
/// Most UI references are found by hierarchy path only when their panel is opened, so the handlers
/// for a panel need that panel to have been shown first.
/// </summary>
public class MobileMenuManager : MonoBehaviour
{
    // CONSTANTS
    const int levelPanelWidth = 340;

    public static MobileMenuManager instance = null; // singleton pattern

    /// <summary>
    /// The panel now open. ShowMenu closes it before opening another one, and Update switches on
    /// its name.
    /// </summary>
    private MobileMenu currentMenu;
    public MobileMenu mainMenu, loadingMenu, levelMenu, settingsMenu, termsMenu, graphicsWarningMenu;
    /* ------ MENU CONTROLS ------ */
    // Mouse sensitivity slider
    Slider sensitivitySlider;
    /// <summary>
    /// Found in ShowMenu for the Controls panel. SetSensitivity writes through these, so it must
    /// only run after that panel has been opened.
    /// </summary>
    Text sensitivityText;
    // Vertical axis toggle
    Image toggleXImage, toggleYImage;
    /// <summary>
    /// Loaded from Resources in Awake and swapped onto the toggle images to show the on and off
    /// states.
    /// </summary>
    Sprite toggleActiveSprite, toggleDeactiveSprite;
    /// <summary>
    /// Mirrors of the stored axis-inversion prefs. The toggle handlers flip them, so ShowMenu must
    /// load them first or the first toggle could write the wrong value.
    /// </summary>
    bool invertedX, invertedY;
    /* ------ MENU GRAPHICS ------ */
    // Quality radio buttons
    Sprite radioActiveSprite, radioDeactiveSprite;
    /// <summary>
    /// Shared radio sprites. Besides the quality and subtitle radios, they also mark which dot in
    /// the level points row is the centered level.
    /// </summary>
    Image radioHighImage, radioLowImage;
    /* ------ MENU AUDIO ------ */
    Image radioSubOffImage, radioSubOnImage;
    /* ------ MENU LEVELS ------ */
    Vector2 swipePrevPos, swipeStartPos;
    /// <summary>
    /// Touch-tracking state for one gesture on the Levels panel. The Began phase resets it, Moved
    /// updates it and Ended uses it to tell a swipe from a tap.
    /// </summary>
    float swipeStartTime, swipeDist;
    /// <summary>
    /// Carousel container whose anchored x is moved by dragging and by LerpLevels.
    /// </summary>
    RectTransform levelPanel;
    /// <summary>
    /// Index 0 to 4 of the level card that should be centered. It is used to pick the highlighted
    /// dot and the lerp target.
    /// </summary>
    int currentLevelCentered;
    /// <summary>
    /// Five dots, one per level, filled in by ShowMenu when the Levels panel opens.
    /// </summary>
    Image[] levelPointImages;
    /// <summary>
    /// Set to false by FadeAndLoad once loading is done, and set to true by ContinueToScene to
    /// release the held scene activation.
    /// </summary>
    bool canLoadScene;
    /// <summary>
    /// This class only ever resets this to -1. Any other value is written from outside it, and
    /// Update starts that level when a touch ends without a swipe.
    /// </summary>
    public int touchedLevel; // -1 if no touched level
    /* Specific variables */
    private int backToLevel; // -1 if not back to level
    /* ------ OTHER ------ */
    PlayEffect buttonSound;
    /// <summary>
    /// Used on Escape from the Settings and Levels menus to show the background scene again before
    /// the main menu returns.
    /// </summary>
    public MenuBackSceneManager myMenuBackSceneManager; // assigned in editor
    /// <summary>
    /// While true, Update ignores Escape and touch input, so a level launch already running can't
    /// be cut short or started twice.
    /// </summary>
    bool levelStarting; // true when animations after start are in progress

    // (called even if script is disabled)
    void Awake()
    {
        /* init instance */
        instance = this;
        /* init variables to default values */
        backToLevel = -1;
        /* these can be overwritten by Logger messages */
        if (GameObject.Find("Logger")) // not null
        {
            // A completed level points to the next one, capped at index 4. For example, completing
            // level 3 gives min(4, 4) = 4, and completing level 4 gives min(5, 4) = 4, so it stays
            // on the last level. An unfinished level returns to itself.
            if(EvacGameLogger.loggerInstance.isCompleted)
                backToLevel = Mathf.Min(EvacGameLogger.loggerInstance.levelNum + 1, 4);
            else
                backToLevel = EvacGameLogger.loggerInstance.levelNum;
            /* remove instance of logger */
            GameObject.Destroy(EvacGameLogger.loggerInstance.gameObject);
        }
        // The sprites are loaded here in Awake so they are ready before Start and ShowMenu assign
        // them.
        toggleActiveSprite = Resources.Load<Sprite>("Toggle_Active");
        toggleDeactiveSprite = Resources.Load<Sprite>("Toggle_Deactive");
        radioActiveSprite = Resources.Load<Sprite>("Radio_Active");
        radioDeactiveSprite = Resources.Load<Sprite>("Radio_Deactive");
        // Start with no pending level tap and no launch in progress.
        touchedLevel = -1;
        levelStarting = false;
    }

    // (called once before any Update() function is called for the first time)
    void Start()
    {
        // Cached for the tap sound played when a level launch begins.
        buttonSound = GameObject.Find("ButtonSound").GetComponent<PlayEffect>();
        /* set up menus */
        if(backToLevel >= 0) // greater or equal than zero (not null)
        {
            // When returning from a level, the background scene is hidden and the carousel is
            // shown at once.
            GameObject.Find("Scene").GetComponent<MenuBackSceneManager>().Hide(); // hide scene
            // This must run before the loop below because opening the Levels panel fills
            // levelPointImages and resets currentLevelCentered to 0. The next line then overrides
            // that reset.
            ShowMenu(levelMenu); // go directly on levels menu
            currentLevelCentered = backToLevel;
            // The dot for the centered level is highlighted and the other four are cleared.
            for(int i=0; i<5; i++)
            {
                if(i == currentLevelCentered)
                    levelPointImages[i].sprite = radioActiveSprite;
                else
                    levelPointImages[i].sprite = radioDeactiveSprite;
            }
            // Slides to the level being returned to. For example, backToLevel 2 lerps the panel to
            // x = -680.
            StartCoroutine(LerpLevels(currentLevelCentered * -levelPanelWidth));
        }
        else
        {
            // The graphics warning appears only until it is first closed, because ShowMenu stores
            // GraphicsWarningShown = 1 when the QualityWarning panel is replaced.
            if (PlayerPrefs.GetInt("GraphicsWarningShown", 0) == 0) // first time show warning
                ShowMenu(graphicsWarningMenu);
            else
                ShowMenu(mainMenu);
        }
        // Hides and locks the pointer for the whole menu.
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        // The fade-in is delayed by half a second in the FadeIn coroutine.
        StartCoroutine(FadeIn());
        /* send data in the DB */
        DBManager.sendData();
    }

    /* Show the menu passed */
    public void ShowMenu(MobileMenu menu)
    {
        // Nothing is closed on the first call because no panel has been opened yet.
        if (currentMenu != null)
        {
            // Leaving the warning panel, by any route, marks it as seen so that Start skips it
            // next time.
            if (currentMenu.name == "QualityWarning") // firest time close warning
            {
                PlayerPrefs.SetInt("GraphicsWarningShown", 1);
                PlayerPrefs.Save();
            }
            // Closes the previous panel before the new one is assigned and opened.
            currentMenu.IsOpen = false;
        }

        // Passing null closes the current panel and leaves none open.
        currentMenu = menu;

        // Setup is keyed on the panel's GameObject name, so renaming a panel in the scene disables
        // its setup branch.
        if (menu != null)
        {
            currentMenu.IsOpen = true;
            /* set up specific menu */
            switch (menu.name)
            {
                // Controls panel: caches the slider, label and toggle images, then loads their
                // stored state.
                case "Controls":
                    sensitivitySlider = GameObject.Find("GUI/Controls/Base/Slider").GetComponent<Slider>();
                    sensitivityText = GameObject.Find("GUI/Controls/Base/Perc").GetComponent<Text>();
                    // -1 marks a sensitivity that was never saved. It is replaced by the default
                    // of 50 and saved.
                    int sensi = PlayerPrefs.GetInt("IntSensitivity", -1);
                    if (sensi == -1) // not set
                    {
                        PlayerPrefs.SetInt("IntSensitivity", 50);
                        PlayerPrefs.Save();
                        sensi = 50;
                        sensitivityText.text = "50%";
                    }
                    // Restores the slider to the stored or default value.
                    sensitivitySlider.value = sensi;
                    toggleXImage = GameObject.Find("GUI/Controls/Base/Toggle_X").GetComponent<Image>();
                    toggleYImage = GameObject.Find("GUI/Controls/Base/Toggle_Y").GetComponent<Image>();
                    // Only the exact string "Yes" counts as inverted. A missing key or any other
                    // value shows the toggle off.
                    if (PlayerPrefs.GetString("InvertVerticalAxis").Equals("Yes")) // inverted
                    {
                        toggleYImage.sprite = toggleActiveSprite;
                        invertedY = true;
                    }
                    else
                    {
                        toggleYImage.sprite = toggleDeactiveSprite;
                        invertedY = false;
                    }
                    if (PlayerPrefs.GetString("InvertHorizontalAxis").Equals("Yes")) // inverted
                    {
                        toggleXImage.sprite = toggleActiveSprite;
                        invertedX = true;
                    }
                    else
                    {
                        toggleXImage.sprite = toggleDeactiveSprite;
                        invertedX = false;
                    }
                    break;
                // Graphics panel: the radios reflect the stored MobileQuality. If none is stored,
                // the high setting is applied and saved.
                case "Graphics":
                    radioHighImage = GameObject.Find("GUI/Graphics/Base/Toggle_High").GetComponent<Image>();
                    radioLowImage = GameObject.Find("GUI/Graphics/Base/Toggle_Low").GetComponent<Image>();
                    if (PlayerPrefs.GetString("MobileQuality").Equals("Low"))
                    {
                        radioHighImage.sprite = radioDeactiveSprite;
                        radioLowImage.sprite = radioActiveSprite;
                    }
                    else if (PlayerPrefs.GetString("MobileQuality").Equals("High"))
                    {
                        radioHighImage.sprite = radioActiveSprite;
                        radioLowImage.sprite = radioDeactiveSprite;
                    }
                    else // null
                    {
                        // A zero for either saved maximum means none was saved, so the current
                        // screen resolution is used instead.
                        int width = PlayerPrefs.GetInt("MobileMaxWidth", 0);
                        int height = PlayerPrefs.GetInt("MobileMaxHeight", 0);
                        if(width == 0 || height == 0)
                        {
                            width = Screen.currentResolution.width;
                            height = Screen.currentResolution.height;
                        }
                        // Runs at half of that size in each dimension. For example, 1920x1080
                        // becomes 960x540 in full screen.
                        Screen.SetResolution(width/2, height/2, true);
                        // Quality index 7 is the same index that SetQualityLevel applies for the
                        // high option, so this default matches choosing High.
                        QualitySettings.SetQualityLevel(7);
                        radioHighImage.sprite = radioActiveSprite;
                        radioLowImage.sprite = radioDeactiveSprite;
                        PlayerPrefs.SetString("MobileQuality", "High");
                        PlayerPrefs.Save();
                    }
                    break;
                // Audio panel: the subtitle radios follow UseSubtitles, where 1 is on, 0 is off
                // and -1 means never set.
                case "Audio":
                    radioSubOnImage = GameObject.Find("GUI/Audio/Base/Toggle_Enabled").GetComponent<Image>();
                    radioSubOffImage = GameObject.Find("GUI/Audio/Base/Toggle_Disabled").GetComponent<Image>();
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
                    else // not set
                    {
                        // When unset, subtitles default to off on an Italian system and on for
                        // every other language, and the choice is saved.
                        if (Application.systemLanguage == SystemLanguage.Italian) // ITA
                        {
                            radioSubOffImage.sprite = radioActiveSprite;
                            radioSubOnImage.sprite = radioDeactiveSprite;
                            PlayerPrefs.SetInt("UseSubtitles", 0);
                        }
                        else // ENG, spanish or not supported
                        {
                            radioSubOffImage.sprite = radioDeactiveSprite;
                            radioSubOnImage.sprite = radioActiveSprite;
                            PlayerPrefs.SetInt("UseSubtitles", 1);
                        }
                        PlayerPrefs.Save();
                    }
                    break;
                // Levels panel: sets lock state and best score for each of the four level buttons,
                // then resets the carousel dots.
                case "Levels":
                    levelPanel = GameObject.Find("GUI/Levels/LevelPanel").GetComponent<RectTransform>();
                    string bestScoreWing = string.Empty;
                    int bestScoreSeconds = 0;
                    // Buttons Level_01 to Level_04 are handled here. The level at index 0 has no
                    // button in this loop and is never locked.
                    for (int i = 1; i <= 4; ++i)
                    {
                        RectTransform levelButton = levelPanel.Find("Level_0" + i + "/Base").GetComponent<RectTransform>();
                        // Level 1 unlocks once TutorialPlayed is nonzero. Each later level unlocks
                        // once the level before it has a stored BestScoreWings string.
                        if ((i == 1 && PlayerPrefs.GetInt("TutorialPlayed", 0) == 0) ||
                            (i != 1 && PlayerPrefs.GetString("LV" + (i - 1) + "BestScoreWings", string.Empty).Equals(string.Empty)))    // the player has not completed the previous level, lock this level
                        {
                            levelButton.Find("Unlocked").gameObject.SetActive(false);
                            levelButton.Find("Locked").gameObject.SetActive(true);
                        }
                        else // the player has completed the previous level, unlock this level
                        {
                            levelButton.Find("Unlocked").gameObject.SetActive(true);
                            levelButton.Find("Locked").gameObject.SetActive(false);
                            bestScoreWing = PlayerPrefs.GetString("LV" + i + "BestScoreWings", string.Empty);
                            bestScoreSeconds = PlayerPrefs.GetInt("LV" + i + "BestTimeScore", 0);
                            // An unlocked level with no best score of its own shows the
                            // description labels in place of the score and badge.
                            if (bestScoreWing == string.Empty) // first time on this level
                            {
                                levelButton.Find("Unlocked/Label_Description1").gameObject.SetActive(true);
                                levelButton.Find("Unlocked/Label_Description2").gameObject.SetActive(true);
                                levelButton.Find("Unlocked/Label_BestScore").gameObject.SetActive(false);
                                levelButton.Find("Unlocked/Label_Trophy").gameObject.SetActive(false);
                                levelButton.Find("Unlocked/Label_Score").gameObject.SetActive(false);
                                levelButton.Find("Unlocked/Badge").gameObject.SetActive(false);
                            }
                            else
                            {
                                levelButton.Find("Unlocked/Label_Description1").gameObject.SetActive(false);
                                levelButton.Find("Unlocked/Label_Description2").gameObject.SetActive(false);
                                levelButton.Find("Unlocked/Label_BestScore").gameObject.SetActive(true);
                                levelButton.Find("Unlocked/Label_Trophy").gameObject.SetActive(true);
                                levelButton.Find("Unlocked/Label_Score").gameObject.SetActive(true);
                                levelButton.Find("Unlocked/Badge").gameObject.SetActive(true);
                                UnityEngine.Object[] medals = Resources.LoadAll("Medals", typeof(Sprite));
                                // The badge sprite is the one in Resources/Medals named after the
                                // stored wings value followed by "Medal".
                                levelButton.Find("Unlocked/Badge").GetComponent<Image>().sprite = (Sprite)Array.Find(medals, x => x.name == bestScoreWing + "Medal");
                                // Formats the best time as minutes and zero-padded seconds. For
                                // example, 125 seconds becomes "2m 05s".
                                levelButton.Find("Unlocked/Label_Score").GetComponent<Text>().text = string.Empty + (bestScoreSeconds / 60) + "m " + (bestScoreSeconds % 60).ToString("00") + "s";
                            }
                            // Reset so that values from one level can't carry over to the next
                            // button.
                            bestScoreWing = string.Empty;
                            bestScoreSeconds = 0;
                        }
                    }
                    // Each time the panel opens, the carousel points back to the first level.
                    // Start overrides this when returning from a level.
                    currentLevelCentered = 0; // point to Tutorial A320
                    levelPointImages = new Image[5];

                    for(int i=0; i<5; i++)
                    {
                        // Dots are found by names Point0 to Point4, and only the first one is
                        // highlighted.
                        levelPointImages[i] = GameObject.Find("GUI/Levels/PointsPanel/Point"+i).GetComponent<Image>();
                        if (i == 0) // first selected
                            levelPointImages[i].sprite = radioActiveSprite;
                        else
                            levelPointImages[i].sprite = radioDeactiveSprite;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Slider callback. It rounds the slider value down to an int for both the label and the stored
    /// IntSensitivity.
    /// </summary>
    public void SetSensitivity()
    {
        sensitivityText.text = (int)sensitivitySlider.value + "%";
        PlayerPrefs.SetInt("IntSensitivity", (int)sensitivitySlider.value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Flips vertical inversion, updating the toggle sprite, the cached flag and the stored "Yes"
    /// or "No" together.
    /// </summary>
    public void SetInvertVAxis()
    {
        if(invertedY)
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

    /// <summary>
    /// Does the same for the horizontal axis, which ShowMenu reads under the InvertHorizontalAxis
    /// key.
    /// </summary>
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
    /// Level 0 selects the low radio, applies quality index 8 and stores "Low". Any other value
    /// selects high, applies index 7 and stores "High". Unlike the first-time default in ShowMenu,
    /// neither branch changes the screen resolution.
    /// </summary>
    public void SetQualityLevel(int level)
    {
        if(level == 0) // low
        {
            radioHighImage.sprite = radioDeactiveSprite;
            radioLowImage.sprite = radioActiveSprite;
            QualitySettings.SetQualityLevel(8);     // iPhone 4S quality
            PlayerPrefs.SetString("MobileQuality", "Low");
        }
        else  // high_details
        {
            radioHighImage.sprite = radioActiveSprite;
            radioLowImage.sprite = radioDeactiveSprite;
            QualitySettings.SetQualityLevel(7);     // iPhone 5 Quality
            PlayerPrefs.SetString("MobileQuality", "High");
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 0 shows subtitles off. Any other value shows them on, and that value is stored as is under
    /// UseSubtitles, which ShowMenu treats as on only when it equals 1.
    /// </summary>
    public void SetSubtitles(int onOff)
    {
        if(onOff == 0) // 0 is turned off in menu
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

    /// <summary>
    /// Waits half a second after Start and then runs a 2.5-second fade-in through the shared fader.
    /// </summary>
    private IEnumerator FadeIn()
    {
        /* Wait for other stuffs */
        yield return new WaitForSeconds(0.5f);
        /* Fade In */
        FadeInOut.instance.FadeIn(2.5f);
    }

    /// <summary>
    /// Input is read only while no level launch is in progress.
    /// </summary>
    void Update()
    {
        if(!levelStarting)
        {
            /* Check if back button pressed */
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape goes from a settings subpage back to Settings. From Settings or Levels it
                // goes to Main and shows the background scene again. On Main or any unlisted panel
                // it quits, and while Loading it does nothing.
                switch ((currentMenu).name)
                {
                    case "Controls":
                        ShowMenu(settingsMenu);
                        break;
                    case "Graphics":
                        ShowMenu(settingsMenu);
                        break;
                    case "Audio":
                        ShowMenu(settingsMenu);
                        break;
                    case "About":
                        ShowMenu(settingsMenu);
                        break;
                    case "Settings":
                        myMenuBackSceneManager.Show();
                        ShowMenu(mainMenu);
                        break;
                    case "Levels":
                        myMenuBackSceneManager.Show();
                        ShowMenu(mainMenu);
                        break;
                    case "Main":
                        Application.Quit(); // close the app
                        break;
                    case "Terms":
                        ShowMenu(settingsMenu);
                        break;
                    // Going back from the warning also goes through ShowMenu, which records the
                    // warning as seen.
                    case "QualityWarning":
                        ShowMenu(settingsMenu);
                        break;
                    case "Loading":
                        // Do nothing
                        break;
                    default:
                        Application.Quit();
                        break;
                }
            }

            /* Check effects if levels menu is active */
            if (currentMenu.name == "Levels")
            {
                // Only the first touch is tracked. Other fingers are ignored.
                if (Input.touchCount > 0)
                {
                    Touch myTouch = Input.touches[0];
                    switch (myTouch.phase)
                    {
                        // A new gesture records where and when it began and clears the distance
                        // covered.
                        case TouchPhase.Began:
                            swipePrevPos = myTouch.position;
                            swipeStartPos = myTouch.position;
                            swipeStartTime = Time.time;
                            swipeDist = 0;
                            break;
                        // The drag follows the finger one-to-one on x. It only moves right while
                        // the panel is left of 0, and only moves left while it is right of -1360,
                        // the first and last card positions.
                        case TouchPhase.Moved:
                            /* normalize prev position */
                            float xMovedPixels = myTouch.position.x - swipePrevPos.x;
                            // Check the position is reachable
                            if ((xMovedPixels > 0 && levelPanel.anchoredPosition.x < 0) ||
                                (xMovedPixels < 0 && levelPanel.anchoredPosition.x > -(5 - 1) * levelPanelWidth))
                            {
                                float finalPosX = levelPanel.anchoredPosition.x + xMovedPixels;
                                levelPanel.anchoredPosition = new Vector2(finalPosX, levelPanel.anchoredPosition.y);
                            }
                            // Kept even when the panel did not move, so the next frame measures
                            // from the finger's current point.
                            swipePrevPos = myTouch.position;
                            swipeDist = myTouch.position.x - swipeStartPos.x;
                            break;
                        case TouchPhase.Stationary:
                            // no event changed-with-time
                            break;
                        case TouchPhase.Ended:
                            // Uses the time since the touch began to tell a slow drag from a quick
                            // flick.
                            float timeSlide = Time.time - swipeStartTime;
                            swipeDist = myTouch.position.x - swipeStartPos.x;
                            // check if it's a swipe
                            if (swipeDist < -40 || swipeDist > 40)
                            {
                                // A swipe cancels any level button that was pressed when the touch
                                // began.
                                touchedLevel = -1;   // cancel effect of a possible button touched
                                if (timeSlide > 0.2) // it was a long swipe (not a flick)
                                {
                                    // After a slow drag, the nearest card to the current position
                                    // is centered. For example, x = -700 gives 700 / 340 ≈ 2.06,
                                    // which rounds to 2.
                                    currentLevelCentered = Mathf.RoundToInt(-levelPanel.anchoredPosition.x / levelPanelWidth);
                                }
                                else    // it was a flick
                                {
                                    // A flick to the left advances one card, plus one more for
                                    // each threshold passed (120, 240 and 360 pixels), stopping at
                                    // 4. For example, a flick of -150 from card 1 goes to 3.
                                    if (swipeDist < 0) // sliding to right
                                    {
                                        if (currentLevelCentered < 4)
                                        {
                                            currentLevelCentered++;
                                            if (swipeDist < -120 && currentLevelCentered < 4)
                                            {
                                                currentLevelCentered++;
                                                if (swipeDist < -240 && currentLevelCentered < 4)
                                                {
                                                    currentLevelCentered++;
                                                    if (swipeDist < -360 && currentLevelCentered < 4)
                                                        currentLevelCentered++;
                                                }
                                            }
                                        }
                                    }
                                    else // sliding to left
                                    {
                                        // A flick to the right steps back in the same way,
                                        // stopping at 0.
                                        if (currentLevelCentered > 0)
                                        {
                                            currentLevelCentered--;
                                            if (swipeDist > 120 && currentLevelCentered > 0)
                                            {
                                                currentLevelCentered--;
                                                if (swipeDist > 240 && currentLevelCentered > 0)
                                                {
                                                    currentLevelCentered--;
                                                    if (swipeDist > 360 && currentLevelCentered > 0)
                                                        currentLevelCentered--;
                                                }
                                            }
                                        }
                                    }
                                }

                                // update levels pointers
                                for (int i = 0; i < 5; i++)
                                {
                                    // Moves the dot highlight to the newly centered card.
                                    if (i == currentLevelCentered)
                                        levelPointImages[i].sprite = radioActiveSprite;
                                    else
                                        levelPointImages[i].sprite = radioDeactiveSprite;
                                }

                                // Eases the panel to the centered card's position.
                                StartCoroutine(LerpLevels(currentLevelCentered * -levelPanelWidth));
                            }
                            else // a simple press and touch
                            {
                                // A tap starts a level only if a level button recorded it.
                                // levelStarting then blocks all input until the scene changes.
                                if (touchedLevel >= 0)
                                {
                                    levelStarting = true;
                                    buttonSound.Play();
                                    FadeInOut.instance.FadeOut(0.5f);   // start fade
                                    // The 0.2-second wait here and 0.3 seconds in FadeAndLoad add
                                    // up to the 0.5-second fade-out started just before, so the
                                    // loading panel appears after the screen is dark.
                                    StartCoroutine(StartTouchedLevel(touchedLevel));
                                }
                            }
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each frame moves the panel from its current x toward finalX with t = elapsed * 2, so the gap
    /// shrinks quickly. When elapsed reaches 0.5 s, t reaches 1 and the panel lands exactly on the
    /// target. A new call during a running lerp runs alongside it, and both lerps move toward their
    /// own targets.
    /// </summary>
    private IEnumerator LerpLevels(int finalX)
    {
        float buttonlerpTime = 0f;
        while (buttonlerpTime < 0.5f) // transition lasting 0.5 seconds
        {
            buttonlerpTime += Time.deltaTime;
            levelPanel.anchoredPosition = new Vector2(Mathf.Lerp(levelPanel.anchoredPosition.x, finalX, buttonlerpTime * 2), levelPanel.anchoredPosition.y);
            yield return new WaitForSeconds(0);
        }
    }

    /// <summary>
    /// Adds the short delay before the loading sequence begins.
    /// </summary>
    IEnumerator StartTouchedLevel(int levelNumber)
    {
        yield return new WaitForSeconds(0.2f);
        StartCoroutine(FadeAndLoad(levelNumber));
    }

    /// <summary>
    /// Shows the loading panel for the chosen level, loads its scene in the background, and holds
    /// activation until the player taps to continue.
    /// </summary>
    IEnumerator FadeAndLoad(int levelNumber)
    {
        yield return new WaitForSeconds(0.3f);
        ShowMenu(loadingMenu);
        // activate the correct button
        for(int i=0; i<5; i++)
        {
            // Only the marker Here{n} for the chosen level is shown, and the other four are
            // hidden.
            if(i == levelNumber)
                loadingMenu.GetComponent<RectTransform>().Find("Base/Here" + i).gameObject.SetActive(true);
            else
                loadingMenu.GetComponent<RectTransform>().Find("Base/Here" + i).gameObject.SetActive(false);
        }
        // select the correct scene to load
        String sceneName = string.Empty;
        // Each level hides the map image of the other aircraft type, sets the aircraft and
        // description text, and picks the scene name to load.
        switch (levelNumber)
        {
            case 0: // Tutorial A320
                loadingMenu.GetComponent<RectTransform>().Find("Base/MapImage777").gameObject.SetActive(false);
                loadingMenu.GetComponent<RectTransform>().Find("PlaneText").GetComponent<Text>().text = "AIRBUS A320";
                loadingMenu.GetComponent<RectTransform>().Find("Base/LevelDescriptionText").GetComponent<Text>().text = "Boarding";
                sceneName = "EG00_Tutorial_A320";
                break;
            case 1: // ATC Error B777
                loadingMenu.GetComponent<RectTransform>().Find("Base/MapImage320").gameObject.SetActive(false);
                loadingMenu.GetComponent<RectTransform>().Find("PlaneText").GetComponent<Text>().text = "BOEING 777";
                loadingMenu.GetComponent<RectTransform>().Find("Base/LevelDescriptionText").GetComponent<Text>().text = "Runway overrun and fire";
                sceneName = "EG01_Overrun_777";
                break;
            case 2:  // Bird Strike A320
                loadingMenu.GetComponent<RectTransform>().Find("Base/MapImage777").gameObject.SetActive(false);
                loadingMenu.GetComponent<RectTransform>().Find("PlaneText").GetComponent<Text>().text = "AIRBUS A320";
                loadingMenu.GetComponent<RectTransform>().Find("Base/LevelDescriptionText").GetComponent<Text>().text = "Emergency water landing after severe bird strike";
                sceneName = "EG02_UnplannedDitching_A320";
                break;
            case 3:  // Collision B777
                loadingMenu.GetComponent<RectTransform>().Find("Base/MapImage320").gameObject.SetActive(false);
                loadingMenu.GetComponent<RectTransform>().Find("PlaneText").GetComponent<Text>().text = "BOEING 777";
                loadingMenu.GetComponent<RectTransform>().Find("Base/LevelDescriptionText").GetComponent<Text>().text = "Ground collision between planes after runway incursion";
                sceneName = "EG03_AFatalEncounter";
                break;
            case 4:  // Uncontained Engine A320
                loadingMenu.GetComponent<RectTransform>().Find("Base/MapImage777").gameObject.SetActive(false);
                loadingMenu.GetComponent<RectTransform>().Find("PlaneText").GetComponent<Text>().text = "AIRBUS A320";
                loadingMenu.GetComponent<RectTransform>().Find("Base/LevelDescriptionText").GetComponent<Text>().text = "Crash landing following uncontained engine failure with rapid decompression";
                sceneName = "EG04_Survivor";
                break;
        }
        // Close the fade
        FadeInOut.instance.FadeIn(0.5f);
        // Start loading
        AsyncOperation loadSceneOperation = SceneManager.LoadSceneAsync(sceneName);
        loadSceneOperation.allowSceneActivation = false;
        // wait until scene is fully loaded
        while (!loadSceneOperation.isDone && loadSceneOperation.progress < 0.9f)
        {
            yield return null;
        }
        // scene fully loaded
        canLoadScene = false;
        loadingMenu.GetComponent<RectTransform>().Find("LoadingText").gameObject.SetActive(false);
        GameObject touchToStartButtonGO = loadingMenu.GetComponent<RectTransform>().Find("TouchToStartButton").gameObject;
        // The touch-to-start button blinks every half second until ContinueToScene sets the flag.
        while (!canLoadScene)
        {
            touchToStartButtonGO.SetActive(!touchToStartButtonGO.activeSelf);
            yield return new WaitForSeconds(0.5f); 
        }
        // Fades out for 0.3 s before activating the scene, so the switch happens on a dark screen.
        FadeInOut.instance.FadeOut(0.3f);   // close the fade
        yield return new WaitForSeconds(0.3f);  // wait for fade out
        loadSceneOperation.allowSceneActivation = true; // load the scene
    }

    /// <summary>
    /// Hook for the touch-to-start button. It lets FadeAndLoad leave its wait loop and activate the
    /// scene.
    /// </summary>
    public void ContinueToScene()
    {
        canLoadScene = true;
    }

    /* buttons in graphics warnig and general menu */
    public void OpenMoreGames()
    {
        Application.OpenURL("http://studio.example/apps/");
    }

    public void OpenSite()
    {
        Application.OpenURL("http://studio.example/");
    }

    public void OpenFacebook()
    {
        Application.OpenURL("https://www.facebook.com/examplestudio/");
    }

    public void OpenTwitter()
    {
        Application.OpenURL("https://twitter.com/ExampleStudio");
    }

    public void OpenYouTube()
    {
        Application.OpenURL("https://www.youtube.com/user/ExampleStudio");
    }

    /// <summary>
    /// Centers the given level directly, without a swipe. It updates the dots and eases the panel
    /// to that level. This needs the Levels panel to have been opened so that levelPointImages and
    /// levelPanel are set.
    /// </summary>
    public void GoToLevel(int level)
    {
        currentLevelCentered = level;
        for (int i = 0; i < 5; i++)
        {
            if (i == currentLevelCentered)
                levelPointImages[i].sprite = radioActiveSprite;
            else
                levelPointImages[i].sprite = radioDeactiveSprite;
        }

        StartCoroutine(LerpLevels(currentLevelCentered * -levelPanelWidth));
    }
}
