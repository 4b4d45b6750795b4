/*
 * Plays a random revive taunt. When it ends, the state raises EventNotifySecondChanceEnd with the
 * enemy id given to the constructor and crossfades into idle. ReadyToLeaveState tells outside code
 * that the taunt has finished.
 */
using System;
using UnityEngine;

public class EnemyStateSecondChance : EnemyController.EnemyState
{
	public System.Action<uint> EventNotifySecondChanceEnd;

	private uint m_EnemyId;
	
	private bool _readyToLeaveState;
	
	public EnemyStateSecondChance(uint id)
	{
		m_EnemyId = id;
	}

	public bool ReadyToLeaveState
	{
		get
		{
			return _readyToLeaveState;
		}
	}

	public override void OnEnterState()
	{
		this._owner.AnimationUtil.TimeScale = 1f;
		int tauntIndex = UnityEngine.Random.Range(0, this._owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateSecondChance.AnimsReviveTaunts.Count);
		string reviveTaunt = this._owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateSecondChance.AnimsReviveTaunts[tauntIndex];
		this._owner.AnimationUtil.CrossFade(_owner.GetAnimPath(reviveTaunt));
		this._readyToLeaveState = false;
	}
	
	public override void OnExitState()
	{
	}

	public override void Update()
	{
		// This runs whenever nothing is playing, so the event can fire more than once if the state
		// is not left after it.
		if (!this._owner.AnimationUtil.IsPlaying())
		{
			this._readyToLeaveState = true;
			if (EventNotifySecondChanceEnd != null)
			{
				EventNotifySecondChanceEnd(m_EnemyId);
			}
			this._owner.AnimationUtil.CrossFade(_owner.GetAnimPath(this._owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateIdle.AnimIdle));
		}
	}
}
