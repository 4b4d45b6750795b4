/*
 * Runs the player's defeat. On the first Update, a regular mission goes straight to the final
 * death clip. A fighting pit instead plays the defeat-in clip, raises EventLost, and restarts the
 * defeat clip until PlayFinalDeathAnim is called. After the death clip stops, a blood pool is
 * spawned once at the model's pos_bloodPool node.
 */
using UnityEngine;

public class PlayerStateDead : PlayerController.State
{
    private PlayerCombatData.DeadData _deadData;
    private bool _processDead;
    private float _crossfadeTime;
    private bool _defeatOngoing;
    private bool _bloodPool;

    public override void OnEnterState()
    {
        _deadData = _owner.CurrentPlayerCombatData.Dead;
        _processDead = false;
        _defeatOngoing = false;
        _bloodPool = false;

        // Leaving a dodge interrupts it and doubles the death cross-fade share to 0.2 of
        // DeathTime.
        if (_fsm.PreviousState == _owner.StateDodge)
        {
            _owner.StateDodge.InterruptState();
            _crossfadeTime = 0.2f;
        }
        else
        {
            _crossfadeTime = 0.1f;
        }

        // Input buttons are turned off for the whole state.
        if (_owner.EventEnableButtons != null)
        {
            _owner.EventEnableButtons(false);
        }
    }

    public override void Update()
    {
        if (!_defeatOngoing)
        {
            if (!Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
            {
                PlayFinalDeathAnim();
            }
            else
            {
                _owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_deadData.DefeatInAnim));
                if (_owner.EventLost != null)
                {
                    _owner.EventLost(_deadData.LostStageData[0], _owner.EnemyController.EnemyId());
                }
            }

            _defeatOngoing = true;
        }
        else if (_defeatOngoing && !_processDead)
        {
            // Restarts the defeat clip whenever it stops, until the final death begins.
            if (!_owner.AnimationUtil.IsPlaying())
            {
                _owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_deadData.DefeatAnim));
            }
        }
        else if (_processDead && !_owner.AnimationUtil.IsPlaying() && !_bloodPool)
        {
            _bloodPool = true;
            _owner.EffectsController.BloodPoolOnPlayer(_owner.CurrentModelSpawner.GetNodeInModel("pos_bloodPool").transform);
        }
    }

    public override void OnExitState()
    {
    }

    /// <summary>
    /// This method is public, so it also serves to end a fighting-pit defeat; it resets the fight
    /// stats and raises the countdown event.
    /// </summary>
    public void PlayFinalDeathAnim()
    {
        _processDead = true;
        _owner.ResetStatsToFight(false);

        _owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_deadData.DeathAnim), _deadData.DeathTime, _deadData.DeathTime * _crossfadeTime);

        if (_owner.EventPlayerCountDownFinished != null)
        {
            _owner.EventPlayerCountDownFinished(_deadData.DeadStageData[0]);
        }
    }


}
