/*
 * Player state during an enemy combo: here the player cannot queue attacks, and Damage does
 * nothing. StartNextComboDefense selects the animation data for each enemy attack. EnemyComboEvent
 * then plays a success or failure clip when the enemy result matches the player's swipe. Update
 * replays idle whenever nothing is playing, and returns to the idle state once a success clip
 * ends.
 */
using UnityEngine;

public class PlayerStateVulnerable : PlayerController.State
{
    public override void OnEnterState()
    {
        mIdleData = _owner.CurrentPlayerCombatData.Idle;
        // The prefix is empty, so success and failure clip names are passed to Play unchanged.
        mPlayerPathPrefix = string.Empty;

        _owner.AnimationUtil.CrossFade(_owner.GetAnimPath(mIdleData.IdleAnim));

        mAttackCountMultiplier = 0;
    }

    public override void OnExitState()
    {
        mAttackCountMultiplier = 0;
    }

    public override void Update()
    {
        if (!(_owner.AnimationUtil.IsPlaying()))
        {
            if (mIsPlayingSuccess)
            {
                _fsm.SetState(_owner.StateIdle);
            }
            else if (mIsPlayingFailure)
            {
                _owner.AnimationUtil.Play(_owner.GetAnimPath(mIdleData.IdleAnim));
            }
            else
            {
                _owner.AnimationUtil.Play(_owner.GetAnimPath(mIdleData.IdleAnim));
            }
        }
    }

    public override bool CanQueueAttack()
    {
        return false;
    }

    public override void Damage(EnemyAttack enemyAttack)
    {
    }

	public void EnemyComboEvent(bool result)
    {
        // Only the first matching result in each combo step starts a clip; StartNextComboDefense
        // clears the flags for the next step.
        if (mIsPlayingSuccess || mIsPlayingFailure)
        {
            return;
        }

        // A result that differs from IsSwipeDoneCorrectly is ignored.
        if (_owner.IsSwipeDoneCorrectly == result)
        {
            if (result)
            {
                StartSuccessAnim();
            }
            else
            {
                StartFailureAnim();
            }
        }
    }

    /// <summary>
    /// Must run before StartSuccessAnim or StartFailureAnim, because both read mCurrentAnimData.
    /// </summary>
    public void StartNextComboDefense(EnemyComboAnimData.AnimData animData)
    {        
        mIsPlayingSuccess = false;
        mIsPlayingFailure = false;

        mCurrentAnimData = animData;
    }

    public void StartSuccessAnim()
    {
		_owner.AnimationUtil.Play(mPlayerPathPrefix + mCurrentAnimData.GetPlayerSuccessAnim(_owner.CurrentHeroData.FightStyle));
        mIsPlayingSuccess = true;
    }

    public void StartFailureAnim()
    {
		_owner.AnimationUtil.Play(mPlayerPathPrefix + mCurrentAnimData.GetPlayerFailAnim(_owner.CurrentHeroData.FightStyle));
        mIsPlayingFailure = true;
    }

    public int AttackCountMultiplier
    {
        get
        {
            return mAttackCountMultiplier;
        }
        set
        {
            mAttackCountMultiplier = value;
        }
    }
        
    private bool mIsPlayingIdle;
    private bool mIsPlayingSuccess;
    private bool mIsPlayingFailure;

    private string mPlayerPathPrefix;

    private PlayerCombatData.IdleData mIdleData;
    private EnemyComboAnimData.AnimData mCurrentAnimData;

    private int mAttackCountMultiplier;
}
