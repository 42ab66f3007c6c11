// The older desktop flow: the scenario picker (DesktopStart, LevelSelectionMenu's IMGUI) and the aircraft scene that the
// desktop scenario names (A320_0: the A320 cabin, SimulationManager with its inspector values, UserStartMenu, the cameras).
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

public static partial class Scenes
{
    static void RegisterDesktop()
    {
        Engine.RegisterScene("DesktopStart", DesktopStart);
        Engine.RegisterScene("A320_0", () => DesktopAircraft("A320", "A320_RunwayExcursion"));
    }

    // The IMGUI skin: LevelSelectionMenu draws its grids with customStyles[3] and its Start button with [1], the overview
    // camera's button takes [0].
    static GUISkin DesktopSkin()
    {
        var skin = new GUISkin { name = "DesktopSkin" };
        skin.customStyles = new[] { "OverviewButton", "StartButton", "Title", "Grid" }.Select(n => new GUIStyle { name = n }).ToArray();
        return skin;
    }

    static void DesktopStart()
    {
        var camera = Obj("MenuCamera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Obj("LevelSelectionMenu").AddComponent<LevelSelectionMenu>().guiSkin = DesktopSkin();
    }

    // Started from the picker, SimulationManager takes its choices; started alone (--scene), it plays scenario in Auto mode.
    static void DesktopAircraft(string model, string scenario)
    {
        var skin = DesktopSkin();
        // First in the scene, so that its Start (which seats the user) runs before UserStartMenu's.
        var sim = Obj("SimulationManager").AddComponent<SimulationManager>();
        var cabin = BuildCabin(model);
        sim.scenarioName = scenario;
        sim.guiSkin = skin;
        sim.passengerModels = cabin.passengerModels;
        sim.passengerModelExpectedFrequencies = cabin.passengerFrequencies;
        sim.crewModels = cabin.crewModels;
        sim.noAnimDistance = 20f;
        sim.oxygenMaskList = cabin.masks;
        sim.userCamera = cabin.userCamera.GetComponent<Camera>();

        // The auto camera over the cabin (which the scenario shakes), the overview camera and its places, and the pair of
        // monitoring cameras that DoubleCameraManager lays out and moves with the Horizontal and Vertical axes.
        var auto = At("ApplicationCamera", null, cabin.Floor(0f, 4f) + Vector3.up * 3f, 180f);
        auto.tag = "MainCamera";
        sim.applicationCameraForCamLib = auto.gameObject.AddComponent<Camera>();
        var overview = Obj("OverviewCamera");
        sim.overviewCamera = overview.AddComponent<Camera>();
        sim.overviewCamera.enabled = false;
        var controller = overview.AddComponent<OverviewCameraController>();
        controller.myGuiSkin = skin;
        controller.applicationCameraForCamLibTransform = auto;
        float wing = cabin.rowZ.Values.Average();
        controller.overWingsCameraPlaceholder = At("OverWingsCameraPlaceholder", cabin.plane, new Vector3(-6f, CabinFloor + 4f, wing), 90f);
        controller.wingsToFrontCameraPlaceholder = At("WingsToFrontCameraPlaceholder", cabin.plane, new Vector3(-8f, CabinFloor + 1f, wing), 20f);
        controller.wingsToBackCameraPlaceholder = At("WingsToBackCameraPlaceholder", cabin.plane, new Vector3(-8f, CabinFloor + 1f, wing), 160f);
        At("FrontDoorCamera", null, cabin.Floor(0f, cabin.front - 1f) + Vector3.up * 1.7f, 180f).gameObject.AddComponent<Camera>();
        // TopCamera looks straight down, its local Y forwards, over the cabin inside the z range (-10, 10) that DoubleCameraManager keeps it in.
        var top = At("TopCamera", null, cabin.Floor(0f, -5f) + Vector3.up * 20f, 0f);
        top.rotation = Quaternion.Euler(90f, 0f, 0f);
        top.gameObject.AddComponent<Camera>();
        Obj("DoubleCameraManager").AddComponent<DoubleCameraManager>();

        Obj("UserStartMenu").AddComponent<UserStartMenu>().guiSkin = skin;
        // What UserControls finds on Awake and switches while the user acts; the desktop has no mobile controls to show.
        var gui = Ui("PausePanel", Canvas());
        Ui("PauseButton", gui);
        Ui("MoveStick", gui.parent);
        Ui("MoveStickArea", gui.parent);
    }
}
