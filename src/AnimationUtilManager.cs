/*
 * Tracks every registered AnimationUtil so that one of them can ask whether any other still has a
 * given clip in its queue.
 */
using System.Collections.Generic;
using UnityEngine;


public class AnimationUtilManager : Singleton<AnimationUtilManager>
{
    private List<AnimationUtil> mAnimUtilList = new List<AnimationUtil>();

    public void AddComponent(AnimationUtil animUtil)
    {
        mAnimUtilList.Add(animUtil);
    }

    public void RemoveComponent(AnimationUtil animUtil)
    {
        mAnimUtilList.Remove(animUtil);
    }

    /// <summary>
    /// Skips the caller and returns true at the first other util that has the clip queued; with no
    /// others registered it returns false.
    /// </summary>
    public bool IsAnimUsedByOthers(AnimationUtil current, AnimationClip anim)
    {
        foreach (var animUtil in mAnimUtilList)
        {
            if (animUtil == current)
                continue;

            if (animUtil.IsAnimClipInQueue(anim) == true)
            {
                Debug.Log("Some others are using this " + anim.name);
                return true;
            }
        }

        return false;
    }
}
