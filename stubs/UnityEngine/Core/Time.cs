// Stand-in for UnityEngine.Time: advanced by EngineLoop.Step, one frame at a time.
namespace UnityEngine
{
    public sealed class Time
    {
        private static float sTimeScale = 1f;

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get { return sTimeScale; }
            set { sTimeScale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            sTimeScale = 1f;
            time = 0f;
            deltaTime = 0f;
            unscaledTime = 0f;
            unscaledDeltaTime = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
        }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // realtimeSinceStartup moves only by each step's dt here, unlike Unity, where it
            // follows the real clock.
            realtimeSinceStartup += dt;
            deltaTime = dt * sTimeScale;
            time += deltaTime;
            frameCount++;
        }
    }
}
