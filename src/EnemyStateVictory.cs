/*
 * Cross-fades the enemy into its victory clip with a 0.3 blend and starts a long flash. After
 * that, Update replays the fight style's idle clip whenever nothing is playing, so the enemy loops
 * idle after the victory clip ends.
 */
using UnityEngine;

public class EnemyStateVictory : EnemyController.EnemyState
{
	public override void OnEnterState()
	{
		_owner.AnimationUtil.TimeScale = 1.0f;
		_stateVictoryData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateVictory;

		_victorySound = false;

		_owner.AnimationUtil.Stop( _owner.GetAnimPath( _stateVictoryData.AnimVictory ) );
		_owner.AnimationUtil.CrossFade( _owner.GetAnimPath( _stateVictoryData.AnimVictory ) , _stateVictoryData.AnimVictoryTime , 0.3f );

		_owner.EffectsController.LongFlash( true );
	}

	public override void OnExitState()
	{
		_stateVictoryData = null;
	}

	public override void Update()
	{
		// Latches once the victory clip passes 30% of its normalized length. The flag is reset on
		// each entry.
		if ( _victorySound == false
			 && _owner.AnimationUtil.GetNormalizedTime( _owner.GetAnimPath( _stateVictoryData.AnimVictory ) ) >= 0.3f )
		{
			_victorySound = true;
		}
		if ( !_owner.AnimationUtil.IsPlaying() )
		{
			_owner.AnimationUtil.Play( _owner.GetAnimPath( _stateVictoryData.IdleAnim ) , _stateVictoryData.AnimIdleTime );
		}
	}

	private EnemyFightStyleData.EnemyStateVictoryData _stateVictoryData;
	private bool _victorySound;
}
