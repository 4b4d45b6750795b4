// Stand-in for UnityEngine.Application: platform and paths are settings of the stand-in (SetPlatform,
// SetPersistentDataPath), levels load as blank scenes through the engine loop, pause/quit are simulated.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        FlashPlayer = 15,
        MetroPlayerX86 = 18,
        WP8Player = 20,
        BlackBerryPlayer = 22
    }

    public sealed class Application
    {
        private static RuntimePlatform sPlatform = RuntimePlatform.Android;
        private static string sPersistentDataPath;
        private static string sLoadedLevelName = string.Empty;

        // Stand-in only: the platform the game believes it runs on (default Android).
        public static void SetPlatform(RuntimePlatform platform)
        {
            sPlatform = platform;
        }

        // Stand-in only: the folder that persistentDataPath names; PlayerPrefs reload from it.
        public static void SetPersistentDataPath(string path)
        {
            sPersistentDataPath = path;
            PlayerPrefs.ResetMemory();
        }

        // Stand-in only: sends OnApplicationPause(paused) and OnApplicationFocus(!paused) to every live behaviour.
        public static void SimulatePause(bool paused)
        {
            EngineLoop.SendToAll("OnApplicationPause", paused);
            EngineLoop.SendToAll("OnApplicationFocus", !paused);
            if (paused)
            {
                PlayerPrefs.SaveIfLoaded();
            }
        }

        // Stand-in only: sends OnApplicationQuit to every live behaviour.
        public static void SimulateQuit()
        {
            EngineLoop.SendToAll("OnApplicationQuit", null);
            PlayerPrefs.SaveIfLoaded();
        }

        // Stand-in only: true once the game has called Application.Quit.
        public static bool QuitRequested { get; private set; }

        internal static void ResetState()
        {
            sLoadedLevelName = string.Empty;
            QuitRequested = false;
        }

        internal static void SetLoadedLevel(string name)
        {
            sLoadedLevelName = name;
        }

        public static RuntimePlatform platform
        {
            get { return sPlatform; }
        }

        public static bool isEditor
        {
            // Always false here; Unity gives true when the game runs inside its editor.
            get { return false; }
        }

        public static bool isWebPlayer
        {
            get { return false; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static string dataPath
        {
            // A fixed Data folder beside the program, whereas Unity's data path depends on the
            // platform.
            get { return Path.Combine(AppContext.BaseDirectory, "Data"); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        public static string persistentDataPath
        {
            get
            {
                if (sPersistentDataPath == null)
                {
                    sPersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-persistent");
                }
                Directory.CreateDirectory(sPersistentDataPath);
                return sPersistentDataPath;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(persistentDataPath, "Cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static NetworkReachability internetReachability
        {
            // Always a local-network connection, unlike Unity, which reports the device's actual
            // reachability.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        // Levels

        public static string loadedLevelName
        {
            get { return sLoadedLevelName; }
        }

        public static void LoadLevel(string name)
        {
            EngineLoop.QueueLevelLoad(name, false, false);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return EngineLoop.QueueLevelLoad(name, false, true);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return EngineLoop.QueueLevelLoad(name, true, true);
        }

        public static void Quit()
        {
            // Logs, sets QuitRequested and sends OnApplicationQuit at once, and the process keeps
            // running, whereas a Unity player shuts down.
            Debug.Log("Application.Quit");
            QuitRequested = true;
            SimulateQuit();
        }

        public static void OpenURL(string url)
        {
            // Only logs the URL, whereas Unity opens it.
            Debug.Log("Application.OpenURL: " + url);
        }
    }
}
