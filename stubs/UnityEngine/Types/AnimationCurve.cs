// Stand-in for UnityEngine: AnimationCurve and Keyframe, a curve of keys evaluated with Hermite
// interpolation between keys (tangents as given, or flat), held at its end values outside them.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    public sealed class AnimationCurve
    {
        private List<Keyframe> mKeys = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public float Evaluate(float time)
        {
            int count = mKeys.Count;
            if (count == 0)
            {
                return 0f;
            }
            if (count == 1)
            {
                return mKeys[0].value;
            }
            float start = mKeys[0].time;
            float end = mKeys[count - 1].time;
            time = Mathf.Clamp(time, start, end);
            int i = 0;
            while (i < count - 2 && time > mKeys[i + 1].time)
            {
                i++;
            }
            Keyframe k0 = mKeys[i];
            Keyframe k1 = mKeys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
