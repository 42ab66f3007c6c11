/*
 * Runs a twelve-question multiple-choice knowledge test as a chain of MobileMenu screens, records
 * the toggled answers and submits one JSON record through DBManager. Start picks the first or
 * second test request from the FirstTestProposed preference and builds the answer and key arrays.
 * ShowMenu moves between screens, blocks leaving a question with nothing checked and tracks the
 * current question index, while ChangeAnswer flips one option. CalculateAndSubmitResult scores and
 * sends the record when the Results screen opens or the user quits, and testSent keeps QuitTest
 * from sending it again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;


public class EGKnowledgeTestManager : MonoBehaviour
{
    private MobileMenu currentMenu;
    public MobileMenu requestFirst;
    public MobileMenu requestSecond;

    /// <summary>
    /// One bool per option for each question. Row lengths must match the keys in correctAnswers
    /// because scoring compares them index by index, and each row's length also sets how many Q
    /// fields are sent, e.g. Q2A to Q2D for the four-option question.
    /// </summary>
    private bool[][] userAnswers;
    private bool[][] correctAnswers;

    private Sprite toggleActiveSprite;
    private Sprite toggleDeactiveSprite;

    /// <summary>
    /// 0 when this run is the first test and 1 for the second; sent as the PrePost field.
    /// </summary>
    private int prePost;
    private DateTime startTime;
    private int timezone;
    /// <summary>
    /// Zero-based index of the question screen last opened: -1 before any, and 12 once Results
    /// opens. Scoring only counts questions with a lower index, and ShowMenu reads it to check the
    /// question being left.
    /// </summary>
    private int lastCompletedQuestion;
    private bool testSent;

    private enum AnswerLetters
    {
        A,
        B,
        C,
        D,
        E,
        F
    }

    GameObject blockNext;
    GameObject requestExit;

    void Start()
    {
        blockNext = GameObject.Find("BlockNext");
        blockNext.SetActive(false);

        requestExit = GameObject.Find("Request_Exit");
        requestExit.SetActive(false);

        // Only CalculateAndSubmitResult sets this flag to 1, so the second request appears only
        // after a first test has been submitted.
        if (PlayerPrefs.GetInt("FirstTestProposed", 0) == 0)
        {
            prePost = 0;
            ShowMenu(requestFirst);
        }
        else
        {
            prePost = 1;
            ShowMenu(requestSecond);
        }

        userAnswers = new bool[12][];
        userAnswers[0] = new bool[5];
        userAnswers[1] = new bool[4];
        userAnswers[2] = new bool[5];
        userAnswers[3] = new bool[6];
        userAnswers[4] = new bool[6];
        userAnswers[5] = new bool[6];
        userAnswers[6] = new bool[5];
        userAnswers[7] = new bool[5];
        userAnswers[8] = new bool[5];
        userAnswers[9] = new bool[5];
        userAnswers[10] = new bool[5];
        userAnswers[11] = new bool[5];

        correctAnswers = new bool[12][];
        correctAnswers[0] = new bool[5] { false, true, true, true, false };
        correctAnswers[1] = new bool[4] { false, true, false, false };
        correctAnswers[2] = new bool[5] { false, false, false, true, false };
        correctAnswers[3] = new bool[6] { false, false, true, false, false, false };
        correctAnswers[4] = new bool[6] { false, false, true, true, false, false };
        correctAnswers[5] = new bool[6] { false, false, false, false, true, false };
        correctAnswers[6] = new bool[5] { false, true, true, false, false };
        correctAnswers[7] = new bool[5] { false, false, false, false, true };
        correctAnswers[8] = new bool[5] { false, false, false, true, false };
        correctAnswers[9] = new bool[5] { false, true, false, false, false };
        correctAnswers[10] = new bool[5] { false, false, true, true, false };
        correctAnswers[11] = new bool[5] { true, false, true, false, false };

        toggleActiveSprite = Resources.Load<Sprite>("Toggle_Active");
        toggleDeactiveSprite = Resources.Load<Sprite>("Toggle_Deactive");

        startTime = DateTime.Now;
        // Whole-hour UTC offset with one hour taken off while daylight saving is in effect, e.g.
        // UTC+2 in summer is stored as 1. Offsets such as +5:30 lose their minutes.
        timezone = DateTimeOffset.Now.Offset.Hours - (DateTimeOffset.Now.LocalDateTime.IsDaylightSavingTime() ? 1 : 0);
        lastCompletedQuestion = -1;
        testSent = false;
    }

    void Update()
    {
        // Escape closes the exit prompt if it is showing, leaves at once from Results, and
        // otherwise asks for confirmation.
        if (Input.GetKeyDown(KeyCode.Escape) && currentMenu != null)
        {
            if (requestExit.activeSelf)
            {
                requestExit.SetActive(false);
            }
            else
            {
                if (currentMenu.name.Equals("Results"))
                {
                    QuitTest();
                }
                else
                {
                    requestExit.SetActive(true);
                }
            }
        }
    }

    public void QuitTest()
    {
        // Opening Results has already submitted, so quitting from there only changes scene.
        if (!testSent)
            CalculateAndSubmitResult();
        SceneManager.LoadScene("EG_Menu_Mobile");
    }

    private int CalculateAndSubmitResult()
    {
        // This advances the same preference that chose prePost in Start, so submitting a first
        // test makes the next run the second one.
        if (PlayerPrefs.GetInt("FirstTestProposed", 0) == 0)
        {
            PlayerPrefs.SetInt("FirstTestProposed", 1);
        }
        else
        {
            PlayerPrefs.SetInt("SecondTestProposed", 1);
        }
        PlayerPrefs.Save();

        DateTime stopTime = DateTime.Now;

        JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
        string deviceID = PlayerPrefs.GetString("DeviceID", string.Empty);
        if (deviceID.Equals(string.Empty))
        {
            deviceID = SystemInfo.deviceUniqueIdentifier;
            PlayerPrefs.SetString("DeviceID", deviceID);
            PlayerPrefs.Save();
        }
        data.AddField("DeviceID", deviceID);
        data.AddField("PrePost", prePost);
        data.AddField("Version", "1.0.0f");
        data.AddField("StartTime", startTime.ToString("yyyy-MM-dd-HH-mm-ss"));
        data.AddField("StopTime", stopTime.ToString("yyyy-MM-dd-HH-mm-ss"));
        data.AddField("Timezone", timezone);
        data.AddField("TimeToComplete", (int)stopTime.Subtract(startTime).TotalSeconds);
        data.AddField("ScoreLv1", PlayerPrefs.GetInt("LV1BestTimeScore", -1));
        data.AddField("ScoreLv2", PlayerPrefs.GetInt("LV2BestTimeScore", -1));
        data.AddField("ScoreLv3", PlayerPrefs.GetInt("LV3BestTimeScore", -1));
        data.AddField("ScoreLv4", PlayerPrefs.GetInt("LV4BestTimeScore", -1));
        data.AddField("LastCompletedQuestion", lastCompletedQuestion);
        int correctQuestions = 0;
        int testScore = 0;

        // Each option yields a Q field of 1 or 0; e.g. option index 2 of question index 0 is Q1C.
        // testScore counts options matching the key, and correctQuestions counts questions whose
        // options all match. Questions at or above lastCompletedQuestion count as wrong, so
        // quitting while on question index 4 scores only indexes 0 to 3.
        for (int i = 0; i < userAnswers.Length; i++)
        {
            bool questionResult = true;
            for (int j = 0; j < userAnswers[i].Length; j++)
            {
                if (userAnswers[i][j])
                    data.AddField("Q" + (i + 1) + Enum.GetNames(typeof(AnswerLetters))[j], 1);
                else
                    data.AddField("Q" + (i + 1) + Enum.GetNames(typeof(AnswerLetters))[j], 0);

                if (i < lastCompletedQuestion)
                {
                    if (userAnswers[i][j] == correctAnswers[i][j])
                    {
                        testScore++;
                    }
                    else
                    {
                        questionResult = false;
                    }
                }
                else
                {
                    questionResult = false;
                }
            }
            if (questionResult)
            {
                correctQuestions++;
            }
        }
        data.AddField("CorrectQuestions", correctQuestions);
        data.AddField("TestScore", testScore);

        DBManager.saveData("KnowledgeTest", data);
        DBManager.sendData();
        testSent = true;

        return correctQuestions;
    }

    public void ShowMenu(MobileMenu menu)
    {
        if (currentMenu != null)
        {
            // Leaving a question screen with no option checked shows the BlockNext notice and
            // keeps the current screen. ChangeAnswer hides the notice again.
            if (currentMenu.name.StartsWith("Question"))
            {
                bool isChecked = false;
                for (int i = 0; i < userAnswers[lastCompletedQuestion].Length; i++)
                {
                    if (userAnswers[lastCompletedQuestion][i])
                        isChecked = true;
                }
                if (!isChecked)
                {
                    blockNext.SetActive(true);
                    return;
                }
            }
            currentMenu.IsOpen = false;
        }

        currentMenu = menu;

        if (currentMenu != null)
        {
            currentMenu.IsOpen = true;

            if (currentMenu.name.StartsWith("Question"))
            {
                // Question screens carry their number after an underscore, e.g. Question_3 sets
                // the index to 2.
                lastCompletedQuestion = int.Parse(currentMenu.name.Split('_')[1]) - 1;
            }

            if (currentMenu.name.Equals("Results"))
            {
                // 12 makes every question count in the scoring loop before the result is
                // submitted.
                lastCompletedQuestion = 12;
                int correctQuestions = CalculateAndSubmitResult();
                PlayerPrefs.SetInt("FirstTestCompleted", 1);
                PlayerPrefs.Save();
                // Integer percentage over the twelve questions, e.g. 7 correct gives 700 / 12 =
                // 58%.
                GameObject.Find("TestGUI/Results/Base/ResultText").GetComponent<Text>().text = ((correctQuestions * 100) / userAnswers.Length) + "% correct (" + correctQuestions + " out of " + userAnswers.Length + ")";
            }
        }
    }

    public void ChangeAnswer(int questionID)
    {
        blockNext.SetActive(false);

        // questionID packs the question index in the tens and the option index in the units, e.g.
        // 52 toggles option 2 of question index 5. The clicked toggle is taken from the
        // EventSystem's current selection so its sprite can be swapped.
        int section = questionID / 10;
        int question = questionID % 10;

        if (userAnswers[section][question])
        {
            EventSystem.current.currentSelectedGameObject.GetComponent<Image>().sprite = toggleDeactiveSprite;
            userAnswers[section][question] = false;
        }
        else
        {
            EventSystem.current.currentSelectedGameObject.GetComponent<Image>().sprite = toggleActiveSprite;
            userAnswers[section][question] = true;
        }
    }

    public void ResumeTest()
    {
        requestExit.SetActive(false);
    }
}
