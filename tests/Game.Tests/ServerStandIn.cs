// Starts the backend's stand-in (stubs/GameServer) on a free loopback port, with a content folder of the test's own.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

public sealed class ServerStandIn : IDisposable
{
    private Process mProcess;

    public ServerStandIn(int port = 0)
    {
        // Each instance gets a new content folder under the temp path, so two servers never share
        // files; Dispose deletes the folder.
        ContentPath = Path.Combine(Path.GetTempPath(), "game-tests", "content-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(ContentPath);
        // A port of 0 means FreePort picks one.
        Port = port != 0 ? port : FreePort();
        ProcessStartInfo start = new ProcessStartInfo("dotnet", string.Format("\"{0}\" --port {1} --content \"{2}\"",
            Path.Combine(AppContext.BaseDirectory, "GameServer.dll"), Port, ContentPath))
        {
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        mProcess = Process.Start(start);
        // The constructor blocks until the server writes its first line of output.
        mProcess.StandardOutput.ReadLine();
    }

    public static int FreePort()
    {
        // Binding to port 0 makes the system assign a free loopback port, which is read back and
        // released for the server.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public int Port { get; private set; }
    public string ContentPath { get; private set; }

    public string Url(string path)
    {
        return "http://127.0.0.1:" + Port + path;
    }

    public void Dispose()
    {
        // Waiting for the exit comes before the folder is deleted.
        mProcess.Kill();
        mProcess.WaitForExit();
        Directory.Delete(ContentPath, true);
    }
}
