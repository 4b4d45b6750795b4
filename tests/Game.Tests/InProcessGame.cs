// Boots the game once in this process as the Runner does (MainSpawner, two seconds of frames, so the default profile
// is loaded) with a fresh persistentDataPath, for the rule tests that need Main's settings and profile. The game's
// singletons live for the whole process, as in the player, so the tests share this one boot; they use the "engine"
// collection.
using System;
using System.IO;
using UnityEngine;

public static class InProcessGame
{
    static string sDataPath;

    public static string Boot()
    {
        Resources.RootPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        if (Main.Instance == null)
        {
            EngineLoop.Reset();
            sDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sDataPath);
            Application.SetPersistentDataPath(sDataPath);
            new GameObject("MainSpawner").AddComponent<MainSpawner>();
            for (int i = 0; i < 60; i++)
            {
                EngineLoop.Step(1f / 30f);
            }
        }
        Application.SetPersistentDataPath(sDataPath);
        return sDataPath;
    }
}
