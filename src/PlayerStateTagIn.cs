/*
 * Brings the newly tagged character in. The model is parented to the owner and shown, the tag-in
 * clip plays with the trail effect on, and after a countdown read from the PlayerTagTime setting
 * the state switches to idle. The countdown runs in real time because the tag-out state slows
 * Time.timeScale. Leaving restores timeScale 1, returns to attacking if combat has started, and
 * reports the player change. When mIsTagInAnimUsed is false, the model instead flies from an
 * offset above and beside the camera down to the owner.
 */
using System;
using UnityEngine;

public class PlayerStateTagIn : PlayerController.State
{
    private PlayerCombatData.TagInData mTagInData;
    private bool _firstAnimPlayback;

    private bool mIsTagInAnimUsed = true;

    Vector3 mTargetPosition;
    Vector3 mCurrentPosition;

    float mTime;
    float mSpeed;

	public override void OnEnterState()
	{
		mTime = Main.Instance.Settings.GetFloat("PlayerTagTime").Value;

        _owner.CurrentModelSpawner.SetParent(_owner.gameObject.transform);
        _owner.CurrentModelSpawner.SetActive(true, true);

        mTagInData = _owner.CurrentPlayerCombatData.TagIn;

        // The duration is TagInTime * mTime * Time.timeScale, for example 1 * 0.5 * 0.2 = 0.1 s of
        // scaled time, which is the 0.5 s of real time the countdown lasts.
        _owner.AnimationUtil.Play(_owner.GetAnimPath(mTagInData.TagInAnim), mTagInData.TagInTime * mTime / (1.0f / Time.timeScale));

        if (!mIsTagInAnimUsed)
        {
            mCurrentPosition = mTargetPosition = _owner.gameObject.transform.position;

            Camera cam = Camera.main;
            Vector3 dir = -1.0f * cam.transform.right;
            float dx = 2.0f;
            float dy = 2.0f;

            mCurrentPosition += dx * dir;
            mCurrentPosition.y += dy;

            _owner.CurrentModelSpawner.SetPosition(mCurrentPosition);

            float distance = Vector3.Magnitude(mCurrentPosition - mTargetPosition);
            // Speed is distance divided by flight time, and the added 0.1 keeps the divisor above
            // zero. Example: 2.83 / (1 * 0.5 + 0.1) ≈ 4.7 units per second.
            mSpeed = distance / (mTagInData.TagInTime * mTime + 0.1f);
        }

        _owner.TagTrail.Init(_owner.CurrentModelSpawner.GetGoreHeadLostNode(), _owner.CurrentModelSpawner.GetNodeInModel("EAnkle_R"), _owner.AnimationUtil);
        _owner.TagTrail.EnableEffect();
    }

    public override void OnExitState()
    {
        _owner.TagTrail.DisableEffect();

        // Undoes the slow motion that tag-out set from TaggingScale.
        Time.timeScale = 1.0f;

        bool combatStarted = false;
        if (CombatController.Instance != null)
        {
            combatStarted = CombatController.Instance.CombatStarted;
        }

        if (combatStarted)
        {
            if (CombatController.Instance != null)
            {
                CombatController.Instance.ExitIdleToAttack(true);
            }
        }
        _owner.OnTaggedIn();

        CombatController.Instance.RunPlayerChangedEvent();
    }

    public override void Update()
	{        
        if (mIsTagInAnimUsed)
        {
            if (mTime >= 0)
            {
                // Dividing the scaled deltaTime by timeScale gives real elapsed time. At timeScale
                // 0 the countdown pauses rather than dividing by zero.
                mTime -= Time.timeScale > 0f ? Time.deltaTime / Time.timeScale : 0f;
            }
            else
            {
                _fsm.SetState(_owner.StateIdle);
            }
        }
        else
        {
            if (!(_owner.AnimationUtil.IsPlaying()))
            {
                _owner.AnimationUtil.Play(_owner.GetAnimPath(mTagInData.TagInAnim), mTagInData.TagInTime * mTime - 0.1f);
            }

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
                _fsm.SetState(_owner.StateIdle);
            }
        }
    }
}
