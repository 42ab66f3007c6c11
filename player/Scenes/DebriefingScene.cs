// The debriefing scene (EG_Debriefing_Mobile): EvacGameDebriefingMobile on "GUI" with its music, the error page, the score
// page with the trophy's animator, the rating panel and the fade. It reads the Logger that the completed level left behind.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Builds three pages under one "GUI" canvas, each with its content under a "Base" node. Every
    /// button is wired to the EvacGameDebriefingMobile added here, so Forward on any page calls the
    /// same ForwardPressed.
    /// </summary>
    static void Debriefing()
    {
        var gui = Canvas("GUI");
        var debriefing = gui.gameObject.AddComponent<EvacGameDebriefingMobile>();
        var music = gui.gameObject.AddComponent<AudioSource>();
        music.clip = AudioClip.CreateBlank("DebriefingMusic");
        // The source is not played on awake: it stays silent until something starts it, and then
        // loops.
        music.playOnAwake = false;
        music.loop = true;

        var errors = Ui("Base", Ui("ErrorDebriefing", gui));
        Label(errors, "PenaltyTime");
        Label(errors, "EvacuationTime");
        // The error rows sit three levels down, Scroll, Viewport and Content, beneath the page's
        // Base.
        var content = Ui("Content", Ui("Viewport", Ui("Scroll", errors)));
        Label(content, "ErrorDescriptionText");
        Label(content, "ErrorMultiplierText");
        Label(content, "ErrorPenaltyText");
        Button(errors, "ForwardButton", debriefing.ForwardPressed);
        Button(errors, "ReplayButton", debriefing.Replay);

        var score = Ui("Base", Ui("ScoreDebriefing", gui));
        Label(score, "TimeScore");
        var trophy = Picture(score, "Trophy").gameObject.AddComponent<Animator>();
        // One bool drives the trophy: setting Trophy true moves NoTrophy to TrophyShown. No
        // transition leads back, so the badge stays shown once it is set.
        var controller = new AnimatorController("ScoreDebriefing").Bool("Trophy");
        controller.State("NoTrophy", 1f, loop: true);
        controller.State("TrophyShown", 3.5f, loop: true);
        controller.Transition("NoTrophy", "TrophyShown").WhenBool("Trophy", true);
        controller.Default("NoTrophy");
        trophy.runtimeAnimatorController = controller;
        // The debriefing component is handed the trophy's animator, which carries the controller
        // built above.
        debriefing.scoreAnimator = trophy;
        Label(score, "TrophyLabelNone", "No badge");
        Button(score, "ForwardButton", debriefing.ForwardPressed);
        Button(score, "ReplayButton", debriefing.Replay);

        var rating = Ui("Base", Ui("Rating", gui));
        Label(rating, "RatingText", "Do you like the game?");
        Button(rating, "RateButton", debriefing.OpenStore);
        Button(rating, "FeedbackButton", debriefing.SendFeedback);
        Button(rating, "ForwardButton", debriefing.ForwardPressed);

        var fade = Picture(gui, "FadePanel");
        fade.color = Color.black;
        fade.gameObject.AddComponent<FadeInOut>();
    }
}
