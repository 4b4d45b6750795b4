/*
 * Runs the player's side of a multi-stage combo: each stage plays a preparation clip and slowly
 * lowers game speed so the player can swipe the shown gesture. A correct swipe then plays an
 * execution clip, and a miss ends the combo. Callers must pass the combo tables to SetInitialData
 * and start each stage with StartNextComboAttack, because preparation, execution and exit all read
 * mComboAnimData and mCurrentAnimData. Update moves through the stages using the flags
 * mIsAnimComboStart, mIsAnimPreparation, mIsAnimExecution and mIsAnimExitCombo, acting whenever
 * the current player clip stops. CloseComboAttack restores the weapons and leaves for the victory
 * or idle state, and OnExitState sets Time.timeScale back to 1.
 */
using UnityEngine;

public class PlayerStateComboAttack : PlayerController.State
{
    /// <summary>
    /// Supplies ResponseTimes, indexed by the enemy's current pattern index, so it needs an entry
    /// for every pattern. It is cleared on exit.
    /// </summary>
    private ComboData mComboData;
    /// <summary>
    /// Holds the player and camera path prefixes and the camera intro clip for the whole combo;
    /// each stage's clip names are joined to these prefixes.
    /// </summary>
    private ComboAnimData mComboAnimData;
    /// <summary>
    /// Clip set of the stage now running, set by StartNextComboAttack; the preparation, execution
    /// and exit steps all read it.
    /// </summary>
    private ComboAnimData.AnimData mCurrentAnimData;

    // Slowdown delay timer.
    private float mGestureTimer;

    // Flags.
    private bool mIsGestureShown;
    /// <summary>
    /// Set by StartComboAnim. The first time Update afterwards finds the player clip stopped, it
    /// only clears this flag and starts nothing.
    /// </summary>
    private bool mIsAnimComboStart;
    /// <summary>
    /// Update tests these flags in the order combo start, preparation, execution, exit, and handles
    /// only the first one that is true.
    /// </summary>
    private bool mIsAnimPreparation;
    private bool mIsAnimExecution;
    private bool mIsAnimExitCombo;

    /// <summary>
    /// Time in the preparation clip at which the slowdown ramp begins, computed by
    /// SlowDownForGesture.
    /// </summary>
    private float mSlowDownStartTime;
    /// <summary>
    /// Speed at the start of the slowdown ramp; 1 is normal game speed.
    /// </summary>
    private float mComboPrepStartTimeScale = 1.0f;
    /// <summary>
    /// Speed the ramp ends at. It is read from settings on every entry.
    /// </summary>
    private float mComboPrepTimeScale;
    private float mComboExecTimeScale = 1.0f;
    /// <summary>
    /// SlowDownForGesture resets this to 0.1 for each stage and may stretch it to cover a short
    /// clip.
    /// </summary>
    private float mSlowdownDuration = 0.1f; // One gesture tolerance time (1/10 seconds).

    /// <summary>
    /// Set only when the last enemy dies in CloseComboAttack; it keeps the GUI and life bars hidden
    /// in OnExitState.
    /// </summary>
    private bool mAllEnemiesDead;
    /// <summary>
    /// Real seconds the gesture stays slowed before speed returns to normal, taken from
    /// ResponseTimes.
    /// </summary>
    private float mResponseTime;

    /// <summary>
    /// Each combo starts at normal speed on the idle clip. Non-melee heroes show the bow: pole-arm
    /// fighters keep their default weapon and get combo effects, and all others hide it.
    /// </summary>
    public override void OnEnterState()
    {
        mIsAnimPreparation  = false;
        mIsAnimExecution    = false;

        Time.timeScale              = 1.0f;
        _owner.AnimationUtil.TimeScale = 1.0f;

        _owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_owner.CurrentPlayerCombatData.Idle.IdleAnim), 0.1f);

        if (_owner.CurrentHeroData.Trait != CombatEnums.Trait.Melee)
        {
            _owner.CurrentModelSpawner.SetBowVisibility(true);
            if (_owner.CurrentHeroData.FightStyle != CombatEnums.FightStyles.PoleArm)
            {
                _owner.SetDefaultWeaponVisibility(false);
            }
            else
            {
                _owner.SpawnEffectsForCombo();
            }
        }

        mComboPrepTimeScale = Main.Instance.Settings.GetFloat("ComboPrepSlowDownTimeScale").Value;

        // During the combo only the two life bars stay on screen.
        CombatController.Instance.SetGuiVisible(false);
        CombatController.Instance.SetPlayerLifeBarVisible(true);
        CombatController.Instance.SetEnemyLifeBarVisible(true);

        mAllEnemiesDead = false;
        _owner.RaisePlayerRageEvent();
    }

    public override void OnExitState()
    {
        // Undoes any slowdown left by a stage that ended early, so the next state runs at full
        // speed.
        Time.timeScale                  = 1.0f;
        _owner.AnimationUtil.TimeScale = 1.0f;
        mIsAnimExecution                = false;
        mIsAnimPreparation              = false;
        mIsAnimExitCombo                = false;
        _owner.IsSwipeDoneCorrectly     = false;

        if (_owner.CurrentHeroData.Trait == CombatEnums.Trait.Melee)
        {
            _owner.RightWeaponTrail.DisableEffect();
            _owner.LeftWeaponTrail.DisableEffect();
        }
        // The stage data is dropped here, so SetInitialData and StartNextComboAttack must run
        // again before the next combo's preparation.
        mCurrentAnimData    = null;
        mComboData          = null;

        // When all enemies are dead the combat GUI stays hidden for the victory state.
        CombatController.Instance.SetGuiVisible(!mAllEnemiesDead);
        CombatController.Instance.SetPlayerLifeBarVisible(!mAllEnemiesDead);
        CombatController.Instance.SetEnemyLifeBarVisible(!mAllEnemiesDead);
    }


    public override void Update()
    {
        // While a clip plays, only the preparation stage needs per-frame work: first ramping the
        // slowdown, then timing the gesture window.
        if (_owner.AnimationUtil.IsPlaying())
        {
            if (mIsAnimPreparation)
            {
                if (mIsGestureShown)
                {
                    // Dividing by the time scale turns scaled delta into real seconds; for
                    // example, 0.004 s at scale 0.2 counts as 0.02 s. At scale 0 nothing is added.
                    mGestureTimer += Time.timeScale > 0f ? Time.deltaTime / Time.timeScale : 0f;
                    // Once the response time has passed in real seconds, the game returns to full
                    // speed while the prep clip finishes.
                    if (mGestureTimer > mResponseTime)
                        Time.timeScale = 1.0f;
                }
                else
                {
                    var currentTime = _owner.AnimationUtil.GetCurrentClipTime();
                    // Linear ramp from the start scale down to the prep scale over
                    // mSlowdownDuration of clip time. With start 1.0, prep 0.2 and duration 0.1, a
                    // point 0.05 s past the start takes 0.8*0.05/0.1 = 0.4 off, giving scale 0.6;
                    // at 0.1 s the scale reaches 0.2.
                    if (currentTime >= mSlowDownStartTime)
                    {
                        var detlaTime         =  Mathf.Clamp(currentTime - mSlowDownStartTime, 0.0f, mSlowdownDuration);
                        var deltaTimeScale    =  (mComboPrepStartTimeScale - mComboPrepTimeScale) * detlaTime / mSlowdownDuration;
                        var temporaryTimeSale =  mComboPrepStartTimeScale-deltaTimeScale;
                        // Reaching the floor notifies the owner. mIsGestureShown only changes
                        // through OnGestureShown, so until that runs, this branch clamps and
                        // notifies again on every frame.
                        if (temporaryTimeSale <= mComboPrepTimeScale)
                        {
                            temporaryTimeSale = mComboPrepTimeScale;
                            _owner.OnGestureShown();
                        }
                        Time.timeScale = temporaryTimeSale;
                    }
                }
            }
        }
        else
        {
            // A stopped clip ends the current stage; only the first true flag in the order combo
            // start, preparation, execution, exit is handled.
            if (mIsAnimComboStart)
            {
                mIsAnimComboStart = false;
            }
            else if (mIsAnimPreparation)
            {
                mIsAnimPreparation = false;

                // A miss counts only as an attempt, while a correct swipe counts as both an
                // attempt and a success.
                if (!_owner.IsSwipeDoneCorrectly)
                {
                    _owner.PlayerComboMissed();
                    CombatController.Instance.CombatStats.UpdateMissionStat(CombatStatTracker.StatType.ComboAttempts, 1);
                }
                else
                {
                    _owner.EnemyController.StartComboExecution();
                    StartComboExecution();
                    CombatController.Instance.GameplaySounds.OnComboSuccess();
                    CombatController.Instance.CombatStats.UpdateMissionStat(CombatStatTracker.StatType.ComboAttempts, 1);
                    CombatController.Instance.CombatStats.UpdateMissionStat(CombatStatTracker.StatType.ComboSucess, 1);
                }
            }
            else if (mIsAnimExecution)
            {
                // OnComboExecutionDone chooses between the next stage and the exit clip.
                mIsAnimExecution = false;
                OnComboExecutionDone();
            }
            else if (mIsAnimExitCombo)
            {
                // The exit clip has finished. Leaving the state happens through CloseComboAttack,
                // not here.
                mIsAnimExitCombo = false;
            }
        }
    }

    public override void CloseComboAttack(bool isEnemyDead)
    {
        // Non-melee heroes get their default weapon back and lose the bow and combo effects.
        if (_owner.CurrentHeroData.Trait != CombatEnums.Trait.Melee)
        {
            _owner.SetDefaultWeaponVisibility(true);
            _owner.EffectsController.DestroyComboEffects();
            _owner.CurrentModelSpawner.SetBowVisibility(false);
        }

        _owner.EffectsController.LongFlash(true);

        CombatController.Instance.OnComboSequenceEnded();

        // Victory is entered only if the closing blow killed the enemy and it was the last one;
        // every other case returns to idle. The flag is set before the state change so OnExitState
        // can read it.
        if (isEnemyDead && CombatController.Instance.IsLastEnemy())
        {
            mAllEnemiesDead = true;
            _fsm.SetState(_owner.StateVictory);
        }
        else
        {
            _fsm.SetState(_owner.StateIdle);
        }
    }

    public override bool CanQueueAttack()
    {
        // Attack input is never queued while a combo runs.
        return false;
    }

    public void DidValidSwipe()
    {
        // Ends the slowdown as soon as the swipe is correct, instead of waiting out the response
        // time.
        Time.timeScale = 1.0f;
    }

    public void DidWrongSwipe()
    {
        // A wrong swipe goes straight to the fail clip. Clearing the preparation flag there means
        // Update will not judge this stage again.
        StartExitAnimation(false);
    }

    /// <summary>
    /// Plays the combo's camera intro. The next stop of the player clip only clears
    /// mIsAnimComboStart; Knife combos also spawn their effects here.
    /// </summary>
    public void StartComboAnim()
    {
        CombatController.Instance.OnComboInStart(mComboAnimData.CameraPathPrefix + mComboAnimData.CameraInAnim);

        mIsGestureShown         = false;
        mIsAnimPreparation      = false;
        mIsAnimExecution        = false;
        mIsAnimComboStart       = true;

        _owner.EffectsController.LongFlash(true);

        if (_owner.CurrentHeroData.ComboAttackType == CombatEnums.ComboAttackType.Knife)
        {
            _owner.SpawnEffectsForCombo();
        }
    }

    public void StartNextComboAttack(ComboAnimData.AnimData animData)
    {
        // The swipe result is reset for each stage so Update judges only this stage's swipe.
        _owner.IsSwipeDoneCorrectly = false;

        mCurrentAnimData = animData;
        StartComboPreparation();
    }

    public void SetInitialData(ComboData comboData, ComboAnimData comboAnimData)
    {
        mComboData      = comboData;
        mComboAnimData  = comboAnimData;
    }

    private void StartComboPreparation()
    {
        // The stage starts at mComboPrepStartTimeScale; Update lowers the speed from
        // mSlowDownStartTime onward.
        Time.timeScale = mComboPrepStartTimeScale;
        _owner.AnimationUtil.CrossFade(mComboAnimData.PlayerPathPrefix + mCurrentAnimData.PlayerAnimSet.prepAnim);
        CombatController.Instance.OnComboPreparationStarted(mComboAnimData.CameraPathPrefix + mCurrentAnimData.CameraAnimSet.prepAnim);

        mGestureTimer               = 0.0f;

        // Flags.
        mIsAnimComboStart           = false;
        mIsGestureShown             = false;
        mIsAnimPreparation          = true;
        mIsAnimExecution            = false;

        Debug.Log(" Player preparation " + _owner.EnemyController.CurrentPatternIndex + " : " + Time.timeScale + " ,  " + Time.time + "  ");
        _owner.SoundController.OnSlowDown();
        // Must run after mCurrentAnimData is set, because it measures this stage's prep clip.
        SlowDownForGesture();
        _owner.EffectsController.DestroyThrowEffects();
    }

    /// <summary>
    /// Places the ramp so the slowed gesture window ends with the prep clip. Example: with a 1.5 s
    /// clip, prep scale 0.2 and a 2 s response, the 2 real seconds at 0.2 cover 0.4 s of clip;
    /// adding 0.02 gives 0.42, leaving 1.08, so the ramp starts at 0.98. If the start falls below
    /// 0.06, the ramp starts at 0 and spans the whole remaining length; for example, 0.15 remaining
    /// gives a duration of 0.15.
    /// </summary>
    public void SlowDownForGesture()
    {
        var clipLength = _owner.AnimationUtil.GetAnimClipLength(mComboAnimData.PlayerPathPrefix + mCurrentAnimData.PlayerAnimSet.prepAnim);
        mResponseTime  = mComboData.ResponseTimes[_owner.EnemyController.CurrentPatternIndex];

        float unitEvasiveReaction =    0.02f;
        float gestureTime      =    mComboPrepTimeScale * mResponseTime + unitEvasiveReaction;
        float remainClipLength =    clipLength - gestureTime;

        mSlowdownDuration      =    0.1f;
        mSlowDownStartTime     =    remainClipLength - mSlowdownDuration;
        if (mSlowDownStartTime < 0.06f)
        {
            mSlowDownStartTime = 0;
            mSlowdownDuration = remainClipLength;
        }

        Debug.Log(string.Format(" Prep TimeScale: {0}\n Total Clip Length: {1}\n Req SwipeTime: {2}\n Remain Length: {3}\n SlowDownStart: {4}\n SlowDown Dura:{5}",
            mComboPrepTimeScale, clipLength, gestureTime, remainClipLength, mSlowDownStartTime, mSlowdownDuration));
    }

    /// <summary>
    /// Switches Update from the ramp to counting real time against mResponseTime, starting from
    /// zero.
    /// </summary>
    public void OnGestureShown()
    {
        mGestureTimer               = 0.0f;
        mIsGestureShown             = true;
    }

    private void StartComboExecution()
    {
        // mComboExecTimeScale is 1, so execution plays at normal speed. Melee weapon trails turn
        // on here and off in OnComboExecutionDone or OnExitState.
        Time.timeScale = mComboExecTimeScale;

        if (!string.IsNullOrEmpty(mCurrentAnimData.PlayerAnimSet.execSFX))
        {
            SoundManager.Instance.PlaySoundEffect(mCurrentAnimData.PlayerAnimSet.execSFX);
        }

        _owner.AnimationUtil.Play(mComboAnimData.PlayerPathPrefix + mCurrentAnimData.PlayerAnimSet.execAnim);

        CombatController.Instance.OnComboMoveExecutionStarted(mComboAnimData.CameraPathPrefix + mCurrentAnimData.CameraAnimSet.execAnim);
        CombatController.Instance.TextFeedbackCombatControllerWrapper.HideAll();
        mIsAnimPreparation = false;
        mIsAnimExecution = true;

        if (_owner.CurrentHeroData.Trait == CombatEnums.Trait.Melee)
        {
            _owner.RightWeaponTrail.EnableEffect();
            _owner.LeftWeaponTrail.EnableEffect();
        }

        Debug.Log(" Player execution " + _owner.EnemyController.CurrentPatternIndex + " : " + Time.time + "  ");
    }

    private void OnComboExecutionDone()
    {
        mIsAnimExecution = false;

        CombatController.Instance.OnComboMoveExecutionFinished();

        if (_owner.CurrentHeroData.Trait == CombatEnums.Trait.Melee)
        {
            _owner.RightWeaponTrail.DisableEffect();
            _owner.LeftWeaponTrail.DisableEffect();
        }
        // Another stage follows only if patterns remain and the enemy is alive. For example, with
        // 3 patterns, indices 0 and 1 continue and index 2 exits. In a fighting pit, each
        // continued stage also adds a stage award.
        if (_owner.EnemyController.CurrentPatternIndex < _owner.EnemyController.ComboGesturePatterns.Length - 1 && _owner.EnemyController.IsEnemyAlive())
        {
            _owner.EnemyController.StartNextComboAttack();
            if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
            {
                HdFightingPitEventDataManager.Instance.GetCurrentFightingPit().ScoreData.AddComboStageAward();
            }
            CombatController.Instance.SuccessfulComboStage();
        }
        else
        {
            // The last or fatal stage leaves through the blend clip as a success.
            StartExitAnimation(true);
            _owner.PlayerComboSucceeded();
        }
    }

    private void StartExitAnimation(bool isSuccess)
    {
        // The exit runs at normal speed; success uses the blend clips and failure the fail clips,
        // for both the player and the camera.
        Time.timeScale = 1.0f;
        if (isSuccess)
        {
            _owner.AnimationUtil.Play(mComboAnimData.PlayerPathPrefix + mCurrentAnimData.PlayerAnimSet.blendAnim);
            CombatController.Instance.OnComboExitStarted(mComboAnimData.CameraPathPrefix + mCurrentAnimData.CameraAnimSet.blendAnim);
        }
        else
        {
            _owner.AnimationUtil.Play(mComboAnimData.PlayerPathPrefix + mCurrentAnimData.PlayerAnimSet.failAnim);
            CombatController.Instance.OnComboExitStarted(mComboAnimData.CameraPathPrefix + mCurrentAnimData.CameraAnimSet.failAnim);
        }

        mIsAnimPreparation  = false;
        mIsAnimExecution    = false;
        mIsAnimExitCombo    = true;
    }
}
