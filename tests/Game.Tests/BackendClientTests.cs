// The backend client (HdServer over ServerMessageApi) against the server stand-in: a refused receipt, and an unreachable
// server, which leaves the game offline (login, server time and refunds are BackendTests').
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class BackendClientTests
{
    static HdServer Connect(string discoveryUrl, string folder)
    {
        File.WriteAllText(Path.Combine(folder, "ServerConfig.xml"),
            "<server><game_id value=\"g\"/><game_secret value=\"s\"/><discovery_url value=\"" + discoveryUrl + "\"/>" +
            "<retry_time value=\"30\"/><time_refresh value=\"300\"/></server>");
        string shipped = Resources.RootPath;
        // Resources.Load reads from RootPath, so RootPath points at the folder only for this load
        // and is put back before returning, which leaves the shipped resources for every other
        // test.
        Resources.RootPath = folder;
        HdServer server = new HdServer();
        server.OnDataLoaded(Resources.Load("ServerConfig"), "ServerConfig", null);
        Resources.RootPath = shipped;
        return server;
    }

    static void Pump(HdServer server, Func<bool> done)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(20);
        while (!done() && DateTime.UtcNow < end)
        {
            EngineLoop.Step(1f / 30f);
            server.Update(1f / 30f);
            System.Threading.Thread.Sleep(5);
        }
    }

    [Fact]
    public void TheReceiptIsRefused()
    {
        using (ServerStandIn backend = new ServerStandIn())
        {
            HdServer server = Connect(backend.Url("/discovery"), backend.ContentPath);
            Pump(server, () => server.IsLoggedIn());
            // Stays null until the callback runs; if the callback never runs, validated.Value
            // below throws instead of passing.
            bool? validated = null;
            int validateStatus = 0;
            server.IapValidateReceipt("tx1", "receipt", (ok, status, tx, receipt, error) => { validated = ok; validateStatus = status; });
            Pump(server, () => validated.HasValue);

            Assert.False(validated.Value);
            Assert.NotEqual(0, validateStatus);
        }
    }

    [Fact]
    public void AnUnreachableServerLeavesTheGameOfflineUntilItAnswers()
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        int port = ServerStandIn.FreePort();
        HdServer server = Connect("http://127.0.0.1:" + port + "/discovery", folder);
        DateTime end = DateTime.UtcNow.AddSeconds(3);
        while (DateTime.UtcNow < end)
        {
            server.Update(1f / 30f);
        }
        Assert.False(server.IsLoggedIn());
        Assert.False(server.IsTimeValid());

        // Even with the server answering, some 0.6 s of updates must not log in by themselves; the
        // next pump reaches login and a valid time only after ApplicationEnteredForeground.
        using (ServerStandIn backend = new ServerStandIn(port))
        {
            for (int i = 0; i < 60; i++)
            {
                server.Update(1f / 30f);
                System.Threading.Thread.Sleep(10);
            }
            Assert.False(server.IsLoggedIn());

            server.ApplicationEnteredForeground();
            Pump(server, () => server.IsLoggedIn() && server.IsTimeValid());
            Assert.True(server.IsTimeValid());
        }
    }
}
