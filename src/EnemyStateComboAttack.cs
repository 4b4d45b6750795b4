/*
 * Drives the enemy's combo attack on the player. On entry it hides the regular GUI, builds an
 * empty NGUI panel, loads combo and animation data, then runs a chain of preparation and execution
 * animations, each mirrored by a camera animation through CombatController. Update advances the
 * chain when the current clip stops: preparation leads to execution, and execution leads to
 * OnComboExecutionDone, which asks the owner for the next attack or closes the combo.
 * CurrentPatternIndex and the battle's EnemyComboSteakCount set how many attacks run, and
 * OnPlayerDieInCombo ends the chain after the current execution.
 */
using System;
using UnityEngine;

using Object = UnityEngine.Object;

public class EnemyStateComboAttack : EnemyController.EnemyState
{
	private ComboData mComboData;
	
	private EnemyComboAnimData mComboAnimData;
	
	private EnemyComboAnimData.AnimData mCurrentAnimData;
	
	private float mAttackCountMultiplier;
	
	private bool mIsAnimComboStart;
	
	private bool mIsAnimPreparation;
	
	private bool mIsAnimExecution;
	
	private bool mIsPlayerDead;
	
	private UISprite mGestureSprite;
	
	private UIPanel mComboPanel;
	
	public EnemyStateComboAttack()
	{
	}
	
	public override void OnEnterState()
	{
		mIsAnimPreparation = false;
		mIsAnimExecution = false;
		mIsPlayerDead = false;
		// Unity's global time scale and the owner's animation time scale are both reset on entry
		// and again on exit.
		Time.timeScale = 1f;
		
		this._owner.AnimationUtil.TimeScale = 1f;
		
		// Enemies that are not warriors show their bow and hide their default weapons
		if (_owner.EnemyDataWrapper.Trait != CombatEnums.Trait.Melee)
		{
			_owner.EnemyModelSpawner.SetBowVisibility(true);
			_owner.SetDefaultWeaponVisibility(false);
		}
		
		CombatController.Instance.SetGuiVisible(false);
		CombatController.Instance.SetPlayerLifeBarVisible(true);
		CombatController.Instance.SetEnemyLifeBarVisible(true);
		
		_owner.SoundController.OnSlowDown();
		CreateComboPanel();
		
		BattleData lBattleData = Main.Instance.playerProfile.LabourManager.CurrentBattleData;
		FightScene lFightScene = (Main.Instance.CurrentGameMode as FightScene);
		// Combo data comes from the player's combo list in the current battle, and the animation
		// set comes from the enemy's ComboAttackType. The first step is a random pick from the
		// initial stage.
		mComboData = lFightScene.ComboDataManager.GetDataById(lBattleData.PlayerComboList);
		mComboAnimData = Singleton<HdComboAnimDataManager>.Instance.GetEnemyComboAnimData(_owner.EnemyDataWrapper.ComboAttackType);
		mCurrentAnimData = mComboAnimData.InitialStage.RandomAnimData;
		_owner.StartedEnemyCombo(mComboData);
		
		_owner.EffectsController.SpawnEffectsForCombo(false, _owner.EnemyDataWrapper.ComboAttackType, "MagicFireHand");
		
		// These two run back to back, so the in animation is crossfaded straight into the first
		// preparation, and mIsAnimComboStart is already false when Update first runs.
		StartComboAnim();
		StartNextComboAttack();
	}
	
	public override void OnExitState()
	{
		Time.timeScale = 1f;
		this._owner.AnimationUtil.TimeScale = 1f;
		mIsAnimExecution = false;
		mIsAnimPreparation = false;
		mCurrentAnimData = null;
		mComboData = null;
		if (!_owner.PlayerController.IsDead())
		{
			CombatController.Instance.SetGuiVisible(true);
			CombatController.Instance.SetPlayerLifeBarVisible(true);
			CombatController.Instance.SetEnemyLifeBarVisible(true);
		}
		// When leaving for victory the combo is closed here; otherwise CloseEnemyCombo has already
		// run from OnComboExecutionDone, and it is what switches the state.
		if (this._fsm.NextState == this._owner.StateVictory)
		{
			CloseEnemyCombo();
		}
		RemoveComboItems();
	}

	public override void Update()
	{
		// Nothing advances while a clip plays. The flags decide what the end of the current clip
		// leads to, and the combo-start flag blocks any step.
		if (!_owner.AnimationUtil.IsPlaying())
		{
			if (mIsAnimComboStart)
			{
				return;
			}
			if (mIsAnimPreparation)
			{
				mIsAnimPreparation = false;
				StartComboExecution();
			}
			else if (mIsAnimExecution)
			{
				mIsAnimExecution = false;
				OnComboExecutionDone();
			}
		}
	}

	public void OnPlayerDieInCombo()
	{
		mIsPlayerDead = true;
	}
	
	public void CloseEnemyCombo()
	{
		if (_owner.EnemyDataWrapper.Trait != CombatEnums.Trait.Melee)
		{
			_owner.SetDefaultWeaponVisibility(true);
			_owner.EffectsController.DestroyComboEffects();
			_owner.EnemyModelSpawner.SetBowVisibility(false);
		}
		Singleton<HdNGui>.Instance.FadeInOut.FadeIn(1f, null);
		_owner.EnemyFinishedCombo();
		CombatController.Instance.OnComboSequenceEnded();
		// A dead player leaves the state unchanged here, so no switch to idle happens.
		if (!_owner.PlayerController.IsDead())
		{
			this._fsm.SetState(this._owner.StateIdle);
		}
		// The enemy combo success sound plays when the player's swipe was not done correctly.
		if (!_owner.PlayerController.IsSwipeDoneCorrectly)
		{
			CombatController.Instance.GameplaySounds.OnEnemyComboSuccess();
		}
		_owner.PlayerController.ResetLastStaminaUsingAction();
		RemoveComboItems();
	}
	
	public void ShowComboGesture()
	{
	}
	
	private void CreateComboPanel()
	{
		// A panel is created only when none exists. It is parented to the centre UI anchor on the
		// NGUI layer, with unit scale and zero offset.
		if (mComboPanel == null)
		{
			GameObject gameObject = new GameObject("EnemyButtonPanel");
			gameObject.layer = LayerMask.NameToLayer("NGUI");
			UIAnchor anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
			Utils.SetParent(gameObject.transform, anchor.transform);
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = Vector3.zero;
			mComboPanel = gameObject.AddComponent<UIPanel>();
		}
	}

	public void ShowComboDamageText()
	{
	}

	public void StartComboAnim()
	{
		_owner.AnimationUtil.Play(mComboAnimData.EnemyPathPrefix + mComboAnimData.EnemyInAnim);
		CombatController.Instance.OnComboInStart(mComboAnimData.CameraPathPrefix + mComboAnimData.CameraInAnim);
		mIsAnimPreparation = false;
		mIsAnimExecution = false;
		mIsAnimComboStart = true;
		mAttackCountMultiplier = 1f;
		_owner.EffectsController.LongFlash(true);
		Debug.Log(string.Format(" Player StartCombo {0} : {1} ,  {2}  ", _owner.CurrentPatternIndex, Time.timeScale, Time.time));
	}

	public void StartNextComboAttack()
	{
		// At index 0 the initial pick from OnEnterState is kept. Each later index takes a random
		// child of the previous step's ChildStage.
		if (_owner.CurrentPatternIndex == 0)
		{
		}
		else
		{
			mCurrentAnimData = mCurrentAnimData.ChildStage.RandomAnimData;
		}
		// The player's defense for this step starts with the same animation data, before the
		// enemy's preparation begins.
		_owner.PlayerController.StartNextComboDefense(mCurrentAnimData);
		StartComboPreparation();
	}

	public void SlowDownForGesture()
	{
	}
	
	private void StartComboPreparation()
	{
		_owner.AnimationUtil.CrossFade(mComboAnimData.EnemyPathPrefix + mCurrentAnimData.EnemyPrepAnim);
		CombatController.Instance.OnComboPreparationStarted(mComboAnimData.CameraPathPrefix + mCurrentAnimData.CameraPrepAnim);
		mIsAnimComboStart = false;
		mIsAnimPreparation = true;
		mIsAnimExecution = false;
		mAttackCountMultiplier++;
		Debug.Log(string.Format(" Player preparation {0} : {1} ,  {2}  ", _owner.CurrentPatternIndex, Time.timeScale, Time.time));
		_owner.EffectsController.DestroyThrowEffects();
	}
	
	private void StartComboExecution()
	{
		_owner.AnimationUtil.Play(mComboAnimData.EnemyPathPrefix + mCurrentAnimData.EnemyExecAnim);
		CombatController.Instance.OnComboMoveExecutionStarted(mComboAnimData.CameraPathPrefix + mCurrentAnimData.CameraExecAnim);
		mIsAnimPreparation = false;
		mIsAnimExecution = true;
		
		if (_owner.EnemyDataWrapper.Trait == CombatEnums.Trait.Melee)
		{
			_owner.RightWeaponTrail.EnableEffect();
			_owner.LeftWeaponTrail.EnableEffect();
		}
		
		Debug.Log (string.Format(" Player execution {0} : {1}  ", _owner.CurrentPatternIndex, Time.time));
	}
	
	private void OnComboExecutionDone()
	{
		mIsAnimExecution = false;
		CombatController.Instance.OnComboMoveExecutionFinished();
		if (_owner.EnemyDataWrapper.Trait == CombatEnums.Trait.Melee)
		{
			_owner.RightWeaponTrail.DisableEffect();
			_owner.LeftWeaponTrail.DisableEffect();
		}
		// Example: with EnemyComboSteakCount 3, pattern indexes 0 and 1 ask the owner for another
		// attack and index 2 closes the combo. A dead player closes it at once.
		int lMaxIterations = (Main.Instance.playerProfile.LabourManager.CurrentBattleData).EnemyComboSteakCount;
		if (mIsPlayerDead)
		{
			CloseEnemyCombo();
		}
		else if (_owner.CurrentPatternIndex < (lMaxIterations - 1))
		{
			_owner.StartNextComboAttack();
		}
		else
		{
			CloseEnemyCombo();
		}
	}

	private void RemoveComboItems()
	{
		if (mGestureSprite != null)
		{
			mGestureSprite.transform.parent.parent = null;
			Object.Destroy(mGestureSprite.transform.parent.gameObject);
		}
		if (mComboPanel != null)
		{
			mComboPanel.transform.parent = null;
			Object.Destroy(mComboPanel.gameObject);
		}
		// Nulling both fields makes a second call, from CloseEnemyCombo and then OnExitState, do
		// nothing, and lets CreateComboPanel build a fresh panel on the next entry.
		mComboPanel = null;
		mGestureSprite = null;
	}
}
