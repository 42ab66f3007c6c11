// The knowledge test scene (EG_Test): EGKnowledgeTestManager with its twelve question panels and the results.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Number of answer buttons for each question; its length (12) sets the question count, and the
    /// results panel takes index 12.
    /// </summary>
    static readonly int[] optionsPerQuestion = { 5, 4, 5, 6, 6, 6, 5, 5, 5, 5, 5, 5 };

    static void KnowledgeTest()
    {
        var manager = Obj("TestManager").AddComponent<EGKnowledgeTestManager>();
        var gui = Ui("TestGUI", Canvas());
        var panels = new MobileMenu[optionsPerQuestion.Length + 1];
        // Panels are built from last to first so each question's Next button can capture the panel
        // after it, already built.
        for (int q = optionsPerQuestion.Length; q >= 0; q--)
        {
            var panel = Ui(q == optionsPerQuestion.Length ? "Results" : "Question_" + (q + 1), gui);
            panels[q] = Menu(panel);
            var basePanel = Ui("Base", panel);
            if (q == optionsPerQuestion.Length)
            {
                Label(basePanel, "ResultText");
                Button(basePanel, "Exit", manager.QuitTest);
                continue;
            }
            Label(basePanel, "QuestionText", "Question " + (q + 1));
            for (int o = 0; o < optionsPerQuestion[q]; o++)
            {
                // Answer id is 10 × question index + option, e.g. q=2, o=2 (question 3, answer C)
                // gives 22; no question has ten options.
                int id = 10 * q + o;
                // The lambda captures the per-iteration copy id, not the shared loop variable o.
                Button(basePanel, "Answer_" + (char)('A' + o), () => manager.ChangeAnswer(id));
            }
            // For the last question (q=11) this is the Results panel.
            var next = panels[q + 1];
            Button(basePanel, "Next", () => manager.ShowMenu(next));
        }
        var first = panels[0];
        // Both request screens start the test at question 1.
        manager.requestFirst = Menu(Request(gui, "RequestFirst", () => manager.ShowMenu(first)));
        manager.requestSecond = Menu(Request(gui, "RequestSecond", () => manager.ShowMenu(first)));
        Label(Ui("BlockNext", gui), "Text", "Tick at least one answer.");
        var exit = Ui("Request_Exit", gui);
        Button(exit, "Resume", manager.ResumeTest);
        Button(exit, "Quit", manager.QuitTest);
        Button(gui, "ExitButton", manager.QuitTest);
    }

    /// <summary>
    /// Wraps a Start button in a Base child and returns the outer panel, which the caller makes a
    /// menu.
    /// </summary>
    static Transform Request(Transform gui, string name, System.Action start)
    {
        var panel = Ui(name, gui);
        Button(Ui("Base", panel), "Start", start);
        return panel;
    }

    // A menu panel starts closed, as the scene holds it; its manager opens it.
    static MobileMenu Menu(Transform panel) { return panel.gameObject.AddComponent<MobileMenu>(); }
}
