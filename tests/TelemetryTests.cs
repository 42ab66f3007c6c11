// DBManager's upload to the replacement data server, started as its own program on a free port.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class TelemetryTests
{
    /// <summary>
    /// Runs the DataServer stub as its own dotnet process on a free loopback port, storing accepted
    /// records as lines of records.jsonl in a fresh temporary directory.
    /// </summary>
    sealed class Server : IDisposable
    {
        public readonly int Port;
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "evac-server-" + Guid.NewGuid().ToString("N"));
        readonly Process process;
        public Server()
        {
            // Binding port 0 lets the system pick a free port; it is read and released so the
            // server can take it.
            var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); Port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
            // With a base directory of .../bin/Debug/net10.0/, trimming the slash and taking the
            // parent's name gives "Debug", so the stub is loaded from the same build
            // configuration.
            string config = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/')));
            string dll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/DataServer/bin", config, "net10.0/DataServer.dll"));
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" {Port} \"{Dir}\"") { RedirectStandardOutput = true });
            // Blocks until the server's first output line, so no request is sent before it
            // listens.
            Assert.Contains("listening", process.StandardOutput.ReadLine());
        }
        public string Url => "http://127.0.0.1:" + Port + "/";
        public string Records => File.Exists(Path.Combine(Dir, "records.jsonl")) ? File.ReadAllText(Path.Combine(Dir, "records.jsonl")) : "";
        public void Dispose() { process.Kill(); process.WaitForExit(); }
    }

    [Fact]
    public void RecordsWaitWhileTheServerIsDownAndGoOutWhenItIsUp()
    {
        using var server = new Server();
        // Port+1 has no listener, so the upload fails and the profile record has to stay in the
        // log file.
        using var run = new GameRun(configure: o => o.Server = "http://127.0.0.1:" + (server.Port + 1) + "/");
        run.Until(() => File.Exists(run.LogFile) && File.ReadAllLines(run.LogFile).Length == 1);
        Assert.Single(File.ReadAllLines(run.LogFile));
        string id = PlayerPrefs.GetString("DeviceID");

        // Restarting with the real address lets the waiting record go out, after which the log is
        // emptied.
        run.Start("EG_Starter_Mobile", o => o.Server = server.Url);
        run.Until(() => server.Records.Contains(id));
        Assert.Contains("\"type\":\"DeviceProfile\"", server.Records);
        Assert.Contains(id, server.Records);
        run.Until(() => File.ReadAllLines(run.LogFile).Length == 0);
        Assert.Empty(File.ReadAllLines(run.LogFile));

        // A bare form post with request=send and a data array is refused with 401, and its record
        // never reaches the file.
        using var client = new HttpClient();
        var answer = client.PostAsync(server.Url,
            new FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>("request", "send"),
                new System.Collections.Generic.KeyValuePair<string, string>("data", "[{\"type\":\"X\",\"data\":{}}]") })).Result;
        Assert.Equal(HttpStatusCode.Unauthorized, answer.StatusCode);
        Assert.DoesNotContain("\"X\"", server.Records);
    }
}
