/*
 * Runs the enemy's shield block as a flag-driven sub-machine. Stance-in plays once, then block
 * idle loops until a timer runs out, then stance-out leads to an attack. Hits during idle switch
 * to a block-damage clip that returns to idle, while hits during stance-out land as scratches.
 * Each entry may roll once for a counter attack: a successful roll or ActiveCounterAttack sets the
 * owner's IsCounterAttack and skips stance-out. OnEnterState must run before Update because it
 * loads the fight-style data that Update reads.
 */
using System;
using UnityEngine;

public class EnemyStateBlock : EnemyController.EnemyState
{
	private EnemyFightStyleData.EnemyStateBlockData _blockStateData;
	
	private EnemyFightStyleData.EnemyStateCrossFadeData _crossFadeData;
	
	/// <summary>
	/// Seconds left before stance-out is allowed. It is reduced at the end of each Update, so it
	/// can go negative.
	/// </summary>
	private float _blockTimer;
	
	/// <summary>
	/// Update checks the phase flags in the order stance-in, idle, damage, stance-out, so a flag
	/// set by an earlier check is acted on in the same frame.
	/// </summary>
	private bool _blockStanceIn;
	
	private bool _blockStanceOut;
	
	private bool _blockIdle;
	
	private bool _blockDamage;
	
	private float _counterAttackProbability;
	
	private bool _counterActived;
	
	/// <summary>
	/// A value of -1 means this entry has not rolled for a counter yet. Any value at or above zero
	/// prevents another roll until OnEnterState resets it.
	/// </summary>
	private float _currentCounterAttackProbability = -1f;
	
	public EnemyStateBlock()
	{
	}
	
	public override void OnEnterState()
	{
		_blockStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateBlock;
		_crossFadeData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateCrossFade;
		_counterAttackProbability = _owner.EnemyDataWrapper.EnemyStageVariationList[_owner.CurrentStage].EnemyStage.CounterAttackProbability;
		_currentCounterAttackProbability = -1f;
		_owner.SetDefaultAnimUtilSpeed();
		if (this._fsm.PreviousState == this._owner.StateIdle)
		{
			_owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_blockStateData.AnimBlockStanceIn), _blockStateData.AnimStanceInTime, _crossFadeData.IdleToBlockTime);
		}
		else if (this._fsm.PreviousState == this._owner.StateBlock)
		{
			_owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_blockStateData.AnimBlockStanceIn), _blockStateData.AnimStanceInTime, _crossFadeData.VulnerableToBlockTime);
		}
		else if (this._fsm.PreviousState == this._owner.StateAttack)
		{
			_owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_blockStateData.AnimBlockStanceIn), _blockStateData.AnimStanceInTime, _crossFadeData.AttackToBlock);
			if (_owner.IsCounterAttack)
			{
				// Setting 0 skips the counter roll in Update, so a block entered right after a
				// counter attack cannot roll another one.
				_currentCounterAttackProbability = 0f;
			}
		}
		else if (this._fsm.PreviousState != this._owner.StateAttack)
		{
			_owner.AnimationUtil.Play(_owner.GetAnimPath(_blockStateData.AnimBlockStanceIn), _blockStateData.AnimStanceInTime);
		}
		// Example: an idle time of 2 and a stance-in time of 0.5 give 2.5 seconds, counted from
		// entry.
		_blockTimer = _blockStateData.BlockIdleTime + _blockStateData.AnimStanceInTime;
		_owner.IsCounterAttack = false;
		_blockStanceIn = true;
	}
	
	public override void OnExitState()
	{
		_blockStateData = null;
		_crossFadeData = null;
		_blockTimer = 0f;
		_blockStanceIn = false;
		_blockStanceOut = false;
		_blockIdle = false;
		_blockDamage = false;
		_counterActived = false;
	}

	public override void Update()
	{
		// Block stance in?
		if ((_blockStanceIn) && !_owner.AnimationUtil.IsPlaying())
		{
			this._owner.AnimationUtil.Play(_owner.GetAnimPath(_blockStateData.AnimBlockIdle), _blockStateData.AnimIdleTime);
			_blockStanceIn = false;
			_blockIdle = true;
			_owner.SoundController.OnRaiseShield();
			_owner.RaiseEventEnterBlockIdle();
		}
		
		// Block idle?
		if (_blockIdle)
		{
			if (_currentCounterAttackProbability < 0f)
			{
				// Example: with a stage probability of 0.3, a roll of 0.25 triggers the counter
				// and 0.6 does not. ActiveCounterAttack forces it, but only when the stage defines
				// StageCounterAttack.
				_currentCounterAttackProbability = UnityEngine.Random.Range(0f, 1f);
				if ((_currentCounterAttackProbability <= _counterAttackProbability) || _counterActived)
				{
					if (_owner.EnemyDataWrapper.EnemyStageVariationList[_owner.CurrentStage].EnemyStage.StageCounterAttack != null)
					{
						_blockIdle = false;
						_blockStanceOut = false;
						_blockStanceIn = false;
						_blockDamage = false;
						_owner.IsCounterAttack = true;
						_currentCounterAttackProbability = 0f;
						// Zeroing the timer lets the counter branch below fire in this same frame,
						// because the outer idle check has already passed.
						_blockTimer = 0f;
						_counterActived = false;
					}
				}
			}
			
			if (!_owner.AnimationUtil.IsPlaying() && !_owner.IsCounterAttack)
			{
				this._owner.AnimationUtil.Play(_owner.GetAnimPath(_blockStateData.AnimBlockIdle), _blockStateData.AnimIdleTime);
			}
			
			// Active the stance out?
			if ((_blockTimer <= 0f) && !_owner.IsCounterAttack)
			{
				this._owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_blockStateData.AnimBlockStanceOut), _blockStateData.AnimStanceOutTime, _crossFadeData.BlockIdleToBlockStanceOutTime);
				_blockIdle = false;
				_blockStanceOut = true;
				_owner.SoundController.OnRaiseShield();
			}
			else if (((_blockTimer <= 0f) && _owner.IsCounterAttack) && (_owner.EnemyDataWrapper.EnemyStageVariationList[_owner.CurrentStage].EnemyStage.StageCounterAttack != null))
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
		
		// Damage state
		if (_blockDamage && !_owner.AnimationUtil.IsPlaying())
		{
			_owner.AnimationUtil.Play(_owner.GetAnimPath(_blockStateData.AnimBlockIdle), _blockStateData.AnimIdleTime);
			_blockDamage = false;
			_blockIdle = true;
			_owner.RaiseEventEnterBlockIdle();
		}
		
		// Block stance out?
		if (_blockStanceOut)
		{
			// Stance-out may be left once playback passes its length minus BlockToAttackTime, but
			// never before the idle-to-stance-out crossfade time. Example: a length of 1.0,
			// BlockToAttackTime of 0.3 and crossfade of 0.2 give 0.7; a BlockToAttackTime of 0.9
			// clamps the value up to 0.2.
			float maxTimeToLeaveBlock = _blockStateData.AnimStanceOutTime - _crossFadeData.BlockToAttackTime;
			if (maxTimeToLeaveBlock < _crossFadeData.BlockIdleToBlockStanceOutTime)
			{
				maxTimeToLeaveBlock = _crossFadeData.BlockIdleToBlockStanceOutTime;
			}
			
			if ((!_owner.AnimationUtil.IsPlaying() || (_owner.AnimationUtil.GetCurrentTime(_owner.GetAnimPath(_blockStateData.AnimBlockStanceOut), _blockStateData.AnimStanceOutTime) > maxTimeToLeaveBlock)))
			{
				_blockStanceOut = false;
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
		
		this._blockTimer -= this._owner.CombatTimeWrapper.RealDeltaTime;
	}
	
	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		// Hits during stance-out deal scratch damage and add the scratch combo gain instead of
		// being blocked.
		if (_blockStanceOut)
		{
			this._owner.ReduceHitPoints(playerAttack.AttackPowerScratch, playerAttack.Type, false);
			CombatController.Instance.UpdateComboStats(CombatController.Instance.CurrentComboData.ComboGainPercentageScratch);
			return CombatEnums.AttackedResult.Scratch;
		}
		
		// While time remains, a hit stops and crossfades into the block-damage clip and enters the
		// damage phase, which Update turns back into idle. The result is Block either way.
		if (_blockTimer >= 0f)
		{
			this._owner.AnimationUtil.Stop(this._owner.GetAnimPath(this._blockStateData.AnimBlockDamage));
			this._owner.AnimationUtil.CrossFade(this._owner.GetAnimPath(this._blockStateData.AnimBlockDamage), this._blockStateData.AnimDamageTime, this._crossFadeData.BlockDamageTime);
			this._blockStanceIn = false;
			this._blockIdle = false;
			this._blockDamage = true;
		}
		return CombatEnums.AttackedResult.Block;
	}

	public override CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
	{
		return CombatEnums.AttackedResult.None;
	}

	/// <summary>
	/// Forces this entry's counter roll to succeed. It has no effect once the roll has been made
	/// and is cleared on exit.
	/// </summary>
	public void ActiveCounterAttack()
	{
		_counterActived = true;
	}
}
