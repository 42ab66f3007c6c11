// The player: does the Unity player's part for the game's scripts. It registers the scenes and prefabs (built in code),
// starts the first scene, runs frames and reads one input command a line from standard input.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using UnityStandardAssets.CrossPlatformInput;

public static class Program
{
    public static int Main(string[] args)
    {
        // Parse returns null for an unknown option or for a value option with nothing after it,
        // which ends the run here with exit code 2.
        var options = Options.Parse(args);
        if (options == null)
        {
            Console.Error.WriteLine("usage: player [--data DIR] [--scene NAME] [--server URL] [--refuse-sign-in] [--non-fearful] [--language English|Italian]");
            return 2;
        }
        Start(options);
        string line;
        // The loop ends at end of input or once a quit is requested; the result of Command is not
        // used here, as QuitRequested is checked directly.
        while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
            Command(line);
        // When input runs out without a quit, the engine runs once more with 1, just as a "wait 1"
        // line would.
        if (!Engine.QuitRequested) Engine.Run(1f);
        return 0;
    }

    // Starts the game afresh on the options' data directory, in their scene.
    public static void Start(Options options)
    {
        // Scenes.Options must be set before RegisterAll, so that the registered scenes can read
        // the options.
        Scenes.Options = options;
        Engine.Reset(Path.GetFullPath(options.DataDir));
        Application.systemLanguage = options.Language;
        GooglePlayGames.PlayGamesPlatform.RefuseSignIn = options.RefuseSignIn;
        Scenes.RegisterAll();
        // Any scene other than the first gets what the first scene leaves behind, built before it
        // loads.
        if (options.Scene != Scenes.First) Engine.Build(Scenes.LeftByFirstScene);
        Engine.LoadScene(options.Scene);
        Engine.Step();
        Engine.Step();
    }

    // Runs one input line; unknown input is reported plainly. Returns false once the player quits.
    public static bool Command(string line)
    {
        // The line is split only at its first space, so the argument keeps its inner spaces; for
        // example, "slider Volume Bar 0.5" gives the name "Volume Bar".
        string[] p = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with "#" are skipped, and the engine does not step for
        // them.
        if (p.Length == 0 || p[0].StartsWith("#")) return true;
        string arg = p.Length > 1 ? p[1].Trim() : "";
        string[] nums = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (p[0])
        {
            case "wait": Engine.Run(F(arg)); return !Engine.QuitRequested;
            case "click": UiInput.Click(arg); break;
            // Besides the UI tap, an active object found under that name is also touched at its
            // world position.
            case "tap": { UiInput.Tap(arg); var go = GameObject.Find(arg); if (go && go.activeInHierarchy) PlayerInput.Touch(go.transform.position, go.transform.position, 0); break; }
            // The value is taken after the last space in the argument, so the name before it may
            // contain spaces.
            case "slider": { int i = arg.LastIndexOf(' '); UiInput.SetSlider(arg.Substring(0, i), F(arg.Substring(i + 1))); break; }
            case "gui": UiInput.Gui(arg); break;
            case "key":
                // The key name is matched to KeyCode without regard to case.
                if (Enum.TryParse(arg, true, out KeyCode key)) PlayerInput.KeyDown(key);
                else Engine.Out("[player] no key " + arg);
                break;
            case "axis":
                { int i = arg.LastIndexOf(' '); CrossPlatformInputManager.SetAxis(arg.Substring(0, i), F(arg.Substring(i + 1))); PlayerInput.SetAxis(arg.Substring(0, i), F(arg.Substring(i + 1))); break; }
            case "mouse": PlayerInput.Mouse(int.Parse(nums[0]), nums[1] == "down"); break;
            // A touch starts and ends at the same point, with 0 as its last argument.
            case "touch": PlayerInput.Touch(V(nums, 0), V(nums, 0), 0); break;
            // The last argument is a duration turned into frames, less one and at least 1. For
            // example, 0.5 with a FrameTime of 0.02 gives 25 - 1 = 24. With no duration it is 3.
            case "swipe": PlayerInput.Touch(V(nums, 0), V(nums, 2), nums.Length > 4 ? Mathf.Max(1, Mathf.RoundToInt(F(nums[4]) / Engine.FrameTime) - 1) : 3); break;
            case "quit": Application.Quit(); return false;
            default: Engine.Out("[player] unknown input: " + line); return true;
        }
        // Each handled command except wait and quit is followed by exactly one engine step.
        Engine.Step();
        return !Engine.QuitRequested;
    }

    /// <summary>
    /// Numbers are parsed with the invariant culture, so "0.5" reads the same in every locale.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    static Vector2 V(string[] n, int i) { return new Vector2(F(n[i]), F(n[i + 1])); }
}

public class Options
{
    public string DataDir = "playerdata";
    public string Scene = Scenes.First;
    public string Server = "http://127.0.0.1:8642/";
    public bool RefuseSignIn, NonFearful;
    public SystemLanguage Language = SystemLanguage.English;

    public static Options Parse(string[] args)
    {
        var o = new Options();
        for (int i = 0; i < args.Length; i++)
        {
            string next = i + 1 < args.Length ? args[i + 1] : null;
            // Only the two flags may come last; any other final argument has no value, so parsing
            // fails.
            if (next == null && args[i] != "--refuse-sign-in" && args[i] != "--non-fearful") return null;
            switch (args[i])
            {
                case "--data": o.DataDir = next; i++; break;
                case "--scene": o.Scene = next; i++; break;
                case "--server": o.Server = next; i++; break;
                // Enum.Parse is case-sensitive here and throws on a name that SystemLanguage does
                // not define.
                case "--language": o.Language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), next); i++; break;
                case "--refuse-sign-in": o.RefuseSignIn = true; break;
                case "--non-fearful": o.NonFearful = true; break;
                default: return null;
            }
        }
        return o;
    }
}
