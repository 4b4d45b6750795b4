// The second labour's package is downloaded from the server stand-in through CacheManager and becomes available.
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

public class PackageDownloadTests
{
    // The test's output lies outside the repository (a build slot), so the content is found from this source file.
    static string SourceFile([CallerFilePath] string path = "")
    {
        return path;
    }

    // The server stand-in is given the repository's content (stubs/GameServer/content).
    internal static void CopyContent(ServerStandIn server)
    {
        string content = SourceFile();
        // Climbs one parent directory at a time from this source file until one contains
        // stubs/GameServer/content. TrimEnd makes GetDirectoryName drop a whole level even if the
        // path ends in a separator. If no parent has the folder, GetDirectoryName reaches null at
        // the root and the next Path.Combine throws.
        while (!Directory.Exists(Path.Combine(content, "stubs", "GameServer", "content")))
        {
            content = Path.GetDirectoryName(content.TrimEnd(Path.DirectorySeparatorChar));
        }
        content = Path.Combine(content, "stubs", "GameServer", "content");
        foreach (string file in Directory.GetFiles(content, "*", SearchOption.AllDirectories))
        {
            // GetRelativePath keeps the folder layout: content/bundles/labour_02/x.zip lands at
            // ContentPath/bundles/labour_02/x.zip. CreateDirectory makes any missing folders.
            // File.Copy without overwrite throws on a file that already exists, so each server
            // should be filled only once.
            string target = Path.Combine(server.ContentPath, Path.GetRelativePath(content, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
    }

    [Fact]
    public void Labour2PackageIsDownloadedThroughTheCacheAndTheLabourIsNoLongerOfferedForDownload()
    {
        using (ServerStandIn server = new ServerStandIn())
        using (GameRun game = new GameRun())
        {
            CopyContent(server);
            // The debug settings file is written before the game starts, so content_server_url
            // points the game's downloads at this server.
            File.WriteAllText(Path.Combine(game.DataPath, "user_debugsettings.xml"),
                "<settings><item><id>content_server_url</id><value>" + server.Url("") + "</value></item></settings>");

            string output;
            using (FightTests.LiveRun run = new FightTests.LiveRun(game))
            {
                // The drag scrolls the map to the second labour, and its screen is printed before
                // DownloadLabor is clicked.
                run.Send("frames 200;click NextButton;frames 10;drag 600 400 450;frames 60;screen;click DownloadLabor");
                // The download finishes at no fixed frame, so the run keeps sending "wait 1" until
                // " Downloaded Package " appears in the log.
                run.SendUntil("wait 1", " Downloaded Package ");
                run.Send("wait 1;screen");
                output = run.Log.ToString();
            }

            // The log is split at the DownloadLabor click. The 0.0 MB offer must appear before the
            // click and be gone after it.
            string before = output.Substring(0, output.IndexOf("> click DownloadLabor"));
            string after = output.Substring(output.IndexOf("> click DownloadLabor"));
            Assert.Contains("PackageDownload(Clone)/Text text \"Labour 2 needs a download of 0.0 MB.\"", before);
            Assert.Contains("Asking to load from server bundles/labour_02/labours_labour_02_world.zip", after);
            Assert.Contains(" Downloaded Package ", after);
            Assert.DoesNotContain("needs a download", after);
            Assert.Contains("LockLaborTextOnBottom text \"This labour is not unlocked yet.\"", after);
            // The file on disk carries a _v1 suffix, while manifest_local.json records the
            // unversioned server path.
            Assert.True(File.Exists(Path.Combine(game.DataPath, "GameData", "bundles", "labour_02", "labours_labour_02_world_v1.zip")));
            Assert.Contains("bundles/labour_02/labours_labour_02_world.zip",
                File.ReadAllText(Path.Combine(game.DataPath, "GameData", "manifest_local.json")));
        }
    }
}
