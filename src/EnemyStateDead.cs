/*
 * Plays a randomly chosen death animation and, once it ends, spawns a blood pool under the model
 * when this is the last enemy. The same index is used for AnimsDead and AnimDeadTimes, so the two
 * lists must line up. IsPlayingDeadAnimation reports whether that chosen clip is still running.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class EnemyStateDead : EnemyController.EnemyState
{
	private EnemyFightStyleData.EnemyStateDeadData _stateDeadData;
	
	private bool _bloodPool;
	
	private string _selectedDeadAnimation;
	
	private int _selectedAnimationIndice;
	
	public EnemyStateDead()
	{
	}
	
	public override void Init(EnemyController owner, Fsm<EnemyController> fsm)
	{
		base.Init(owner, fsm);
	}
	
	public override void OnEnterState()
	{
		int deadAnimCount = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateDead.AnimsDead.Count;
		// Integer Random.Range excludes the maximum, so with 3 animations the index is 0, 1 or 2.
		this._selectedAnimationIndice = Random.Range(0, deadAnimCount);
		this._selectedDeadAnimation = this._owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateDead.AnimsDead[this._selectedAnimationIndice];
		
		this._owner.AnimationUtil.TimeScale = 1f;
		
		this._owner.EffectsController.StopBleed();
		
		this._stateDeadData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateDead;
		this._owner.AnimationUtil.CrossFade(_owner.GetAnimPath(this._selectedDeadAnimation), this._stateDeadData.AnimDeadTimes[this._selectedAnimationIndice], 0.10f);
		this._bloodPool = false;
	}
	
	public override void OnExitState()
	{
		this._stateDeadData = null;
	}
	
	public override void Update()
	{
		// The _bloodPool flag makes this run once per entry. The pool appears only if the model
		// has a pos_bloodPool node.
		if (!_owner.AnimationUtil.IsPlaying() && !this._bloodPool)
		{
			this._bloodPool = true;
			if (CombatController.Instance.IsLastEnemy())
			{
				GameObject nodeInModel = this._owner.EnemyModelSpawner.GetNodeInModel("pos_bloodPool");
				if (nodeInModel != null)
				{
					this._owner.EffectsController.BloodPoolOnEnemy(nodeInModel.transform);
				}
			}
		}
	}

	public bool IsPlayingDeadAnimation()
	{
		return (this._selectedDeadAnimation != null) && this._owner.AnimationUtil.IsPlaying(this._owner.GetAnimPath(this._selectedDeadAnimation));
	}
}
