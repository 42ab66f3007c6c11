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
        Settle();
        var options = new Options { DataDir = DataDir, Scene = scene, Server = "http://127.0.0.1:9" };
        configure?.Invoke(options);
        Engine.Output = line => { lock (Output) Output.Add(line); };
        Program.Start(options);
    }

    public void Do(params string[] commands) { foreach (var c in commands) Program.Command(c); }
    // Runs frames until the condition holds (the game's own threads and the network take real time), at most ten real seconds.
    public void Until(Func<bool> condition)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition() && clock.Elapsed.TotalSeconds < 10) Engine.Step();
    }
    // The object at that path is there and shown.
    public static bool Active(string path) { var go = GameObject.Find(path); return go != null && go.activeInHierarchy; }
    public bool Printed(string part) { lock (Output) return Output.Any(l => l.Contains(part)); }
    public string Scene => Engine.ActiveScene;
    public string LogFile => Path.Combine(DataDir, "logData.db");

    // Runs frames until DBManager's file and upload work has ended. A game start is a new process on a device; here they
    // share one, so the last run's work ends first.
    public static void Settle()
    {
        var semaphore = (System.Threading.Semaphore)typeof(DBManager).GetField("semaphore", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        for (int i = 0, quiet = 0; i < 600 && semaphore != null && quiet < 10; i++)
        {
            bool free = DoOnMainThread.ExecuteOnMainThread.Count == 0 && semaphore.WaitOne(0);
            if (free) semaphore.Release();
            quiet = free ? quiet + 1 : 0;
            Engine.Step();
        }
    }

    public void Dispose() { Settle(); try { Directory.Delete(DataDir, true); } catch (IOException) { } }
}
