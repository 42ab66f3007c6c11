// Runs the game through the player in a fresh data directory and keeps what it printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun : IDisposable
{
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "evac-" + Guid.NewGuid().ToString("N"));
    public readonly List<string> Output = new List<string>();

    public GameRun(string scene = "EG_Starter_Mobile", Action<Options> configure = null) { Start(scene, configure); }

    // Starts (or starts again, on the same data directory) the player in a scene.
    public void Start(string scene, Action<Options> configure = null)
    {
        var options = new Options { DataDir = DataDir, Scene = scene, Server = "http://127.0.0.1:9" };
        configure?.Invoke(options);
        Engine.Output = line => { lock (Output) Output.Add(line); };
        Program.Start(options);
    }

    public void Do(params string[] commands) { foreach (var c in commands) Program.Command(c); }
    public bool Printed(string part) { lock (Output) return Output.Any(l => l.Contains(part)); }
    public string Scene => Engine.ActiveScene;
    public string LogFile => Path.Combine(DataDir, "logData.db");

    public void Dispose() { try { Directory.Delete(DataDir, true); } catch (IOException) { } }
}
