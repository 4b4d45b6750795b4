/*
 * Sends the current character out. In slow motion taken from the TaggingScale setting, it plays
 * the tag-out clip and a sound, counts down PlayerTagTime in real time, and then calls the owner's
 * TagIn. When mIsTagOutAnimUsed is false, it instead moves the model from the owner's position to
 * an offset above and beside the camera before calling TagIn.
 */
using System;
using UnityEngine;


public class PlayerStateTagOut : PlayerController.State
{
    private PlayerCombatData.TagOutData mTagOutData;
    private bool _firstAnimPlayback;

    private bool mIsTagOutAnimUsed = true;

    Vector3 mTargetPosition;
    Vector3 mCurrentPosition;

    float mTime;
    float mSpeed;

    public override void OnEnterState()
    {
        mTime = Main.Instance.Settings.GetFloat("PlayerTagTime").Value;
        
        mTagOutData = _owner.CurrentPlayerCombatData.TagOut;

        if (mIsTagOutAnimUsed)
        {
            // This must be set before soulEscapeDelay is computed, because the delay scales with
            // Time.timeScale.
            Time.timeScale = Main.Instance.Settings.GetFloat("TaggingScale").Value;
        }
        else
        {
            mCurrentPosition = mTargetPosition = _owner.gameObject.transform.position;

            Camera cam = Camera.main;
            Vector3 dir = -1.0f * cam.transform.right;
            float dx = 2.0f;
            float dy = 2.0f;
            mTargetPosition += dx * dir;
            mTargetPosition.y += dy;

            float distance = Vector3.Magnitude(mCurrentPosition - mTargetPosition);
            mSpeed = distance / (mTagOutData.TagOutTime * mTime + 0.1f);
        }
        
        // Equals TagOutTime * mTime * Time.timeScale, for example 1 * 0.5 * 0.2 = 0.1 s of scaled
        // time, which matches the real-time countdown.
        float soulEscapeDelay = mTagOutData.TagOutTime * mTime / (1.0f / Time.timeScale);
        _owner.AnimationUtil.Play(_owner.GetAnimPath(mTagOutData.TagOutAnim), soulEscapeDelay);
        Main.Instance.PreLoadedSounds.GameplaySounds.OnTagInOut();
    }

    public override void OnExitState()
    {
    }

    public override void ForceIdleAnim()
    {
    }

    public override void Update()
    {
        if (mIsTagOutAnimUsed)
        {
            if (mTime >= 0)
            {
                // The same real-time countdown as tag-in; it stops advancing while timeScale is 0.
                mTime -= Time.timeScale > 0f ? Time.deltaTime / Time.timeScale : 0f;
            }
            else
            {
                _owner.TagIn();
            }
        }
        else
        {
            if (mTime >= 0)
            {
                Vector3 dir;

                dir = mTargetPosition - mCurrentPosition;
                dir.Normalize();

                Vector3 speed = dir * mSpeed * Time.deltaTime;

                mCurrentPosition += speed;
                _owner.CurrentModelSpawner.SetPosition(mCurrentPosition);

                mTime -= Time.deltaTime;
            }
            else
            {
                _owner.CurrentModelSpawner.SetPosition(mTargetPosition);
                _owner.TagIn();
            }
        }
    }
}
