// The backend through the Runner against the server stand-in on a free port: login, server time, and a refund
// queued on the server credited to the profile with its popup.
using System;
using System.IO;
using Xunit;

public class BackendTests
{
    [Fact]
    public void LogsInGetsServerTimeAndCreditsQueuedRefund()
    {
        using (ServerStandIn server = new ServerStandIn())
        using (GameRun game = new GameRun())
        {
            File.WriteAllText(Path.Combine(server.ContentPath, "refunds.json"), "[{\"refundId\": 4, \"type\": \"CC_HC\", \"amount\": 35}]");
            File.WriteAllText(Path.Combine(game.DataPath, "user_debugsettings.xml"), "<settings><item><id>content_server_url</id><value>" +
                server.Url("") + "</value></item><item><id>server_discovery_url</id><value>" + server.Url("/discovery") + "</value></item></settings>");
            string output;
            using (FightTests.LiveRun run = new FightTests.LiveRun(game))
            {
                run.Send("frames 200;wait 2;pause;resume");
                run.SendUntil("wait 1;screen", "ValueHC text \"55\"");
                output = run.Log.ToString();
            }
            Assert.Contains("HdServer: logged in as", output);
            Assert.Contains("HdServer: server time " + DateTime.UtcNow.ToString("yyyy-MM-dd"), output);
            Assert.Contains("ValueHC text \"55\"", output);
            Assert.Contains("UserText text \"Customer care has refunded you 35 gems.\"", output);
        }
    }
}
