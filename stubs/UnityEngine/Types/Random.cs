// Stand-in for UnityEngine: Random, the engine's global pseudo-random source.
namespace UnityEngine
{
    public sealed class Random
    {
        private static System.Random msRandom = new System.Random();

        // A float in [0, 1], both ends included.
        public static float value
        {
            get { return (float)(msRandom.Next(0, 16777217) / 16777216.0); }
        }

        // Inclusive of both ends.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // The maximum is excluded (unless min == max).
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return msRandom.Next(min, max);
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, 2f * Mathf.PI);
                float r = Mathf.Sqrt(1f - z * z);
                return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); }
        }
    }
}
