// Level 0, the boarding tutorial (EG00_Tutorial_A320): the A320 cabin, boarded through the jet bridge at door 1L, with
// BoardingTutorialUserControlsA320 on MaleUser and what it finds: "Flight Assistant 1" in the front galley, the aisle and
// luggage markers beside row 19 (seats D19, E19, F19), the bag on the shelf above D19, the ambient and tunnel sounds, the
// Logger, the level canvas (sticks, behaviour buttons, pause menu, fade) with the tutorial's title panel and hints.
// No scenario runs: a disabled SimulationManager only holds the subtitle setting that the pause menu's resume writes.
using UnityEngine;

public static partial class Scenes
{
    static void TutorialLevel()
    {
        var cabin = BuildCabin("A320");
        float w = cabin.halfWidth, door = cabin.doorZ[1], row = cabin.rowZ[19];
        var user = cabin.user.gameObject;
        foreach (var old in user.GetComponents<UserControls>()) Object.DestroyImmediate(old);
        Object.DestroyImmediate(user.GetComponent<KeyLook>());
        var controls = user.AddComponent<BoardingTutorialUserControlsA320>();
        BlankSprites(controls);
        cabin.userCamera.GetComponent<Camera>().enabled = true;
        // The user starts in the jet bridge, facing the door (yaw 90), which stands open for boarding; its floor carries the user up to the cabin's.
        Object.DestroyImmediate(GameObject.Find("Walls/Leaf1L"));
        Place(user, cabin.Floor(-(w + 5f), door), 90f);
        var bridge = Obj("JetBridge");
        var floor = bridge.AddComponent<BoxCollider>();
        floor.center = cabin.Floor(-(w + 3.5f), door) + Vector3.down * 0.07f;
        floor.size = new Vector3(7.2f, 0.1f, 2f);

        // The crew member who welcomes the user in the front galley, across from the door.
        var crew = (GameObject)Object.Instantiate(cabin.crewModels[0], cabin.characters);
        crew.name = "Flight Assistant 1";
        Place(crew, cabin.Floor(w - 1.05f, door), -90f);

        // The markers beside the user's row (D19 on the aisle, F19 at the window) and the bag's place above D19.
        At("SeatPlaceholderOnAisle", cabin.plane, cabin.Floor(0f, row), 180f);
        At("LuggagePlaceholderOnAisle", cabin.plane, cabin.Floor(0f, row), 90f);
        Obj("LuggageOnShelf", GameObject.Find("OverheadBins/OverheadBin_D19").transform).AddComponent<MeshRenderer>();

        foreach (var (name, position) in new[] { ("InsidePlaneSoundFront", cabin.Floor(0f, door)), ("InsidePlaneSoundMid", cabin.Floor(0f, row)),
                                                  ("TunnelSound", cabin.Floor(-(w + 3.5f), door)), ("TunnelSoundSlow", cabin.Floor(-(w + 1f), door)) })
            At(name, bridge.transform, position + Vector3.up * 2f, 0f).gameObject.AddComponent<AudioSource>().clip = AudioClip.CreateBlank(name);

        LevelLogger();
        var canvas = LevelCanvas(controls.BehaviorButtonClicked);
        var title = Picture(canvas, "TutorialTitlePanel").transform;
        title.gameObject.AddComponent<Animator>().runtimeAnimatorController = TitleController();
        Label(title, "TutorialTitleText");
        foreach (var hint in new[] { "Swipe", "Touch", "Move", "Step" }) Picture(canvas, hint);
        Obj("SimulationManager").AddComponent<SimulationManager>().enabled = false;
    }

    // The title panel slides in while "IsIn" is set and out when it is cleared.
    static AnimatorController TitleController()
    {
        var c = new AnimatorController("TutorialTitle");
        c.Bool("IsIn");
        c.State("Out", 0.8f, true); c.State("In", 0.8f, true);
        c.Transition("Out", "In").WhenBool("IsIn", true);
        c.Transition("In", "Out").WhenBool("IsIn", false);
        return c.Default("Out");
    }
}
