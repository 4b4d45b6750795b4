/*
 * Plays the enemy's battle intro or taunt animation with its optional sound, raises
 * EventCinematicsFinished when the clip ends, then loops a cinematic idle until the state is left.
 * Bosses take their cinematic data from their own EnemyData, and other enemies take it from the
 * owner's GetCinematics. The owner's Intro flag picks the intro and is then cleared, so a later
 * entry plays the taunt. FinishCinematics lets outside code jump straight to the idle loop.
 */
using System;
using UnityEngine;

using Object = UnityEngine.Object;

public class EnemyStateCinematics : EnemyController.EnemyState
{
	private EnemyFightStyleData.EnemyCinematicsData _cinematicsData;
	
	private CombatEnums.CinematicsStates _state;
	
	
	private string mCinematicAnim;
	
	/// <summary>
	/// True after the intro and false after the taunt. It selects which idle clip follows.
	/// </summary>
	private bool mIsPlayingIntroOrTaunt;
	
	public EnemyStateCinematics()
	{
	}
	
	public override void OnEnterState()
	{
		this._owner.AnimationUtil.TimeScale = 1f;
		
		if (_owner.EnemyData.Type == EnemyData.eType.Boss)
		{
			_cinematicsData = _owner.EnemyData.EnemyCinematics;
		}
		else
		{
			_cinematicsData = _owner.GetCinematics();	
		}
		
		if (_owner.Intro)
		{
			mCinematicAnim = _cinematicsData.BattleIntro;
			_owner.Intro = false;
			mIsPlayingIntroOrTaunt = true;
			_owner.AnimationUtil.Play(_owner.GetAnimPath(mCinematicAnim));
			
			// Play SFX intro:
			if (! string.IsNullOrEmpty (_cinematicsData.SFXIntro))
			{
				Singleton <SoundManager>.Instance.PlaySoundEffect (_cinematicsData.SFXIntro);
			}
		}
		else
		{
			mCinematicAnim = _cinematicsData.BattleTaunt;
			mIsPlayingIntroOrTaunt = false;
			_owner.AnimationUtil.Play(_owner.GetAnimPath(mCinematicAnim));
			
			// Play SFX taunt.
			if (! string.IsNullOrEmpty (_cinematicsData.SFXTaunt))
			{
				Singleton <SoundManager>.Instance.PlaySoundEffect (_cinematicsData.SFXTaunt);
			}
		}
		
		_state = CombatEnums.CinematicsStates.In;
	}
	
	public override void OnExitState()
	{
		_cinematicsData = null;
		// Intro effects are destroyed on every exit, whether the intro or the taunt ran.
		_owner.EffectsController.DestroyIntroEffects();
	}
	
	public override void Update()
	{
		switch (this._state)
		{
			case CombatEnums.CinematicsStates.In:
				// The In step lasts only one Update before Running starts checking playback.
				_state = CombatEnums.CinematicsStates.Running;
				break;
			
			case CombatEnums.CinematicsStates.Running:
				if (!_owner.AnimationUtil.IsPlaying())
				{
					// Moving to Finished before raising the event means the event is raised only
					// once.
					_state = CombatEnums.CinematicsStates.Finished;
					if (_owner.EventCinematicsFinished != null)
					{
						_owner.EventCinematicsFinished(CombatEnums.Character.Enemy);
					}
				}
				break;
			
			case CombatEnums.CinematicsStates.Finished:
				if (!_owner.AnimationUtil.IsPlaying())
				{
					if (mIsPlayingIntroOrTaunt)
					{
						_owner.AnimationUtil.Play(_owner.GetAnimPath(_cinematicsData.IntroCinematicIdle), _cinematicsData.IntroCinematicIdleTime);
					}
					else
					{
						_owner.AnimationUtil.Play(_owner.GetAnimPath(_cinematicsData.CinematicIdle), _cinematicsData.CinematicIdleTime);
					}
				}
				break;
		}
	}
	
	public override void FinishCinematics()
	{
		// Unlike the natural end in Update, this does not raise EventCinematicsFinished.
		_state = CombatEnums.CinematicsStates.Finished;
		if (mIsPlayingIntroOrTaunt)
		{
			_owner.AnimationUtil.Play(_owner.GetAnimPath(_cinematicsData.IntroCinematicIdle), _cinematicsData.IntroCinematicIdleTime);
		}
		else
		{
			_owner.AnimationUtil.Play(_owner.GetAnimPath(_cinematicsData.CinematicIdle), _cinematicsData.CinematicIdleTime);
		}
	}
}
