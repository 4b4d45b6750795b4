/*
 * Plays the revive animation after death and plays the potion sound once when the clip passes 60
 * percent. Once nothing is playing, it marks the state ready to leave, raises
 * EventNotifySecondChanceEnd and starts the idle animation. Leaving the state fires
 * FinishReviveCinematics and re-enables gesture input.
 */
using System;
using UnityEngine;

public class PlayerStateRecoverFromDead : PlayerController.State
{
	public Action FinishReviveCinematics;
    public Action EventNotifySecondChanceEnd;

    PlayerCombatData.RecoverFromDeadData _recoverFromDeadData;
    private bool _readyToLeaveState;
    public bool ReadyToLeaveState { get { return _readyToLeaveState; } }
    public bool _reviveSfxPlayed;

    public override void OnEnterState()
    {
        _recoverFromDeadData = _owner.CurrentPlayerCombatData.RecoverFromDead;

        _owner.EffectsController.SpawnReviveEffect();

        ForceRecoverFromDeadAnim();
        // The flags are reset after the animation starts, so each revive can play the sound and
        // finish again.
        _readyToLeaveState = false;
        _reviveSfxPlayed = false;
    }

    public override void OnExitState()
    {
        if (FinishReviveCinematics != null) FinishReviveCinematics();
        _owner.CanHandleGesture = true;
    }

    public void ForceRecoverFromDeadAnim()
	{
		_owner.AnimationUtil.Play(_owner.GetAnimPath(_recoverFromDeadData.RecoverFromDeadAnim));
	}

    public override void Update()
    {
        if (!_reviveSfxPlayed && _owner.AnimationUtil.GetNormalizedTime(_recoverFromDeadData.RecoverFromDeadAnim) >= .6f )
        {
            _reviveSfxPlayed = true;
            _owner.SoundController.OnPotion();
        }

        if (!_owner.AnimationUtil.IsPlaying())
        {
            _readyToLeaveState = true;

            if (EventNotifySecondChanceEnd != null) EventNotifySecondChanceEnd();

			_owner.StateIdle.ForceIdleAnim();
        }
    }
}
