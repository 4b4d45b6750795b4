/*
 * Holds the enemy in a looping idle for a countdown and then sends it to attack: straight into the
 * combo attack when the player is vulnerable, and otherwise queued as the next state. The entry
 * animation and the countdown depend on the previous state. After an attack it crossfades into
 * idle; after vulnerability it plays the recovery clip matching the vulnerable idle and waits for
 * that clip's length; after a tag-in it first restores enemy effects. A player attack starting
 * queues the block state.
 */
using System;
using UnityEngine;

public class EnemyStateIdle : EnemyController.EnemyState
{
	private EnemyFightStyleData.EnemyStateIdleData _idleStateData;
	
	private EnemyFightStyleData.EnemyStateCrossFadeData _crossFadeData;
	
	private float _idleTimer;
	
	public EnemyStateIdle()
	{
	}
	
	public override void OnEnterState()
	{
		this._owner.AnimationUtil.TimeScale = 1f;
		this._idleStateData = this._owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateIdle;
		this._crossFadeData = this._owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateCrossFade;
		
		// A vulnerable player means no wait; otherwise the enemy's IdleTime stat is used.
		if (CombatController.Instance.PlayerControllerWrapper.IsVulnerable())
		{
			this._idleTimer = 0f;
		}
		else
		{
			this._idleTimer = this._owner.EnemyData.EnemyStats.IdleTime;
		}
		
		if (this._fsm.PreviousState == this._owner.StateAttack)
		{
			this._owner.AnimationUtil.CrossFade(_owner.GetAnimPath(this._idleStateData.AnimIdle), this._idleStateData.AnimIdleTime, this._crossFadeData.AttackToIdleTime);
		}
		else if (this._fsm.PreviousState == this._owner.StateVulnerable)
		{
			float lTimeToBreakIdle = 0f;
			switch (this._owner.StateVulnerable.VulnerableIdleAnim)
			{
				case EnemyStateVulnerable.VulnerableIdleAnimType.DamageIdle:
					lTimeToBreakIdle = (float)this._idleStateData.AnimDmgIdleToIdleTime;
					this._owner.AnimationUtil.CrossFade(_owner.GetAnimPath(this._idleStateData.AnimDmgIdleToIdle), lTimeToBreakIdle, this._crossFadeData.VulnerableToIdleTime);
					break;
				case EnemyStateVulnerable.VulnerableIdleAnimType.StunIdle:
					lTimeToBreakIdle = (float)this._idleStateData.AnimStunIdleToIdleTime;
					this._owner.AnimationUtil.CrossFade(_owner.GetAnimPath(this._idleStateData.AnimStunIdleToIdle), lTimeToBreakIdle, this._crossFadeData.VulnerableToIdleTime);
					break;
			}
			// This replaces the timer set above, even when the player is vulnerable. Any other
			// animation type leaves it at 0.
			this._idleTimer = lTimeToBreakIdle;
		}
		else
		{
			if (this._fsm.PreviousState == this._owner.StateTaggedIn)
			{
				_owner.SetEnemyEffects();
			}
			this._owner.AnimationUtil.Play(_owner.GetAnimPath(this._idleStateData.AnimIdle), this._idleStateData.AnimIdleTime);
		}
	}
	
	public override void OnExitState()
	{
		this._idleStateData = null;
		this._idleTimer = 0f;
	}

	public override void Update()
	{
		if (!this._owner.AnimationUtil.IsPlaying())
		{
			this._owner.AnimationUtil.Play(_owner.GetAnimPath(this._idleStateData.AnimIdle), this._idleStateData.AnimIdleTime);
			_owner.RaiseEventIdleLoop();
		}

		this._idleTimer -= this._owner.CombatTimeWrapper.RealDeltaTime;
		// The timer and CanExitIdleToAttack must both allow leaving, and no attack starts while
		// any combo is active, so this check repeats each frame until all three conditions hold.
		if (this._idleTimer <= 0f && this._owner.CanExitIdleToAttack)
		{
			if (this._fsm.PreviousState == this._owner.StateVulnerable ||
			    this._fsm.PreviousState == this._owner.StateCinematics)
			{
				_owner.RaiseEventLastAttackStart();
			}
			if (!_owner.IsAnyComboActive)
			{
				if (CombatController.Instance.PlayerControllerWrapper.IsVulnerable())
				{
					this._fsm.SetState(this._owner.StateComboAttack);
				}
				else
				{
					this._fsm.SetNextState(this._owner.StateAttack);
				}
			}
		}
	}
	
	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		// A hit during idle deals scratch damage and adds the scratch combo gain.
		this._owner.ReduceHitPoints(playerAttack.AttackPowerScratch, playerAttack.Type, false);
		CombatController.Instance.UpdateComboStats(CombatController.Instance.CurrentComboData.ComboGainPercentageScratch);
		return CombatEnums.AttackedResult.Scratch;
	}

	public override CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
	{
		_fsm.SetNextState(_owner.StateBlock);
		
		// Strong attacks report Scratch even though no damage is applied here.
		if (playerAttack.Type == CombatEnums.AttackType.Strong)
		{
			return CombatEnums.AttackedResult.Scratch;
		}
		return CombatEnums.AttackedResult.None;
	}
}
