/*
 * Brings a tagged-in enemy into the fight. It activates the model, plays the tag-in animation with
 * its trail effect and refreshes shadows, then switches to idle when the animation ends.
 */
using UnityEngine;

public class EnemyStateTaggedIn : EnemyController.EnemyState
{
	private EnemyFightStyleData.TagInData mTagInData;
	
	private EnemyFightStyleData.EnemyStateIdleData _idleStateData;
	
	private EnemyFightStyleData.EnemyStateCrossFadeData _crossFadeData;
	
	private float mTime;
	
	private bool mCanTagInNow;
	
	public EnemyStateTaggedIn()
	{
	}
	
	public bool CanTagInNow
	{
		get
		{
			return mCanTagInNow;
		}
		set
		{
			mCanTagInNow = value;
		}
	}

	public override void OnEnterState()
	{
		this.mTagInData = this._owner.EnemyDataWrapper.EnemyFightStyle.EnemyTagInData;
		this._owner._modelSpawner.SetActive(true, true);
		this._owner.AnimationUtil.Stop();
		this._owner.AnimationUtil.Play(_owner.GetAnimPath(this.mTagInData.TagInAnim), this.mTagInData.TagInTime);
		this._idleStateData = this._owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateIdle;
		this._owner.TagTrail.EnableEffect();
		CombatController.Instance.UpdateShadows();
	}

	public override void OnExitState()
	{
		this._owner.TagTrail.DisableEffect();
		bool combatStarted = false;
		if (CombatController.Instance != null)
		{
			combatStarted = CombatController.Instance.CombatStarted;
		}
		// Once combat has started, idle is queued next. Before that, only the idle clip is
		// crossfaded, with a blend of one percent of its length, for example 0.02 for a 2-second
		// idle.
		if (combatStarted)
		{
			this._fsm.SetNextState(this._owner.StateIdle);
		}
		else
		{
			this._owner.AnimationUtil.CrossFade(_owner.GetAnimPath(this._idleStateData.AnimIdle), this._idleStateData.AnimIdleTime, this._idleStateData.AnimIdleTime * 0.01f);
		}
		// Leaving this state always re-enables idle-to-attack.
		_owner.CanExitIdleToAttack = true;
	}

	public override void Update()
	{
		if (!this._owner.AnimationUtil.IsPlaying())
		{
			this._fsm.SetState(this._owner.StateIdle);
		}
	}
}
