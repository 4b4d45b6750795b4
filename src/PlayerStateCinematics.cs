/*
 * Plays the intro cinematic, or a randomly chosen one, and then loops an after-cinematics
 * animation until the state is left. Entering picks the data and raises PausePotionsEvent with
 * true, and leaving raises it with false. Update goes from In to Running to Finished, and
 * FinishCinematics jumps straight to Finished.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlayerStateCinematics : PlayerController.State
{
    private PlayerCombatData.CinematicsData _cinematicsData;
    public Action<bool> PausePotionsEvent;
    private CombatEnums.CinematicsStates _state;

    public PlayerStateCinematics()
    { }

    public override void OnEnterState()
    {
        if (_owner.Intro)
        {
            _cinematicsData = _owner.CurrentPlayerCombatData.Intro;
        }
        else
        {
            // The upper bound of the integer Random.Range is exclusive, so any index from 0 to
            // Length minus 1 can be picked.
            int rnd = Random.Range(0, _owner.CurrentPlayerCombatData.Cinematics.Length);
            _cinematicsData = _owner.CurrentPlayerCombatData.Cinematics[rnd];
        }
        _state = CombatEnums.CinematicsStates.In;
        if (PausePotionsEvent != null)
        {
            PausePotionsEvent(true);
        }
    }

    public override void OnExitState()
    {
        if (_owner.Intro)
        {
            // Clearing the flag makes the next entry pick a random cinematic.
            _owner.Intro = false;
        }
        if (PausePotionsEvent != null)
        {
            PausePotionsEvent(false);
        }
    }

    public override void Update()
    {
        float cinematicsTime = _cinematicsData.AnimTime;

        switch (_state)
        {
            case CombatEnums.CinematicsStates.In:
                _owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_cinematicsData.Anim), cinematicsTime,
                    cinematicsTime * 0.1f);
                _state = CombatEnums.CinematicsStates.Running;
                break;

            // EventCinematicsFinished fires only once, when Running sees the animation stop.
            case CombatEnums.CinematicsStates.Running:
                if (!_owner.AnimationUtil.IsPlaying())
                {
                    _state = CombatEnums.CinematicsStates.Finished;
                    if (_owner.EventCinematicsFinished != null)
                    { _owner.EventCinematicsFinished(CombatEnums.Character.Player); }
                }
                break;

            case CombatEnums.CinematicsStates.Finished:
                // The after-cinematics animation restarts each time it ends.
                if (!_owner.AnimationUtil.IsPlaying())
                {
                    _owner.AnimationUtil.Play(_owner.GetAnimPath(_cinematicsData.AfterCinematicsAnim),
                        _cinematicsData.AfterCinematicsAnimTime);
                }
                break;
        }
    }

    public override void FinishCinematics()
    {
        _state = CombatEnums.CinematicsStates.Finished;
        _owner.AnimationUtil.Play(_owner.GetAnimPath(_cinematicsData.AfterCinematicsAnim), _cinematicsData.AfterCinematicsAnimTime);
    }
}
