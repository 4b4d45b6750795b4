/*
 * Runs one player attack chain as a frame-driven stage machine. Attack records the swipe gesture,
 * checks the enemy for a parry and picks direction-specific animations, and Update then steps the
 * swing through preparation, execution, overshoot and blend. Partway through execution it builds
 * the real PlayerAttack, sends it to the enemy, and reacts to the result with events, effects,
 * sounds and blood decals. Between swings a link timer first plays a stance-out animation and then
 * returns to idle. Attack resets the shared timers, counters and animation set, Update advances
 * them, and CanOverride, CanQueueAttack and IsBlockable report them to the controller.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlayerStateAttack : PlayerController.State
{
    private PlayerCombatData.AttackData _attackData;
    /// <summary>
    /// Attack sets Start, and the next Update turns it into Preparation. None, Start and Finished
    /// all count as no swing animation running.
    /// </summary>
    private CombatEnums.AnimStages _attackState;
    /// <summary>
    /// Slots 0 to 3 hold the preparation, execution, overshoot and blend entries. UpdateAttackAnim
    /// indexes them with (int)_attackState, so those four enum values must map to 0 to 3.
    /// </summary>
    private string[] _attackAnimNames;
    private float[] _attackAnimLenghts;
    /// <summary>
    /// Advances with CombatTimeWrapper.DeltaTime, unlike the other timers, which use RealDeltaTime.
    /// It only advances while damage is still pending in Execution, and IsBlockable compares it
    /// with _timeToBlock.
    /// </summary>
    private float _executionElapsedTime;

    private float _timeToBlock;
    private string _attackBlockedAnimName;
    private float _attackBlockedAnimLenght;
    /// <summary>
    /// Once set by a Block result, this stops attacks from being queued and makes Update wait for
    /// the block animation before going to idle.
    /// </summary>
    private bool _attackBlocked;

    private string _attackParriedAnimName;
    private float _attackParriedAnimLenght;

    /// <summary>
    /// Counts the swings in the current chain. A value of 1 selects the FirstAttack data and higher
    /// values select RegularAttack. The link timeout and the end of a slowdown reset it to 0.
    /// </summary>
    private int _attackCounter;
    private float _attackLinkCurTime;
    private Gesture.GestureData _gestureData;
    /// <summary>
    /// Real seconds that must pass in Overshoot or Blend before CanOverride allows the next swing
    /// to cut in.
    /// </summary>
    private float _overrideTime;
    private float _overrideCurTime;
    private bool _isOverrideTimeEnabled;
    /// <summary>
    /// Set by the first link timeout. While it is set, a second timeout goes to idle and
    /// CanOverride returns true.
    /// </summary>
    private bool _timeOut;
    /// <summary>
    /// The hit lands once _applyDamageCurTime reaches this value. _applydamage makes sure it lands
    /// only once per swing.
    /// </summary>
    private float _applyDamageTime;
    private float _applyDamageCurTime;
    private bool _applydamage;

    /// <summary>
    /// Slowdown timers for the last attack of a chain. _slowDownCurtime at exactly 0 means the
    /// countdown has not started yet.
    /// </summary>
    private float _slowDownCurtime;
    private float _slowDownTime;
    private bool _slowDownLastAttack;

    private bool _scratch;

    /// <summary>
    /// Only the constructor clears this, so the blood flag carries over between entries into this
    /// state.
    /// </summary>
    private bool _weaponBlood;

    private float mParryAnlgeTolerance;

    private SettingsFloat mSettingScratchPercentage;

    public PlayerStateAttack()
    {
        _weaponBlood = false;

        // The setting object is fetched once here, and its Value is read again on every hit.
        mSettingScratchPercentage = Main.Instance.Settings.GetFloat("PlayerScratchPercentage");
    }

    public override void OnEnterState()
    {
        // Re-read on every entry so that the current combat data applies.
        _attackData = _owner.CurrentPlayerCombatData.Attack;

        _attackCounter = 0;
        _attackLinkCurTime = 0f;
        _overrideCurTime = 0f;
        _overrideTime = 0f;
        _overrideCurTime = 0f;
        _applyDamageTime = 0f;
        _applyDamageCurTime = 0f;
        _slowDownCurtime = 0f;
        _slowDownTime = 0f;
        _slowDownLastAttack = false;
        _applydamage = false;
        _timeOut = false;
        _attackBlocked = false;
        _executionElapsedTime = 0f;
        _timeToBlock = 0f;

        mParryAnlgeTolerance = Main.Instance.playerProfile.CurrentPlayer.ParryAnlgeTolerance;

        // New arrays on every entry, so no animation set from an earlier chain survives.
        _attackAnimNames = new string[5];
        _attackAnimLenghts = new float[5];
        _attackState = CombatEnums.AnimStages.None;
    }

    public override void OnExitState()
    {
        // Leaving mid-attack must not leave the game running at an altered time scale.
        Time.timeScale = 1f;
        _attackState = CombatEnums.AnimStages.None;
    }

    public override void Update()
    {
        // The stage advances first, so this frame's damage and timer checks already see the new
        // stage.
        UpdateAttackAnim();

        if (IsAttackAnimRunning())
        {
            if (_applydamage && _attackState == CombatEnums.AnimStages.Execution)
            {
                _executionElapsedTime += _owner.CombatTimeWrapper.DeltaTime;

                // Example: with an ApplyDamageTime of 0.15, the hit lands on the first Execution
                // frame after 0.15 real seconds have built up. With 0 it lands on the first
                // Execution frame.
                if (_applyDamageCurTime < _applyDamageTime)
                {
                    _applyDamageCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
                }
                else
                {
                    _applydamage = false;

                    // The multiplier comes from the hero's trait against the current enemy's
                    // trait.
                    float damageMul = CombatEnums.GetDamageMultipler(_owner.CurrentHeroData.Trait,
                        CombatController.Instance.CurrentEnemyData.Trait);

                    float damageAmount = Main.Instance.playerProfile.CurrentPlayerConfig.Stats.CurrentAttackPower * damageMul;
                    // Example: attack power 40 and multiplier 1.5 give 60 damage. At 10 percent
                    // the scratch damage is 6. At 1 percent, 50 damage would give 0.5, which is
                    // raised to the floor of 1.
                    float scrachDamage = Mathf.Max((damageAmount * mSettingScratchPercentage.Value) / 100.0f, 1.0f);
                    PlayerAttack playerAttack = new PlayerAttack(damageAmount, scrachDamage, CombatEnums.AttackType.Weak, _gestureData.direction, _gestureData.angle, mParryAnlgeTolerance, _owner.CurrentHeroData.ComboAttackType);
                    CombatEnums.AttackedResult result = _owner.EnemyController.Attacked(playerAttack);

                    // Cleared before the switch, so only the Block case leaves it set.
                    _attackBlocked = false;

                    switch (result)
                    {
                        case CombatEnums.AttackedResult.Damage:
                            // The handler receives the swing number within the chain.
                            if (_owner.EventRegularAttack != null)
                            { _owner.EventRegularAttack(_attackCounter); }
                            _owner.EffectsController.Attack(_gestureData.angle, _gestureData.direction);
                            _owner.SoundController.OnAttack();
                            SetDamageTexture();
                            _owner.RaisePlayerSlashEvent();
                            break;

                        case CombatEnums.AttackedResult.Scratch:
                            _owner.RaisePlayerScratchEvent();
                            if (_owner.EventScratch != null)
                            { _owner.EventScratch(); }
                            // With NoGrazeEnabled, a scratch uses the normal hit effect and sound
                            // but still counts as a scratch for events and decals.
                            if (!_owner.NoGrazeEnabled)
                            {
                                _owner.EffectsController.Scratch(_gestureData.angle, _gestureData.direction);
                                if (_owner.CurrentHeroData.PrimaryAttackType == CombatEnums.ComboAttackType.Club)
                                {
                                    _owner.SoundController.OnClubScratch();
                                }
                                else
                                {
                                    _owner.SoundController.OnScratch();
                                }
                            }
                            else
                            {
                                _owner.EffectsController.Attack(_gestureData.angle, _gestureData.direction);
                                _owner.SoundController.OnAttack();
                            }
                            SetDamageTexture();
                            // Clearing the queue ends any swings the player lined up after this
                            // one.
                            _owner.ResetAttackQueue();
                            break;

                        case CombatEnums.AttackedResult.Block:
                            if (_owner.EventAttackBlocked != null)
                            { _owner.EventAttackBlocked(); }
                            // Restores normal speed in case a slowdown was running.
                            Time.timeScale = 1f;
                            _owner.EffectsController.SparkOnEnemy(_gestureData.angle, _gestureData.direction);
                            _owner.SoundController.OnBlock();
                            _attackBlocked = true;
                            // The block animation uses its own length and a 1% crossfade. Setting
                            // Finished stops the chain, and Update's blocked branch waits for this
                            // animation to end.
                            _owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_attackBlockedAnimName), _attackBlockedAnimLenght, _attackBlockedAnimLenght * 0.01f);
                            _attackState = CombatEnums.AnimStages.Finished;
                            _owner.ResetAttackQueue();
                            break;

                        case CombatEnums.AttackedResult.Miss:
                            if (_owner.EventAttackMissed != null)
                            { _owner.EventAttackMissed(); }
                            _owner.SoundController.OnMiss();
                            _owner.ResetAttackQueue();
                            break;

                        default:
                            break;
                    }
                }
            }

            if (_slowDownLastAttack)
            {
                // The first frame only nudges the timer above 0 to mark it as started. Counting
                // uses real time, so the reduced time scale does not stretch it. Example: a
                // SlowDownTime of 0.5 restores speed and resets the counter about 0.5 real seconds
                // later.
                if (_slowDownCurtime == 0f)
                {
                    _slowDownCurtime += 0.0001f;
                }
                else if (_slowDownCurtime < _slowDownTime)
                {
                    _slowDownCurtime += _owner.CombatTimeWrapper.RealDeltaTime;
                }
                else
                {
                    Time.timeScale = 1f;
                    _slowDownLastAttack = false;
                    _attackCounter = 0;
                }
            }

            if (_isOverrideTimeEnabled)
            {
                // The override timer only runs in the late stages and stops once it has passed
                // _overrideTime.
                if (_attackState == CombatEnums.AnimStages.Overshoot || _attackState == CombatEnums.AnimStages.Blend)
                {
                    if (_overrideCurTime <= _overrideTime)
                    {
                        _overrideCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
                    }
                }
            }
        }
        else
        {
            if (!_attackBlocked)
            {
                // Runs while no swing is animating and the attack was not blocked.
                _attackLinkCurTime += _owner.CombatTimeWrapper.RealDeltaTime;

                // Example: with a timeout of 1.0, the stance-out animation plays after 1 s and the
                // timer resets. After another 1 s without an Attack call, the state goes to idle.
                // Attack clears _timeOut in between.
                if (_attackLinkCurTime >= _attackData.AttackLinkTimeOut)
                {
                    if (!_timeOut)
                    {
                        _timeOut = true;
                        _attackState = CombatEnums.AnimStages.None;
                        _owner.AnimationUtil.Play(_owner.GetAnimPath(_attackData.AttackStanceOutAnim), _attackData.AttackStanceOutTime);
                        _attackCounter = 0;
                        _attackLinkCurTime = 0;

                        _overrideCurTime = 0f;
                        _attackState = CombatEnums.AnimStages.None;
                    }
                    else
                    {
                        _fsm.SetNextState(_owner.StateIdle);
                    }
                }
            }
            else
            {
                // After a block, the state only waits for the block animation to end.
                if (!_owner.AnimationUtil.IsPlaying())
                {
                    _fsm.SetNextState(_owner.StateIdle);
                }
            }
        }
    }

    /// <summary>
    /// Per-swing timers reset before the probe. The counter increases before SetAttackAnim, so the
    /// first swing sees 1.
    /// </summary>
    public override void Attack(ref Gesture.GestureData data)
    {
        _gestureData = data;
        _attackCounter += 1;
        _applydamage = true;
        _applyDamageCurTime = 0f;
        _timeOut = false;
        _executionElapsedTime = 0f;
        _attackLinkCurTime = 0f;

        _overrideCurTime = 0f;
        _slowDownCurtime = 0f;

        // This probe carries zero damage and zero scratch. It only asks the enemy how it reacts to
        // a swing starting. The real damage is sent during Execution.
        PlayerAttack playerAttack = new PlayerAttack(0f, 0f, CombatEnums.AttackType.Weak, _gestureData.direction, _gestureData.angle, mParryAnlgeTolerance, _owner.CurrentHeroData.ComboAttackType);
        CombatEnums.AttackedResult result = _owner.EnemyController.PlayerStartedAttack(playerAttack);

        // On a parry result, the enemy loses stamina and combo stats grow. The event raised
        // depends on whether the enemy can now become vulnerable.
        if (result == CombatEnums.AttackedResult.ParrySuccess)
        {
            float cost = CombatController.Instance.EnemyControllerWrapper.EnemyData.EnemyStats.StaminaData.GetFailedParryCost();
            CombatController.Instance.EnemyControllerWrapper.ReduceStamina(cost, CombatEnums.VulnerableCause.Parry);
            CombatController.Instance.UpdateComboStats(CombatController.Instance.CurrentComboData.ComboGainPercentageParry);

            if (_owner.EnemyController.CanEnemyGoVulnerable() == false)
            {
                if (_owner.EventRegularParrySuccessful != null)
                { _owner.EventRegularParrySuccessful(); }
            }
            else
            {
                if (_owner.EventEnemyVulnerable != null)
                { _owner.EventEnemyVulnerable(); }
            }
        }

        if (result == CombatEnums.AttackedResult.ParryFail)
        {
            float cost = CombatController.Instance.EnemyControllerWrapper.EnemyData.EnemyStats.StaminaData.GetSuccessfulParryCost();
            CombatController.Instance.EnemyControllerWrapper.ReduceStamina(cost, CombatEnums.VulnerableCause.Parry);

            // This event only fires when the enemy cannot become vulnerable. Otherwise nothing is
            // raised here.
            if (_owner.EnemyController.CanEnemyGoVulnerable() == false)
            {
                if (_owner.EventRegularParryFailed != null)
                { _owner.EventRegularParryFailed(); }
            }
        }

        SetAttackAnim(_gestureData);
        // UpdateAttackAnim picks up Start on the next Update.
        _attackState = CombatEnums.AnimStages.Start;
    }

    public override bool CanOverride()
    {
        // Example: with an AttackOverrideTime of 0.2, a new swing may override once 0.2 real
        // seconds have been spent in Overshoot or Blend, or at once after the first link timeout.
        if (_isOverrideTimeEnabled)
        {
            if (_overrideCurTime >= _overrideTime || _timeOut)
            {
                return true;
            }
        }

        return false;
    }

    public override void StartComboAttack(ComboData comboData)
    {
        _fsm.SetNextState(_owner.StateIdle);
    }

    /// <summary>
    /// True only for Preparation, Execution, Overshoot and Blend.
    /// </summary>
    private bool IsAttackAnimRunning()
    {
        bool res = _attackState == CombatEnums.AnimStages.None || _attackState == CombatEnums.AnimStages.Start ||
                   _attackState == CombatEnums.AnimStages.Finished;

        return !res;
    }

    public override bool CanQueueAttack()
    {
        if (_attackBlocked)
        {
            return false;
        }
        return true;
    }

    public override void StartParry()
    {
        // The parried animation runs as the Blend stage, so UpdateAttackAnim finishes the chain
        // when it stops. Overrides are disabled until the next CopyAttackData.
        _owner.AnimationUtil.Play(_owner.GetAnimPath(_attackParriedAnimName), _attackParriedAnimLenght);
        _attackState = CombatEnums.AnimStages.Blend;
        _isOverrideTimeEnabled = false;
        _owner.RaisePlayerParryEvent(_owner.CurrentHeroData.ObjectId);

        _owner.AnimationUtil.StartCoroutine(HandleParryGFX());
    }

    private IEnumerator HandleParryGFX()
    {
        // Waits one frame before the parry visuals and sound.
        yield return null;
        CombatController.Instance.OnParrySuccessful(_gestureData.direction);

        _owner.EffectsController.Parry(_gestureData.angle, _gestureData.direction);
        _owner.SoundController.OnParry();
    }

    private void SetAttackAnim(Gesture.GestureData data)
    {
        PlayerAttackData.Animations animData = null;

        // The first swing of a chain uses FirstAttack animations and later swings use
        // RegularAttack. The block and parry animation names come from the same set.
        if (_attackCounter == 1)
        {
            animData = CopyAttackData(data.direction, _attackData.FirstAttack, false);
            _attackBlockedAnimName = animData.AnimBlock;
            _attackParriedAnimName = animData.AnimParry;
        }
        else
        {
            animData = CopyAttackData(data.direction, _attackData.RegularAttack, false);
            _attackBlockedAnimName = animData.AnimBlock;
            _attackParriedAnimName = animData.AnimParry;
        }

        _attackAnimNames[0] = animData.AnimPreparation;
        _attackAnimNames[1] = animData.AnimExecution;
        _attackAnimNames[2] = animData.AnimOvershoot;
        _attackAnimNames[3] = animData.AnimBlend;
    }

    private void UpdateAttackAnim()
    {
        int index = 0;

        switch (_attackState)
        {
            case CombatEnums.AnimStages.Start:
                // Preparation crossfades over half its length. Each later stage starts with Play
                // once the previous animation stops.
                _attackState = CombatEnums.AnimStages.Preparation;

                index = (int)_attackState;
                _owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_attackAnimNames[index]), _attackAnimLenghts[index],
                    _attackAnimLenghts[index] * 0.5f);
                _owner.RaiseEventStartAttackPreparation();

                break;

            case CombatEnums.AnimStages.Preparation:
                if (!_owner.AnimationUtil.IsPlaying())
                {
                    _attackState = CombatEnums.AnimStages.Execution;

                    //Start Execution State
                    index = (int)_attackState;
                    _owner.AnimationUtil.Play(_owner.GetAnimPath(_attackAnimNames[index]), _attackAnimLenghts[index]);
                    _owner.RaiseEventStartAttackExecution();
                }
                break;

            case CombatEnums.AnimStages.Execution:
                if (!_owner.AnimationUtil.IsPlaying())
                {
                    _attackState = CombatEnums.AnimStages.Overshoot;

                    //Start Overshoot State
                    index = (int)_attackState;

                    _owner.AnimationUtil.Play(_owner.GetAnimPath(_attackAnimNames[index]), _attackAnimLenghts[index]);
                    _owner.RaiseEventStartAttackOvershoot();
                }
                break;

            case CombatEnums.AnimStages.Overshoot:
                if (!_owner.AnimationUtil.IsPlaying())
                {
                    _attackState = CombatEnums.AnimStages.Blend;

                    //Start Blend State
                    index = (int)_attackState;
                    _owner.AnimationUtil.Play(_owner.GetAnimPath(_attackAnimNames[index]), _attackAnimLenghts[index]);
                    _owner.RaiseEventStartAttackBlend();
                }
                break;

            case CombatEnums.AnimStages.Blend:
                if (!_owner.AnimationUtil.IsPlaying())
                {
                    // Finished stops IsAttackAnimRunning, so the link timer in Update starts
                    // counting.
                    _attackState = CombatEnums.AnimStages.Finished;
                    _owner.CheckForVulnerable();
                }
                break;
        }
    }

    /// <summary>
    /// Besides returning the animations for the direction, this fills the stage lengths, damage
    /// delay, block threshold and override, block and parry timings as a side effect.
    /// </summary>
    public PlayerAttackData.Animations CopyAttackData(CombatEnums.Direction direction, PlayerAttackData attackData, bool lastAttack)
    {
        PlayerAttackData.Animations animData = null;

        switch (direction)
        {
            case CombatEnums.Direction.Up: animData = attackData.Up;
                break;

            case CombatEnums.Direction.UpRight: animData = attackData.UpRight;
                break;

            case CombatEnums.Direction.Right: animData = attackData.Right;
                break;

            case CombatEnums.Direction.DownRight: animData = attackData.DownRight;
                break;

            case CombatEnums.Direction.Down: animData = attackData.Down;
                break;

            case CombatEnums.Direction.DownLeft: animData = attackData.DownLeft;
                break;

            case CombatEnums.Direction.Left: animData = attackData.Left;
                break;
            case CombatEnums.Direction.UpLeft: animData = attackData.UpLeft;
                break;

            default:
                break;
        }

        _attackAnimLenghts[0] = attackData.PreparationTime;
        _attackAnimLenghts[1] = attackData.ExecutionTime;
        _attackAnimLenghts[2] = attackData.OvershootTime;
        _attackAnimLenghts[3] = attackData.BlendTime;

        _applyDamageTime = attackData.ApplyDamageTime;

        _timeToBlock = _owner.CurrentPlayerCombatData.Block.TimeToOverrideAttack;

        // The cast needs attackData to be a PlayerLastAttackData when lastAttack is true and a
        // PlayerRegularAttackData otherwise, or it throws.
        if (lastAttack)
        {
            _slowDownTime = ((PlayerLastAttackData)attackData).SlowDownTime;
            _isOverrideTimeEnabled = false;
            _overrideTime = 0f;
        }
        else
        {
            _isOverrideTimeEnabled = true;
            _overrideTime = ((PlayerRegularAttackData)attackData).AttackOverrideTime;
            _attackBlockedAnimLenght = ((PlayerRegularAttackData)attackData).BlockTime;
            _attackParriedAnimLenght = ((PlayerRegularAttackData)attackData).ParryTime;
        }

        return animData;
    }

    /// <summary>
    /// Applies blood texture index 0, and also to the shield for dual-weapon styles. It loads
    /// _attackData on demand so it can run before the state was ever entered.
    /// </summary>
    public void ClearDamageTexture()
    {
        if (_attackData == null)
        {
            _attackData = _owner.CurrentPlayerCombatData.Attack;
        }

        if (_attackData != null)
        {
            MaterialExtension.TrySetTexture(_owner.ModelSword.renderer.material, "_DecalMap", Resources.Load(_attackData.BloodTexture[0]) as Texture2D);

            if (CombatEnums.IsDualWeaponKind(_owner.CurrentHeroData.FightStyle))
            {
                MaterialExtension.TrySetTexture(_owner.ModelShield.renderer.material, "_DecalMap", Resources.Load(_attackData.BloodTexture[0]) as Texture2D);
            }
        }
    }

    /// <summary>
    /// Applies texture index 1, but only when violence is enabled and a hit since construction has
    /// set _weaponBlood.
    /// </summary>
    public void ReEvalDamageTexture()
    {
        if (Singleton<HdPlatform>.Instance.ViolenceEnabled && _weaponBlood)
        {
            if (_attackData == null)
            {
                _attackData = _owner.CurrentPlayerCombatData.Attack;
            }

            MaterialExtension.TrySetTexture(_owner.ModelSword.renderer.material, "_DecalMap", Resources.Load(_attackData.BloodTexture[1]) as Texture2D);

            if (CombatEnums.IsDualWeaponKind(_owner.CurrentHeroData.FightStyle))
            {
                MaterialExtension.TrySetTexture(_owner.ModelShield.renderer.material, "_DecalMap", Resources.Load(_attackData.BloodTexture[1]) as Texture2D);
            }
        }
    }

    public void SetDamageTexture()
    {
        // The flag is set even when violence is disabled, so ReEvalDamageTexture can show blood
        // later if violence is turned on.
        _weaponBlood = true;
        if (Singleton<HdPlatform>.Instance.ViolenceEnabled)
        {
            if (_attackData == null)
            {
                _attackData = _owner.CurrentPlayerCombatData.Attack;
            }

            // Uses the last texture in BloodTexture.
            MaterialExtension.TrySetTexture(_owner.ModelSword.renderer.material, "_DecalMap", Resources.Load(_attackData.BloodTexture[_attackData.BloodTexture.Length - 1]) as Texture2D);

            if (CombatEnums.IsDualWeaponKind(_owner.CurrentHeroData.FightStyle))
            {
                MaterialExtension.TrySetTexture(_owner.ModelShield.renderer.material, "_DecalMap", Resources.Load(_attackData.BloodTexture[_attackData.BloodTexture.Length - 1]) as Texture2D);
            }
        }
    }

    public override void InterruptState()
    {
        _fsm.SetNextState(_owner.StateIdle);
    }

    /// <summary>
    /// Example: with a TimeToOverrideAttack of 0.1, the attack becomes blockable once more than 0.1
    /// s of pending execution has built up.
    /// </summary>
    public override bool IsBlockable()
    {
        if (_executionElapsedTime > _timeToBlock)
        {
            return true;
        }

        return false;
    }
}
