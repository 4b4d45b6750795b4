/*
 * Plays the fight style's tag-out animation on entry and, once nothing is playing, moves the state
 * machine to the blank state. Entry also stops bleeding, moves the model to layer 0, hides it
 * below 1 hit point and blocks the idle-to-attack transition. Exit always hides the model.
 */
using UnityEngine;

public class EnemyStateTaggedOut : EnemyController.EnemyState
{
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

	/// <summary>
	/// Returns 0 until OnEnterState has cached the tag-out data.
	/// </summary>
	public float GetTagOutAnimTime()
	{
		if ( mTagOutData != null )
		{
			return mTagOutData.TagOutTime;
		}
		return 0.0f;
	}

	public override void OnEnterState()
	{
		_owner.EffectsController.StopBleed();
		mTagOutData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyTagOutData;
		_owner.AnimationUtil.Stop();
		_owner.AnimationUtil.Play( _owner.GetAnimPath( mTagOutData.TagOutAnim ), mTagOutData.TagOutTime );
		UnityUtils.setLayerRecursively( _owner.EnemyModelSpawner.ModelInstance , 0 , false );
		if ( _owner.CurrentHitPoints < 1.0f )
		{
			_owner.EnemyModelSpawner.SetActive( false , true );
		}
		_owner.CanExitIdleToAttack = false;
	}

	public override void OnExitState()
	{
		_owner._modelSpawner.SetActive( false , true );
	}

	public override void Update()
	{
		if ( !_owner.AnimationUtil.IsPlaying() )
		{
			_fsm.SetState( _owner.StateBlank );
		}
	}

	private EnemyFightStyleData.EnemyStateIdleData _idleStateData;
	private EnemyFightStyleData.EnemyStateCrossFadeData _crossFadeData;

	private EnemyFightStyleData.TagOutData mTagOutData;
	private bool mCanTagInNow;
}
