// The content cache against the server stand-in: the server manifest decides which cached files are kept, which are
// downloaded (new, changed or missing on disk) and which are removed; high-priority files only the server has are left.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class CacheManagerTests
{
    /// <summary>
    /// Every entry reports size 10, whatever the file really holds.
    /// </summary>
    static string Entry(string key, string sha1, int version, int priority)
    {
        return "{\"key\":\"" + key + "\",\"sha1\":\"" + sha1 + "\",\"version\":" + version + ",\"priority\":" + priority + ",\"size\":10}";
    }

    [Fact]
    public void SyncDownloadsChangedAndMissingFilesAndRemovesDeletedOnes()
    {
        InProcessGame.Boot();
        string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        string cache = Path.Combine(data, "GameData");
        Directory.CreateDirectory(Path.Combine(data, "Bundles"));
        Directory.CreateDirectory(cache);
        File.WriteAllText(Path.Combine(data, "hashes.json"), "{}");
        File.WriteAllText(Path.Combine(data, "s3mapping.json"), "{\"s3build\": \"t\"}");
        File.WriteAllText(Path.Combine(cache, "manifest_local.json"), "{\"header\":{\"version\":1},\"files\":[" +
            Entry("same.txt", "aa", 1, 1) + "," + Entry("changed.txt", "bb", 1, 1) + "," + Entry("lost.txt", "cc", 1, 1) + "," + Entry("old.txt", "dd", 1, 1) + "]}");
        // Cached files are named as key stem plus version; lost_v1.txt is left out, so the manager
        // finds a listed file missing on disk.
        foreach (string name in new[] { "same_v1.txt", "changed_v1.txt", "old_v1.txt" })
        {
            File.WriteAllText(Path.Combine(cache, name), "local");
        }
        // The content URL lives in the DebugSettings singleton, so its shipped value is kept here
        // and put back in finally.
        SettingsString url = Singleton<DebugSettings>.Instance.Settings.GetString("content_server_url");
        string shippedUrl = url.Value;
        using (ServerStandIn backend = new ServerStandIn())
        {
            string server = Path.Combine(backend.ContentPath, "example-bucket/XPlatform/t/prod");
            Directory.CreateDirectory(Path.Combine(server, "files"));
            // Compared with the local list, same.txt is unchanged, changed.txt has a new sha1 and
            // version 2, new.txt is added, later.txt has priority -1, and old.txt is gone.
            File.WriteAllText(Path.Combine(server, "manifest_version.json"), "{\"version\": 2, \"time\": 5}");
            File.WriteAllText(Path.Combine(server, "manifest_v2.json"), "{\"header\":{\"version\":2},\"files\":[" + Entry("same.txt", "aa", 1, 1) + "," +
                Entry("changed.txt", "b2", 2, 1) + "," + Entry("lost.txt", "cc", 1, 1) + "," + Entry("new.txt", "ee", 1, 1) + "," + Entry("later.txt", "ff", 1, -1) + "]}");
            foreach (string name in new[] { "changed_v2.txt", "lost_v1.txt", "new_v1.txt", "later_v1.txt" })
            {
                File.WriteAllText(Path.Combine(server, "files", name), "server " + name);
            }
            url.Value = backend.Url("");
            Application.SetPersistentDataPath(data);
            try
            {
                CacheManager manager = new CacheManager();
                manager.Initialize();
                DateTime end = DateTime.UtcNow.AddSeconds(20);
                // The loop stops only when the manager is Ready and has no download jobs left, or
                // after 20 s of wall time.
                do
                {
                    EngineLoop.Step(1f / 30f);
                    manager.Update(1f / 30f);
                    System.Threading.Thread.Sleep(5);
                }
                while ((manager.State != CacheManager.eState.Ready || manager.GetDownloadJobCount() > 0) && DateTime.UtcNow < end);

                Assert.Equal("local", File.ReadAllText(Path.Combine(cache, "same_v1.txt")));
                Assert.Equal("server changed_v2.txt", File.ReadAllText(Path.Combine(cache, "changed_v2.txt")));
                Assert.Equal("server lost_v1.txt", File.ReadAllText(Path.Combine(cache, "lost_v1.txt")));
                Assert.Equal("server new_v1.txt", File.ReadAllText(Path.Combine(cache, "new_v1.txt")));
                // The server has later.txt, but its priority of -1 keeps it from being fetched.
                Assert.False(File.Exists(Path.Combine(cache, "later_v1.txt")));
                Assert.False(File.Exists(Path.Combine(cache, "old_v1.txt")));
                string manifest = File.ReadAllText(Path.Combine(cache, "manifest_local.json"));
                Assert.DoesNotContain("old.txt", manifest);
                Assert.Contains("\"b2\"", manifest);
                Assert.True(manager.IsFileUptoDate("changed.txt"));
            }
            finally
            {
                // Restores the URL and boots the game again before removing the folder the manager
                // was pointed at.
                url.Value = shippedUrl;
                InProcessGame.Boot();
                Directory.Delete(data, true);
            }
        }
    }
}
