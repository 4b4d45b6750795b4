/// <summary>
/// Runs the player's guard as a frame-driven stage machine. A press in Start moves to In, which
/// crossfades the raise animation. InFinished makes the guard active once BlockInTime minus
/// BlockInTolerance of real time has passed, and Hold then loops the idle animation. After release,
/// a BlockMinTime countdown leads to Out, and Finished keeps the guard active for BlockOutTolerance
/// longer before going to idle once the animation ends. A hit keeps Hold and plays the damage
/// animation. Example: BlockInTime 0.5 and tolerance 0.2 make the guard active after 0.3 s.
/// </summary>
public class PlayerStateBlock : PlayerController.State
{
    enum BlockStates
    {
        Start,
        In,
        InFinished,
        Hold,
        Out,
        Finished
    };

    private PlayerCombatData.BlockData _blockData;
    private BlockStates _blockState;
    private float _blockHoldCurTime;
    private bool _blockHold;
    private bool _isBlockActive;
    private float _blockToleranceCurTime;
    private float _blockMinTime;

    public PlayerStateBlock()
    { }

    public override void OnEnterState()
    {
        _blockData = _owner.CurrentPlayerCombatData.Block;
        _blockState = BlockStates.Start;
        _blockHoldCurTime = 0f;
        _isBlockActive = false;
        _blockToleranceCurTime = 0f;
        _owner.EnemyController.PlayerStartedBlock();
    }

    public override void OnExitState()
    {
        if (_owner.EventBlockPressed != null)
        { _owner.EventBlockPressed(false); }
        _owner.CheckForVulnerable();
    }

    private void ReduceStamina(float holdTime)
    {
    }

    public override void Update()
    {
        switch (_blockState)
        {
            case BlockStates.In:
                _owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_blockData.BlockInAnim), _blockData.BlockInTime,
                    _blockData.BlockInTime * 0.8f);
                _blockState = BlockStates.InFinished;
                _owner.SoundController.OnRaiseShield();
                break;

            case BlockStates.InFinished:
                if(!_isBlockActive)
                {
                    if(_blockToleranceCurTime < (_blockData.BlockInTime - _blockData.BlockInTolerance))
                    {
                        _blockToleranceCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
                    }
                    else
                    {
                        _blockToleranceCurTime = 0f;
                        _isBlockActive = true;
                    }
                }

                if (!_owner.AnimationUtil.IsPlaying())
                {
                    _blockState = BlockStates.Hold;
                }
                break;

            case BlockStates.Hold:
                //Idle Animation
                if (!_owner.AnimationUtil.IsPlaying())
                {
                    _owner.AnimationUtil.Play(_owner.GetAnimPath(_blockData.BlockIdleAnim), _blockData.BlockIdleTime);
                }

                if (!_blockHold)
                {
                    if (_blockHoldCurTime < _blockMinTime)
                    {
                        _blockHoldCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
                    }
                    else
                    {
                        ReduceStamina(_blockHoldCurTime);
                        _blockState = BlockStates.Out;
                    }
                }
                else
                {
                    ReduceStamina(_owner.CombatTimeWrapper.RealDeltaTime);
                }

                //Check for low stamina
                if (_owner.IsLowOnStamina())
                {
                }

                break;

            case BlockStates.Out:
                _owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_blockData.BlockOutAnim), _blockData.BlockOutTime,
                    _blockData.BlockOutTime * 0.1f);
                _blockState = BlockStates.Finished;
                _owner.SoundController.OnRaiseShield();
                break;

            case BlockStates.Finished:
                if (_isBlockActive)
                {
                    if (_blockToleranceCurTime < (_blockData.BlockOutTolerance))
                    {
                        _blockToleranceCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
                    }
                    else
                    {
                        _isBlockActive = false;
                    }
                }

                if (!_owner.AnimationUtil.IsPlaying())
                {
                    _fsm.SetNextState(_owner.StateIdle);
                }
                break;
        }
    }

    public override void Damage(EnemyAttack enemyAttack)
    {
        if (_owner.EventBlockDamage != null)
        { _owner.EventBlockDamage(); }

        _blockState = BlockStates.Hold;
        _owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_blockData.BlockDamageAnim), _blockData.BlockDamageTime,
            _blockData.BlockDamageTime * 0.1f);

        CombatController.Instance.OnBlocked();
    }

    public override bool IsBlockActive()
    {
        return _isBlockActive;
    }

    public override void Block(bool pressed)
    {
        _blockHold = pressed;

        if (pressed)
        {
            if (_owner.EventBlockPressed != null)
            { _owner.EventBlockPressed(true); }
            if (_blockState == BlockStates.Start)
            {
                _blockHoldCurTime = 0f;
                _isBlockActive = false;
                _blockToleranceCurTime = 0f;

                _blockState = BlockStates.In;
                _blockMinTime = _blockData.BlockMinTime;
            }
            else if(_blockState == BlockStates.Hold)
            {
                _blockHoldCurTime = 0f;
            }
        }
        else
        {
            _blockHoldCurTime = 0f;
            _blockMinTime = _blockData.BlockMinTime;
        }
    }

    public override void InterruptState()
    {
        _blockHold = false;
        _blockState = BlockStates.Out;
        ReduceStamina(_blockHoldCurTime);
    }
}
