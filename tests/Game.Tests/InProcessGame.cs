// Boots the game in this process as the Runner does (MainSpawner, a few frames) with a fresh persistentDataPath, for
// the rule tests that need Main's settings and profile. Tests using it belong to the "engine" collection.
using System;
using System.IO;
using UnityEngine;

public static class InProcessGame
{
    public static string Boot()
    {
        EngineLoop.Reset();
        Resources.RootPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        Application.SetPersistentDataPath(data);
        new GameObject("MainSpawner").AddComponent<MainSpawner>();
        for (int i = 0; i < 5; i++)
        {
            EngineLoop.Step(1f / 30f);
        }
        return data;
    }
}
