/*
 * Runs a dodge as its own sequence of steps. Start waits for a press, In plays the entry clip, and
 * Hold waits while that clip plays and then for a hold time. Out plays the exit clip, and Finished
 * waits out an override time before going to idle. Dodge sets the direction and records whether
 * the button is still held, while Update advances one step per frame using real delta time.
 * _isDodgeActive marks the window in which IsDodgeActive lets matching attacks miss, and
 * InterruptState lets another state cut the hold short.
 */
using UnityEngine;

public class PlayerStateDodge : PlayerController.State
{
    /// <summary>
    /// Steps of one dodge; they only ever move forward, from Start to Finished.
    /// </summary>
    private enum DodgeStates
    {
        Start,
        In,
        Hold,
        Out,
        Finished
    }

    private PlayerCombatData.DodgeData _dodgeData;
    private DodgeStates _dodgeState;
    private CombatEnums.DodgeDirection _dodgeDirection;
    /// <summary>
    /// Real seconds spent holding after the entry clip stopped.
    /// </summary>
    private float _dodgeHoldCurTime;
    /// <summary>
    /// True while the dodge button stays pressed during Hold, which lengthens the hold.
    /// </summary>
    private bool _dodgeHold;
    /// <summary>
    /// Real seconds spent in Finished, measured against DodgeOverrideTime.
    /// </summary>
    private float _dodgeOverrideCurTime;
    /// <summary>
    /// Window in which IsDodgeActive can report a dodged attack.
    /// </summary>
    private bool _isDodgeActive;
    /// <summary>
    /// Shared timer: it counts toward activation during the entry clip, then is reset and counts
    /// the active time after the exit clip starts.
    /// </summary>
    private float _dodgeToleranceCurTime;

    /// <summary>
    /// Every dodge starts from Start with all timers cleared; only Dodge sets the direction.
    /// </summary>
    public override void OnEnterState()
    {
        _dodgeData = _owner.CurrentPlayerCombatData.Dodge;
        _dodgeState = DodgeStates.Start;
        _dodgeHoldCurTime = 0;
        _dodgeHold = false;
        _dodgeOverrideCurTime = 0;
        _isDodgeActive = false;
        _dodgeToleranceCurTime = 0;
    }


    public override void OnExitState()
    {
        // Reports the button as released even if it is still held.
        if (_owner.EventDodgePressed != null)
        {
            _owner.EventDodgePressed(_dodgeDirection, false);
        }

        _dodgeHoldCurTime = 0;
        _dodgeOverrideCurTime = 0;
        _isDodgeActive = false;
        _dodgeToleranceCurTime = 0;

        CombatController.Instance.OnDodgeEnded();
        _owner.CheckForVulnerable();
    }

    /// <summary>
    /// Other states may take over in Start, Out and Finished, but in Hold only once the entry clip
    /// stops, and never in In.
    /// </summary>
    public override bool CanOverride()
    {
        var tCanOverride = false;
        if (_dodgeState != DodgeStates.In)
        {
            if (_dodgeState == DodgeStates.Hold)
            {
                if (!_owner.AnimationUtil.IsPlaying())
                {
                    tCanOverride = true;
                }
            }
            else
            {
                tCanOverride = true;
            }
        }

        return tCanOverride;
    }

    public override void Update()
    {
        string tAnimName = null;
        switch (_dodgeState)
        {
            case DodgeStates.In:
            // Dodging toward the screen side the player stands on, or from the center, uses the
            // short clip; dodging from the far side uses the wide one.
            switch (_dodgeDirection)
            {
                case CombatEnums.DodgeDirection.Left:
                switch (_owner.PlayerScreenPosition)
                {
                    case CombatEnums.PlayerScreenPosition.Left:
                    tAnimName = _dodgeData.DodgeShortLeftInAnim;
                    break;
                    case CombatEnums.PlayerScreenPosition.Right:
                    tAnimName = _dodgeData.DodgeWideLeftInAnim;
                    break;
                    case CombatEnums.PlayerScreenPosition.Center:
                    tAnimName = _dodgeData.DodgeShortLeftInAnim;
                    break;
                }
                break;

                case CombatEnums.DodgeDirection.Right:
                switch (_owner.PlayerScreenPosition)
                {
                    case CombatEnums.PlayerScreenPosition.Left:
                    tAnimName = _dodgeData.DodgeWideRightInAnim;
                    break;
                    case CombatEnums.PlayerScreenPosition.Right:
                    tAnimName = _dodgeData.DodgeShortRightInAnim;
                    break;
                    case CombatEnums.PlayerScreenPosition.Center:
                    tAnimName = _dodgeData.DodgeShortRightInAnim;
                    break;
                }
                break;
            }
            // The fade lasts half of DodgeInTime. In lasts a single frame, since the step moves to
            // Hold at once.
            _owner.AnimationUtil.CrossFade(_owner.GetAnimPath(tAnimName), _dodgeData.DodgeInTime, _dodgeData.DodgeInTime * 0.5f);
            _dodgeState = DodgeStates.Hold;

            _owner.SoundController.OnDodge();
            break;

            case DodgeStates.Hold:
            // After the entry clip stops, the hold lasts the minimum time, or the hero's hold time
            // while the button is held. The clamp never goes below the minimum: hero 0.3 with
            // minimum 0.5 gives 0.5, and hero 0.8 gives 0.8. Releasing the button drops the target
            // back to the minimum.
            if (!_owner.AnimationUtil.IsPlaying())
            {
                var tHoldTime = 0f;
                if (!_dodgeHold)
                {
                    tHoldTime = _dodgeData.DodgeHoldMinTime;
                }
                else
                {
                    tHoldTime = Mathf.Clamp(_owner.CurrentHeroData.DodgeHoldTime, _dodgeData.DodgeHoldMinTime, _owner.CurrentHeroData.DodgeHoldTime);
                }

                if (_dodgeHoldCurTime < tHoldTime)
                {
                    _dodgeHoldCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
                }
                else
                {
                    // The timer is reset so Finished can reuse it to measure active time after the
                    // exit starts.
                    _dodgeToleranceCurTime = 0;
                    _dodgeState = DodgeStates.Out;
                }
            }
            else if (!_isDodgeActive)
            {
                // The dodge turns active after DodgeInTime minus DodgeInTolerance real seconds of
                // the entry clip, for example 0.3 - 0.1 = 0.2 s.
                if (_dodgeToleranceCurTime < (_dodgeData.DodgeInTime - _dodgeData.DodgeInTolerance))
                {
                    _dodgeToleranceCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
                }
                else
                {
                    _isDodgeActive = true;
                }
            }
            break;

            case DodgeStates.Out:
            switch (_dodgeDirection)
            {
                case CombatEnums.DodgeDirection.Left:
                switch (_owner.PlayerScreenPosition)
                {
                    case CombatEnums.PlayerScreenPosition.Left:
                        tAnimName = _dodgeData.DodgeShortLeftOutAnim;
                        break;
                    case CombatEnums.PlayerScreenPosition.Right:
                        tAnimName = _dodgeData.DodgeWideLeftOutAnim;
                        break;
                    case CombatEnums.PlayerScreenPosition.Center:
                        tAnimName = _dodgeData.DodgeShortLeftOutAnim;
                        break;
                }
                break;

                case CombatEnums.DodgeDirection.Right:
                switch (_owner.PlayerScreenPosition)
                {
                    case CombatEnums.PlayerScreenPosition.Left:
                        tAnimName = _dodgeData.DodgeWideRightOutAnim;
                        break;
                    case CombatEnums.PlayerScreenPosition.Right:
                        tAnimName = _dodgeData.DodgeShortRightOutAnim;
                        break;
                    case CombatEnums.PlayerScreenPosition.Center:
                        tAnimName =_dodgeData.DodgeShortRightOutAnim;
                        break;
                }
                break;
            }
            // The exit clip fades over a tenth of DodgeOutTime.
            _owner.AnimationUtil.CrossFade(_owner.GetAnimPath(tAnimName), _dodgeData.DodgeOutTime,_dodgeData.DodgeOutTime * 0.1f);
            _dodgeState = DodgeStates.Finished;
            break;

            case DodgeStates.Finished:
            // The active window lasts DodgeOutTolerance more real seconds, while the override
            // timer runs alongside it and sends the state to idle.
            if (_isDodgeActive)
            {
                if (_dodgeToleranceCurTime < _dodgeData.DodgeOutTolerance)
                {
                    _dodgeToleranceCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
                }
                else
                {
                    _isDodgeActive = false;
                }
            }
            if (_dodgeOverrideCurTime < _dodgeData.DodgeOverrideTime)
            {
                _dodgeOverrideCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
            }
            else
            {
                _fsm.SetNextState(_owner.StateIdle);
            }
            break;
        }
    }

    /// <summary>
    /// Up and Down attacks miss any active dodge. UpLeft, Right and DownRight miss a right dodge,
    /// and Left, DownLeft and UpRight miss a left dodge. Outside the active window nothing is
    /// dodged.
    /// </summary>
    public override bool IsDodgeActive(CombatEnums.Direction attackDirection)
    {
        var tIsDodgeActive = false;
        if (_isDodgeActive)
        {
            switch (attackDirection)
            {
                case CombatEnums.Direction.Up:
                case CombatEnums.Direction.Down:
                tIsDodgeActive = true;
                break;
                case CombatEnums.Direction.UpLeft:
                case CombatEnums.Direction.Right:
                case CombatEnums.Direction.DownRight:
                if (_dodgeDirection == CombatEnums.DodgeDirection.Right)
                {
                    tIsDodgeActive = true;
                }
                break;
                case CombatEnums.Direction.Left:
                case CombatEnums.Direction.DownLeft:
                case CombatEnums.Direction.UpRight:
                if (_dodgeDirection == CombatEnums.DodgeDirection.Left)
                {
                    tIsDodgeActive = true;
                }
                break;
            }
        }
        return tIsDodgeActive;
    }

    public override void Dodge(CombatEnums.DodgeDirection dodgeDirection, bool pressed)
    {
        if (pressed)
        {
            // Only the first press, in Start, fixes the direction and raises the dodge events;
            // later presses matter only in Hold.
            if (_dodgeState == DodgeStates.Start)
            {
                _dodgeDirection = dodgeDirection;
                _dodgeState = DodgeStates.In;

                if (_owner.EventDodgePressed != null)
                {
                    _owner.EventDodgePressed(_dodgeDirection, true);
                }
                _owner.RaisePlayerDodgeEvent();

                CombatController.Instance.OnDodgeStarted(_dodgeDirection);
            }

            if (_dodgeState == DodgeStates.Hold)
            {
                _dodgeHold = true;
            }
        }
        else
        {
            // Releasing the button outside Hold changes nothing.
            if (_dodgeState == DodgeStates.Hold)
            {
                _dodgeHold = false;
            }
        }
    }

    /// <summary>
    /// Only a dodge in Hold is cut short. If the entry clip has stopped, the exit clip plays at
    /// once; otherwise only the step changes. The button is reported released in every case.
    /// </summary>
    public override void InterruptState()
    {
        if (_dodgeState == DodgeStates.Hold)
        {
            _dodgeState = DodgeStates.Out;
            if (!_owner.AnimationUtil.IsPlaying())
            {
                string tAnimName = null;
                switch (_dodgeDirection)
                {
                    case CombatEnums.DodgeDirection.Left:
                    switch (_owner.PlayerScreenPosition)
                    {
                        case CombatEnums.PlayerScreenPosition.Left:
                            tAnimName =_dodgeData.DodgeShortLeftOutAnim;
                            break;
                        case CombatEnums.PlayerScreenPosition.Right:
                            tAnimName = _dodgeData.DodgeWideLeftOutAnim;
                            break;
                        case CombatEnums.PlayerScreenPosition.Center:
                            tAnimName = _dodgeData.DodgeShortLeftOutAnim;
                            break;
                    }
                    break;

                    case CombatEnums.DodgeDirection.Right:
                    switch (_owner.PlayerScreenPosition)
                    {
                        case CombatEnums.PlayerScreenPosition.Left:
                            tAnimName = _dodgeData.DodgeWideRightOutAnim;
                            break;
                        case CombatEnums.PlayerScreenPosition.Right:
                            tAnimName = _dodgeData.DodgeShortRightOutAnim;
                            break;
                        case CombatEnums.PlayerScreenPosition.Center:
                            tAnimName = _dodgeData.DodgeShortRightOutAnim;
                            break;
                    }
                    break;
                }
                _owner.AnimationUtil.Play(_owner.GetAnimPath(tAnimName), _dodgeData.DodgeOutTime);
            }
        }
        if (_owner.EventDodgePressed != null)
        {
            _owner.EventDodgePressed(_dodgeDirection, false);
        }
    }
}
