// The parts every evacuation level shares (levels 1-4; the tutorial takes the logger, the canvas and the sounds): "Logger",
// the level's manager with its game-over manager, the user's controls on MaleUser with their sprites, the Canvas (move and
// look sticks, behaviour buttons, pause menu, fade, game-over message, blood, subtitles), "2DSoundEvent" and the camera shake.
// A level builds the cabin (Aircraft.cs BuildCabin), then EvacuationLevel<itsManager>(cabin, scenario), then its own objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using ElevaidEnums;

public static partial class Scenes
{
    // The shared parts of an evacuation level around its cabin: returns the level's manager, T, with its inspector fields
    // set (scenario, active first-person camera, from the beginning, models, game-over manager); the level adds its own.
    public static T EvacuationLevel<T>(Cabin cabin, string scenarioName) where T : SimulationManagerForEvacGame
    {
        LevelLogger();
        var user = cabin.user.gameObject;
        // The mobile user has neither the desktop controls nor the key look.
        foreach (var old in user.GetComponents<UserControls>()) UnityEngine.Object.DestroyImmediate(old);
        if (user.GetComponent<KeyLook>()) UnityEngine.Object.DestroyImmediate(user.GetComponent<KeyLook>());
        var controls = user.AddComponent<EvacGameUserControlsNew>();
        controls.enabled = false;   // the manager's first frame enables it (StartSimulation)
        BlankSprites(controls);
        LevelCanvas(controls.BehaviorButtonClicked);
        LevelSounds();
        var camera = cabin.userCamera.GetComponent<Camera>();
        camera.gameObject.AddComponent<ShakeCamera>();

        var manager = Obj("SimulationManager").AddComponent<T>();
        manager.scenarioName = scenarioName;
        manager.isNonFearful = Options.NonFearful;
        manager.cameraAndControlMode = CameraAndControlMode.First_Person_Active;
        manager.flightPhasesToSimulate = FlightPhasesToSimulate.FromBeginning;
        manager.userCamera = camera;
        manager.noAnimDistance = 4f;
        manager.passengerModels = cabin.passengerModels;
        manager.passengerModelExpectedFrequencies = cabin.passengerFrequencies;
        manager.crewModels = cabin.crewModels;
        manager.oxygenMaskList = cabin.masks;
        manager.gameOverManager = Obj("GameOverManager").AddComponent<EvacGameErrorManager>();
        Engine.RegisterPrefab("Prefabs/GameOverFire", GameOverFire);
        return manager;
    }

    // "Logger": the session's log and score, which outlives the level (the debriefing and the menu read it).
    public static EvacGameLogger LevelLogger()
    {
        return Obj("Logger").AddComponent<EvacGameLogger>();
    }

    // The inspector sprites of the controls (each Sprite field), as blank placeholders named after the field.
    public static void BlankSprites(MonoBehaviour controls)
    {
        foreach (var f in controls.GetType().GetFields().Where(f => f.FieldType == typeof(Sprite)))
            f.SetValue(controls, new Sprite { name = f.Name.Replace("Texture", "") });
    }

    // "2DSoundEvent": the 2D voice of the cabin's announcements and advice.
    public static AudioSource LevelSounds()
    {
        var sound = Obj("2DSoundEvent").AddComponent<AudioSource>();
        sound.spatialBlend = 0f;
        sound.playOnAwake = false;
        return sound;
    }

    // The level's Canvas: MoveStick (Horizontal/Vertical) and MoveStickArea (HorizontalR/VerticalR) joysticks shown by
    // MobileUIEnabler, BehaviorPanel/PanelWithBehaviorButtons/BehaviorButton1-9 (each with Text and Image) calling
    // behaviorButton(0-8), PausePanel, FadePanel (black at the start), MessageTextPanel, BloodPanel and SubtitleText.
    public static Transform LevelCanvas(Action<int> behaviorButton)
    {
        var canvas = Canvas();
        Stick(canvas, "MoveStick", "Horizontal", "Vertical");
        Stick(canvas, "MoveStickArea", "HorizontalR", "VerticalR");

        var buttons = Ui("PanelWithBehaviorButtons", Ui("BehaviorPanel", canvas));
        for (int i = 0; i < 9; i++)
        {
            int n = i;
            var button = Button(buttons, "BehaviorButton" + (i + 1), () => behaviorButton(n)).transform;
            Label(button, "Text");
            Picture(button, "Image");
        }

        var pause = Ui("PausePanel", canvas);
        var panel = pause.gameObject.AddComponent<PausePanel>();
        Button(pause, "PauseButton", panel.PauseGame);
        var menu = Ui("PauseMenu", pause);
        Button(menu, "Resume", panel.ResumeGame);
        Button(menu, "Exit", panel.ExitToMenu);
        var settings = Ui("Controls", menu);
        var slider = Ui("Slider", settings).gameObject.AddComponent<Slider>();
        slider.maxValue = 100;
        slider.wholeNumbers = true;
        slider.onValueChanged.AddListener(v => panel.SetSensitivity());
        Label(settings, "Perc", "50%");
        Button(settings, "Toggle_X", panel.SetInvertHAxis);
        Button(settings, "Toggle_Y", panel.SetInvertVAxis);
        var subtitles = Ui("Subtitles", menu);
        Button(subtitles, "Toggle_Enabled", () => panel.SetSubtitles(1));
        Button(subtitles, "Toggle_Disabled", () => panel.SetSubtitles(0));

        var fade = Picture(canvas, "FadePanel");
        fade.color = Color.black;
        fade.gameObject.AddComponent<FadeInOut>();
        var message = Picture(canvas, "MessageTextPanel").transform;
        Label(message, "GameOverText");
        Picture(message, "Image");
        Label(message, "TouchToContinue", "Touch to continue");
        Picture(canvas, "BloodPanel").color = new Color(1f, 1f, 1f, 0f);
        Label(canvas, "SubtitleText").gameObject.AddComponent<SubtitleManager>();
        return canvas;
    }

    static void Stick(Transform canvas, string name, string horizontal, string vertical)
    {
        var go = Picture(canvas, name).gameObject;
        var stick = go.AddComponent<Joystick>();
        stick.horizontalAxisName = horizontal;
        stick.verticalAxisName = vertical;
        go.AddComponent<MobileUIEnabler>();
    }

    // A solid top on each wing ("LeftWing", "RightWing"), for the user who walks out on it under physics to its slide.
    public static void WingSurfaces()
    {
        foreach (var name in new[] { "LeftWing", "RightWing" })
        {
            var wing = GameObject.Find(name);
            var top = wing.GetComponent<MeshRenderer>().bounds;
            var box = Obj("Surface", wing.transform).AddComponent<BoxCollider>();
            box.center = wing.transform.InverseTransformPoint(top.center);
            box.size = top.size;
        }
    }

    // Strips 3 m wide just off each wing's leading and trailing edges and its tip, as high as a person from the wing's top,
    // that note the user stepping off it (fatal before the slide). The trailing edge is left open from slideFrom to slideTo
    // metres out from the plane's centre line, where the slide goes down.
    public static RedirectCollider[] WingEdges(Transform zones, float halfWidth, float slideFrom = 0f, float slideTo = 0f)
    {
        var edges = new List<RedirectCollider>();
        foreach (var side in new[] { "Left", "Right" })
        {
            var wing = GameObject.Find(side + "Wing").GetComponent<MeshRenderer>().bounds;
            float sign = side == "Left" ? -1f : 1f, tip = Mathf.Abs(wing.center.x) + wing.extents.x, y = wing.max.y + 1f;
            void Edge(string name, float from, float to, float zFrom, float zTo)
            {
                if (to > from) edges.Add(Zone<RedirectCollider>(side + "Wing" + name, zones, new Vector3(sign * (from + to) / 2, y, (zFrom + zTo) / 2), new Vector3(to - from, 2f, zTo - zFrom)));
            }
            float wall = halfWidth + 0.1f;   // the cabin wall's outer face
            Edge("LeadingEdge", wall, tip + 3f, wing.max.z, wing.max.z + 3f);
            Edge("Tip", tip, tip + 3f, wing.min.z, wing.max.z);
            Edge("TrailingEdge", wall, slideTo > slideFrom ? slideFrom : tip + 3f, wing.min.z - 3f, wing.min.z);
            Edge("TrailingEdgeOut", slideTo, tip + 3f, wing.min.z - 3f, wing.min.z);
        }
        return edges.ToArray();
    }

    // A trigger box with T (a RedirectCollider, a CallToHeadCollider...) that notes the user inside it.
    public static T Zone<T>(string name, Transform parent, Vector3 center, Vector3 size) where T : Component
    {
        var go = Obj(name, parent);
        go.transform.position = center;
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
        return go.AddComponent<T>();
    }

    // Plain visible parts that a level's manager finds by name and switches on or off (gear, engines, wreckage, lights).
    public static Transform[] Props(Transform parent, Vector3 position, params string[] names)
    {
        return names.Select(n => At(n, parent, position, 0f)).Select(t => { t.gameObject.AddComponent<MeshRenderer>(); return t; }).ToArray();
    }

    // Prefabs/GameOverFire: the flames that burn the user in a fire game over.
    static GameObject GameOverFire()
    {
        var go = Obj("GameOverFire");
        go.AddComponent<Fire>();
        return go;
    }
}
