// The animator controllers as data, as the project's controller assets would hold them: the person controller
// (passengers, the user and, starting on their feet, the crew) with every state and transition that the behaviours set
// and query, and the door, slide, oxygen mask and crash controllers. Lengths are plausible clip lengths in seconds.
using UnityEngine;

public static partial class Scenes
{
    static AnimatorController personController, crewController, doorController, slideController, maskController, crashController;

    // Seated and on the seat block at first (passengers and the user), or standing (crew: true).
    public static AnimatorController PersonController(bool crew = false)
    {
        if (crew ? crewController != null : personController != null) return crew ? crewController : personController;
        var c = new AnimatorController(crew ? "Crew" : "Person");
        c.Bool("Seated", !crew).Bool("OnSeatBlock", !crew).Float("Speed").Float("Direction").Float("BraceDistance").Int("IdleVariant");
        const string seated = "Seated.IdleSeatedStill", block = "OnSeatBlock.IdleOnSeatBlockStill", idle = "Locomotion.Idle";

        // Seated: the belt, life vest, oxygen mask, push and brace clips play from the seated idle and return to it.
        c.State(seated, 4f, true).Still();
        Clip(c, seated, "Seated.FastenSeatBelt", 1.2f, "FastenSeatBelt");
        Clip(c, seated, "Seated.UnfastenSeatBelt", 1.2f, "UnfastenSeatBelt");
        Clip(c, seated, "Seated.TakeAndWearLifeVest", 6f, "TakeAndWearLifeVest");
        Clip(c, seated, "Seated.TakeAndWearLifeVestNoHead", 6f, "TakeAndWearLifeVestNoHead");
        Clip(c, seated, "Seated.TryTakingLifeVest", 3f, "TryTakingLifeVest");
        Clip(c, seated, "Seated.InflateLifeVest", 2f, "InflateLifeVest");
        Clip(c, seated, "Seated.PushSeated", 1.5f, "PushLeft").Transition(seated, "Seated.PushSeated").WhenTrigger("PushRight");
        string prev = seated;
        foreach (var s in new[] { "TakeMask_PRE", "TakeMask_POST", "SlipMask_PRE", "SlipMask_POST", "Tighten_PRE", "Tighten_POST" })
        {
            c.State("Seated." + s, s == "TakeMask_PRE" ? 1.5f : 1f).Still();
            var t = c.Transition(prev, "Seated." + s);
            if (prev == seated) t.WhenTrigger("WearOxygenMask"); else t.AtEnd();
            prev = "Seated." + s;
        }
        c.Transition(prev, seated).AtEnd();
        c.State("Seated.KeepBracePosition", 2f, true).Still();
        c.Transition(seated, "Seated.KeepBracePosition").WhenBool("Brace", true).Duration(0.5f);
        c.Transition("Seated.KeepBracePosition", seated).WhenBool("Brace", false).Duration(0.5f);
        foreach (var ko in new[] { "03", "03M", "04", "04M", "05", "05M" }) c.State("Seated.IdleSeatedKO" + ko, 4f, true).Still();
        c.State("EvacGameSpecific.DeathFireSeated", 4f, true).Still();
        c.State("EvacGameSpecific.DeathFire", 4f, true).Still();
        c.State("Seated.StandUpOnSeatBlock", 1.5f).Still();
        c.Transition(seated, "Seated.StandUpOnSeatBlock").WhenBool("Seated", false).WhenBool("OnSeatBlock", true);
        c.Transition("Seated.StandUpOnSeatBlock", block).AtEnd();
        c.State("Seated.StandUpOnAisle", 1.5f).Still();
        c.Transition(seated, "Seated.StandUpOnAisle").WhenBool("Seated", false).WhenBool("OnSeatBlock", false);
        c.Transition("Seated.StandUpOnAisle", idle).AtEnd();

        // Standing on the seat block: sit down, side steps along the row (0.5 m a seat), steps onto the aisle
        // (the trigger with OnSeatBlock cleared), pushes, and the overwing exit opened and climbed through.
        c.State(block, 3f, true).Still();
        c.State("OnSeatBlock.SitDownOnSeatBlock", 1.5f).Still();
        c.Transition(block, "OnSeatBlock.SitDownOnSeatBlock").WhenBool("Seated", true);
        c.Transition("OnSeatBlock.SitDownOnSeatBlock", seated).AtEnd();
        foreach (var side in new[] { "Left", "Right" })
        {
            float sign = side == "Left" ? -1f : 1f;
            c.State("OnSeatBlock.SideStep" + side, 1f).Moves(new Vector3(sign * 0.5f, 0f, 0f)).Root(null, 0f);
            c.Transition(block, "OnSeatBlock.SideStep" + side).WhenTrigger("SideStep" + side).WhenBool("OnSeatBlock", true);
            c.Transition("OnSeatBlock.SideStep" + side, block).AtEnd();
            foreach (var facing in new[] { "FrontFacing", "BackFacing" })
            {
                bool back = facing == "BackFacing";
                // Onto the aisle; facing back, the person also turns round on the way.
                c.State("OnSeatBlock.StepOn" + side + "Aisle" + facing, 1.2f).Moves(new Vector3(sign * 0.42f, 0f, 0f)).Root(null, back ? 150f : 0f);
                c.Transition(block, "OnSeatBlock.StepOn" + side + "Aisle" + facing).WhenTrigger("SideStep" + side).WhenBool("OnSeatBlock", false).WhenBool("Backwards", back);
                c.Transition("OnSeatBlock.StepOn" + side + "Aisle" + facing, idle).AtEnd();
                // Onto the seat block from the aisle; facing back, the seats on the "Left" are on the right hand.
                c.State("OnSeatBlock.StepOn" + side + "SeatBlock" + facing, 1.2f).Moves(new Vector3((back ? -sign : sign) * 0.42f, 0f, 0f)).Root(null, back ? 150f : 0f);
                c.Transition(idle, "OnSeatBlock.StepOn" + side + "SeatBlock" + facing).WhenTrigger("SideStep" + side).WhenBool("OnSeatBlock", true).WhenBool("Backwards", back);
                c.Transition("OnSeatBlock.StepOn" + side + "SeatBlock" + facing, block).AtEnd();
            }
            Clip(c, block, "OnSeatBlock.OpenOverwingDoor" + side, 2.5f, "OpenOverwingDoor" + side);
            // Through the exit: 1.25 m out, onto the wing.
            c.State("OnSeatBlock.OverwingExit" + side, 2.5f).Moves(new Vector3(sign * 0.5f, 0f, 0f)).Root(null, 0f);
            c.Transition(block, "OnSeatBlock.OverwingExit" + side).WhenTrigger("OverwingExit" + side);
            c.Transition("OnSeatBlock.OverwingExit" + side, idle).AtEnd();
        }
        Clip(c, block, "OnSeatBlock.PushOnSeatBlock", 1.5f, "PushLeft").Transition(block, "OnSeatBlock.PushOnSeatBlock").WhenTrigger("PushRight");
        // Put off the seat block without a step (after the fire at an overwing exit, onto the aisle): standing there.
        c.Transition(block, idle).WhenBool("OnSeatBlock", false);

        // Standing on the aisle or outside: idle turns on the spot by Direction (degrees/s), walks move by Speed (m/s).
        c.State(idle, 3f, true).Root(0f, null);
        c.State("Locomotion.WalkRun", 1f, true);
        c.State("Locomotion.WalkBack", 1f, true);
        c.State("Locomotion.WalkBentDown", 1f, true);
        c.State("Locomotion.TurnOnSpot", 1f).Root(0f, null);
        c.State("Locomotion.SitDownOnAisle", 1.5f).Still();
        c.Transition(idle, "Locomotion.WalkBentDown").WhenBool("BentDown", true);
        c.Transition("Locomotion.WalkRun", "Locomotion.WalkBentDown").WhenBool("BentDown", true);
        c.Transition("Locomotion.WalkBentDown", idle).WhenBool("BentDown", false);
        c.Transition(idle, "Locomotion.SitDownOnAisle").WhenBool("Seated", true);
        c.Transition("Locomotion.SitDownOnAisle", seated).AtEnd();
        c.Transition(idle, block).WhenTrigger("OnSeatBlockNoStep");
        foreach (var clip in new[] { "JumpAndSlide:1.5", "ExitOnWings:2", "ExitOnRaft:2", "TrySeatingOnRaft:2", "HesitateAtExit:2", "InflateLifeVest:2",
                                     "LeanLeft:1.5", "LeanRight:1.5", "PushOnAisle:1.5:PushForward", "TakeLuggage:3", "OpenFloorLevelDoor:2",
                                     "CheckDoorBlockedByCarts:4:EGCheckDoorBlockedByCarts" })
        {
            var p = clip.Split(':');
            Clip(c, idle, "Locomotion." + p[0], float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture), p.Length > 2 ? p[2] : p[0]);
        }
        c.State("Locomotion.ExitOnWings", 2f).Moves(new Vector3(0f, 0f, 0.75f));
        c.State("Locomotion.ExitOnRaft", 2f).Moves(new Vector3(0f, 0f, 0.5f));
        // The user steps out while still walking up to the door.
        foreach (var exit in new[] { "ExitOnWings", "ExitOnRaft" }) c.Transition("Locomotion.WalkRun", "Locomotion." + exit).WhenTrigger(exit);
        c.Transition(idle, "Locomotion.TurnOnSpot").WhenGreater("Direction", 40f).WhenLess("Speed", 0.1f);
        c.Transition(idle, "Locomotion.TurnOnSpot").WhenLess("Direction", -40f).WhenLess("Speed", 0.1f);
        c.Transition("Locomotion.TurnOnSpot", idle).AtEnd();
        c.Transition(idle, "Locomotion.WalkRun").WhenGreater("Speed", 0.1f);
        c.Transition("Locomotion.WalkRun", idle).WhenLess("Speed", 0.1f);
        c.Transition(idle, "Locomotion.WalkBack").WhenLess("Speed", -0.1f);
        c.Transition("Locomotion.WalkBack", idle).WhenGreater("Speed", -0.1f);
        // Poses held while a bool is set.
        foreach (var b in new[] { "Desperate", "IdleWithLifeVest", "EGOCalmDown", "EGORedirect", "EGOPointOppositeExit", "BlockedExit", "StandBack" })
        {
            c.State("Locomotion." + b, 2f, true).Root(0f, null);
            c.Transition(idle, "Locomotion." + b).WhenBool(b, true);
            c.Transition("Locomotion." + b, idle).WhenBool(b, false);
        }
        // The user's mishaps, from anywhere; the crew's gestures, played by name.
        foreach (var t in new[] { "EGOBump", "EGOSmoke", "EGOFire", "EGOSlip", "EGODrown" })
        {
            c.State("EvacGameSpecific." + t, 2f).Still();
            c.AnyTransition("EvacGameSpecific." + t).WhenTrigger(t);
            c.Transition("EvacGameSpecific." + t, idle).AtEnd();
        }
        foreach (var g in new[] { "GoLeft", "GoRight", "GoRightSlow", "Point_Still" })
        {
            c.State("CrewSpecific." + g, 2f).Root(0f, null);
            c.Transition("CrewSpecific." + g, idle).AtEnd();
        }
        c.Default(crew ? idle : seated);
        return crew ? crewController = c : personController = c;
    }

    // A clip played from a state on a trigger, back to that state at its end.
    static AnimatorController Clip(AnimatorController c, string from, string state, float length, string trigger)
    {
        c.State(state, length).Still();
        c.Transition(from, state).WhenTrigger(trigger);
        c.Transition(state, from).AtEnd();
        return c;
    }

    // Doors (and overwing hatches): "Opened" swings the door open, cleared it closes.
    public static AnimatorController DoorController()
    {
        if (doorController != null) return doorController;
        var c = new AnimatorController("Door");
        c.State("Closed", 1f, true); c.State("Opening", 2f); c.State("Opened", 1f, true); c.State("Closing", 2f);
        c.Transition("Closed", "Opening").WhenBool("Opened", true);
        c.Transition("Opening", "Opened").AtEnd();
        c.Transition("Opened", "Closing").WhenBool("Opened", false);
        c.Transition("Closing", "Closed").AtEnd();
        return doorController = c.Default("Closed");
    }

    // Slides and the wing slides' first stage: StartDeploy unfolds and inflates them in 3 s.
    public static AnimatorController SlideController()
    {
        if (slideController != null) return slideController;
        var c = new AnimatorController("Slide");
        c.State("Folded", 1f, true); c.State("Deploying", 3f); c.State("SlideFullyDeployed", 1f, true);
        c.Transition("Folded", "Deploying").WhenTrigger("StartDeploy");
        c.Transition("Deploying", "SlideFullyDeployed").AtEnd();
        return slideController = c.Default("Folded");
    }

    // Oxygen masks: "Down" drops them from the panel.
    public static AnimatorController OxygenMaskController()
    {
        if (maskController != null) return maskController;
        var c = new AnimatorController("OxygenMask");
        c.State("Stowed", 1f, true); c.State("Falling", 1f); c.State("Down", 1f, true);
        c.Transition("Stowed", "Falling").WhenBool("Down", true);
        c.Transition("Falling", "Down").AtEnd();
        return maskController = c.Default("Stowed");
    }

    // Aircraft parts that break on impact (fuselage sections, engines): "Crashed".
    public static AnimatorController CrashController()
    {
        if (crashController != null) return crashController;
        var c = new AnimatorController("Crash");
        c.State("Intact", 1f, true); c.State("Crashed", 2f, false);
        c.Transition("Intact", "Crashed").WhenBool("Crashed", true);
        c.Transition("Crashed", "Intact").WhenBool("Crashed", false);
        return crashController = c.Default("Intact");
    }
}
