// The knowledge test scene: scoring by the key, the block on an empty answer, the exit prompt and the stored record.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class KnowledgeTestTests
{
    /// <summary>
    /// One entry per question holds the zero-based indices of its right options, with 0 being A.
    /// Twelve questions in all.
    /// </summary>
    static readonly int[][] Key =
    {
        new[] { 1, 2, 3 }, new[] { 1 }, new[] { 3 }, new[] { 2 }, new[] { 2, 3 }, new[] { 4 },
        new[] { 1, 2 }, new[] { 4 }, new[] { 3 }, new[] { 1 }, new[] { 2, 3 }, new[] { 0, 2 }
    };

    /// <summary>
    /// Answers the first rightOnes questions with every option in the key. Each later question gets
    /// one wrong option: A, or B where A is right. For example, question 12's key {0, 2} leads to
    /// Answer_B.
    /// </summary>
    static void Answer(GameRun run, int rightOnes)
    {
        // Both Start buttons are clicked, so the same path serves the first run and the second
        // one.
        run.Do("click Canvas/TestGUI/RequestFirst/Base/Start", "click Canvas/TestGUI/RequestSecond/Base/Start");
        for (int q = 0; q < Key.Length; q++)
        {
            IEnumerable<int> options = q < rightOnes ? Key[q] : new[] { Key[q].Contains(0) ? 1 : 0 };
            // Turns the option index into its letter: 0 gives Answer_A and 3 gives Answer_D.
            foreach (int o in options) run.Do($"click Canvas/TestGUI/Question_{q + 1}/Base/Answer_{(char)('A' + o)}");
            run.Do($"click Canvas/TestGUI/Question_{q + 1}/Base/Next");
        }
    }
    static string Result() => GameObject.Find("TestGUI/Results/Base/ResultText").GetComponent<UnityEngine.UI.Text>().text;

    [Fact]
    public void AllRightScoresFullAndStoresTheRecordThenASecondRunIsThePostTest()
    {
        using var run = new GameRun("EG_Test");
        Answer(run, 12);
        Assert.Equal("100% correct (12 out of 12)", Result());
        Assert.Equal(1, PlayerPrefs.GetInt("FirstTestProposed"));
        Assert.Equal(1, PlayerPrefs.GetInt("FirstTestCompleted"));
        // Waits, because the test record shows up only some time after the results.
        run.Until(() => StarterTests.Records(run).Any(r => r.Contains("KnowledgeTest")));
        string record = StarterTests.Records(run).Single(r => r.Contains("KnowledgeTest"));
        Assert.Contains("\"PrePost\":0", record);
        // Question 1's key {1, 2, 3} includes B but not A, so Q1B is stored as 1 and Q1A as 0.
        Assert.Contains("\"Q1B\":1", record);
        Assert.Contains("\"Q1A\":0", record);
        Assert.Contains("\"CorrectQuestions\":12", record);
        run.Do("click Canvas/TestGUI/Results/Base/Exit");
        Assert.True(run.Printed("EG_Menu_Mobile"));

        // With FirstTestCompleted already stored, the second run is taken as the post-test:
        // SecondTestProposed is set and PrePost is stored as 1.
        run.Start("EG_Test");
        Answer(run, 7);
        // 7 of 12 is 58.3%, shown rounded down to 58%.
        Assert.Equal("58% correct (7 out of 12)", Result());
        Assert.Equal(1, PlayerPrefs.GetInt("SecondTestProposed"));
        run.Until(() => StarterTests.Records(run).Count(r => r.Contains("KnowledgeTest")) == 2);
        Assert.Contains("\"PrePost\":1", StarterTests.Records(run).Last(r => r.Contains("KnowledgeTest")));
    }

    [Fact]
    public void AnEmptyAnswerBlocksAndEscapeAsksBeforeLeaving()
    {
        using var run = new GameRun("EG_Test");
        // Presses Next on question 1 without picking any option.
        run.Do("click Canvas/TestGUI/RequestFirst/Base/Start", "click Canvas/TestGUI/Question_1/Base/Next");
        Assert.True(GameRun.Active("TestGUI/BlockNext"));
        Assert.True(GameObject.Find("TestGUI/Question_1").GetComponent<MobileMenu>().IsOpen);
        Assert.False(GameObject.Find("TestGUI/Question_2").GetComponent<MobileMenu>().IsOpen);

        run.Do("key Escape");
        Assert.True(GameRun.Active("TestGUI/Request_Exit"));
        // Resume only closes the exit prompt; the scene stays EG_Test.
        run.Do("click Canvas/TestGUI/Request_Exit/Resume");
        Assert.False(GameRun.Active("TestGUI/Request_Exit"));
        Assert.Equal("EG_Test", run.Scene);
    }
}
