/*
 * Sets the playback speed of a named clip so that it plays over newDuration seconds.
 */
using UnityEngine;

public static class AnimationExtension
{
    public static void SetLength(this Animation animation, string anim, float newDuration)
    {
        if (animation.GetClip(anim) == null)
        {
            return;
        }
        float originalDuration = animation.GetClip (anim).length;

        if (float.IsNaN(newDuration) || newDuration == 0)
            return;

        // Example: a 2 s clip with newDuration 4 gets speed 0.5. A missing clip, NaN or 0 leaves
        // the speed unchanged.
        animation [anim].speed = originalDuration / newDuration;
    }
}
