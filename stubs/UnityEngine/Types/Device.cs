// Stand-in for UnityEngine: Screen, Display, SystemInfo, QualitySettings, Handheld and their enums.
// The screen is a plain settable size (1024x768 until the game or the start sets another); the
// device is this machine; no movie is shown.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public sealed class Screen
    {
        private static int msWidth = 1024;
        private static int msHeight = 768;

        public static int width { get { return msWidth; } }
        public static int height { get { return msHeight; } }
        public static int sleepTimeout { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width > 0 && height > 0)
            {
                msWidth = width;
                msHeight = height;
            }
        }
    }

    public class Display
    {
        private static readonly Display msMain = new Display();

        public static Display main { get { return msMain; } }

        // Nothing is rendered, at any resolution.
        public void SetRenderingResolution(int w, int h)
        {
        }
    }

    // This machine, as the device the game runs on.
    public sealed class SystemInfo
    {
        public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + Environment.MachineName; } }
        public static string graphicsDeviceName { get { return "No GPU (stand-in renderer)"; } }
    }

    public enum BlendWeights
    {
        OneBone = 1,
        TwoBones = 2,
        FourBones = 4
    }

    public sealed class QualitySettings
    {
        public static BlendWeights blendWeights { get; set; }
    }

    public enum FullScreenMovieControlMode
    {
        Full = 0,
        Minimal = 1,
        CancelOnInput = 2,
        Hidden = 3
    }

    public enum FullScreenMovieScalingMode
    {
        None = 0,
        AspectFit = 1,
        AspectFill = 2,
        Fill = 3
    }

    public sealed class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie: " + path + " (no movie player in the stand-in)");
            return false;
        }
    }
}
