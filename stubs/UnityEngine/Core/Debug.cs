// Stand-in for UnityEngine.Debug: each log call writes one line to the console.
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        // The Runner is a development build: the game's debug logging is on.
        public static bool isDebugBuild
        {
            get { return true; }
        }

        private static void Write(string prefix, object message)
        {
            Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }

        public static void Log(object message) { Write(string.Empty, message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        public static void Break() { }
    }
}
