// The scenes and prefabs the player builds in code, as Unity's scene and prefab files would hold them:
// the objects, components and inspector values that the scripts look up, under the names they use.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class Scenes
{
    public static Options Options = new Options();
    public const string First = "EG_Starter_Mobile";

    // What a run that starts in a later scene would have brought from the first scene (the objects that survive loads).
    public static void LeftByFirstScene()
    {
        UnityEngine.Object.Instantiate(Resources.Load("DBManager"));
        Obj("SocialWrapper").AddComponent<SocialWrapper>();
    }

    public static void RegisterAll()
    {
        Engine.RegisterScene(First, Starter);
        Engine.RegisterScene("EG_Test", KnowledgeTest);
        Engine.RegisterScene("EG_Menu_Mobile", MainMenu);
        Engine.RegisterScene("EG_Debriefing_Mobile", Debriefing);
        Engine.RegisterScene("EG00_Tutorial_A320", TutorialLevel);
        Engine.RegisterScene("EG01_Overrun_777", OverrunLevel);
        Engine.RegisterScene("EG02_UnplannedDitching_A320", DitchingLevel);
        Engine.RegisterScene("EG03_AFatalEncounter", FatalEncounterLevel);
        Engine.RegisterScene("EG04_Survivor", SurvivorLevel);
        Engine.RegisterPrefab("DBManager", DBManagerPrefab);
        RegisterDesktop();
        // The project's layer collision matrix: "Ignore Raycast" holds the other people's solid bodies, which meet the user alone.
        for (int layer = 0; layer < 32; layer++)
            if (layer != LayerMask.NameToLayer("Player")) Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), layer);
    }

    // ---- the first scene: terms and device profile ----
    static void Starter()
    {
        var starter = Obj("Starter").AddComponent<EvacGameStarterMobile>();
        Obj("SocialWrapper").AddComponent<SocialWrapper>();
        var gui = Ui("StarterGUI", Canvas());
        Label(gui, "TermsText", "By playing you accept the terms of use.");
        Button(gui, "AcceptButton", starter.AcceptTerms);
    }

    static GameObject DBManagerPrefab()
    {
        var go = Obj("DBManager");
        go.AddComponent<DBManager>().serverUrl = Options.Server;
        go.AddComponent<DoOnMainThread>();
        go.AddComponent<RecordPrinter>();
        return go;
    }

    // Prints how many records logData.db holds each time DBManager's threads save one or empty the file after an upload.
    class RecordPrinter : MonoBehaviour
    {
        long length = -1;
        void Update()
        {
            var file = new System.IO.FileInfo(Application.persistentDataPath + "/logData.db");
            long now = file.Exists ? file.Length : 0;
            if (now == length || !file.Exists) return;
            length = now;
            using var reader = new System.IO.StreamReader(new System.IO.FileStream(file.FullName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite));
            int lines = 0;
            while (reader.ReadLine() != null) lines++;
            Engine.Out("[records] " + lines + " in logData.db");
        }
    }

    // ---- building blocks ----
    public static GameObject Obj(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }
    public static Transform Canvas(string name = "Canvas")
    {
        var es = Obj("EventSystem");
        es.AddComponent<EventSystem>();
        var c = new GameObject(name, typeof(RectTransform));
        c.AddComponent<Canvas>();
        return c.transform;
    }
    public static Transform Ui(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go.transform;
    }
    public static Text Label(Transform parent, string name, string text = "")
    {
        var t = Ui(name, parent).gameObject.AddComponent<Text>();
        UiInput.Preset(t, text);
        return t;
    }
    public static Image Picture(Transform parent, string name, bool active = true)
    {
        return Ui(name, parent, active).gameObject.AddComponent<Image>();
    }
    public static Button Button(Transform parent, string name, Action onClick, bool active = true)
    {
        var go = Ui(name, parent, active).gameObject;
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        b.onClick.AddListener(() => onClick());
        return b;
    }
    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
}
