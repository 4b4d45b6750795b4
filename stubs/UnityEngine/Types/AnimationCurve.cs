// Stand-in for UnityEngine: AnimationCurve. Nothing in the game gives a curve keys (the motion blur's easing curves
// are left as they are made), and a curve without keys evaluates to 0, as in Unity.
namespace UnityEngine
{
    public sealed class AnimationCurve
    {
        public float Evaluate(float time)
        {
            return 0f;
        }
    }
}
