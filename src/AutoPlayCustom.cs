/*
 * Plays the clip named by anim on the attached Animation once, in Awake.
 */
using UnityEngine;

public class AutoPlayCustom : MonoBehaviour
{
    public string anim;

    void Awake()
    {
        animation.Play(anim);
    }
}
