/*
 * Runs one enemy attack as a state in the enemy's state machine. On entry it picks a combo for the
 * current stage: a checkpoint animation, a counterattack, or a weighted random pick. Update then
 * steps a chain of boolean phase flags: stance in, start, preparation, execution, overshoot, blend
 * and stance out. Each handler clears its own flag and sets the next once its animation passes a
 * threshold. Further flags run real-time timers for the parry window, parry hint and the dodge and
 * parry slowdowns. Player input arrives through PlayerStartedAttack (parry attempts) and Attacked
 * (hits on the enemy); OnExitState clears the per-attack flags and restores time scale.
 */
using System;
using UnityEngine;

public class EnemyStateAttack : EnemyController.EnemyState
{
	/// <summary>
	/// Fight-style attack settings: stance animations, slowdown rates, parry animations and blood
	/// textures. It is loaded on entry and nulled on exit, so the texture methods reload it when it
	/// is null.
	/// </summary>
	private EnemyFightStyleData.EnemyStateAttackData _attackStateData;

	private EnemyFightStyleData.EnemyStateCrossFadeData _crossFadeData;

	/// <summary>
	/// Difficulty level passed to every timing getter of the attack data. SetComboData takes it
	/// from the fighting pit, the contract fight or the battle's enemy details.
	/// </summary>
	private float _attackDifficulty;

	/// <summary>
	/// Index into _comboData.ComboAttacks of the attack being played. It is advanced in overshoot,
	/// blend and middle-parry handling.
	/// </summary>
	private int _currentAttack;

	/// <summary>
	/// These two survive OnExitState, so GetRandomCombo can avoid repeating the previous combo
	/// while the stage stays the same. -1 means none recorded.
	/// </summary>
	private int _lastUsedStage = -1;

	private int _lastUsedCombo = -1;

	private EnemyStatsData _statsData;

	private EnemyStageData _stageData;

	private EnemyComboData _comboData;

	/// <summary>
	/// Data of the attack currently being played, despite the name. Its getters supply animation
	/// names, times and parry, block and dodge rules.
	/// </summary>
	private EnemyAttackInterpolatorData _nextAttackIterpolatorData;

	/// <summary>
	/// Phase flags. Update calls the handler of every flag that is true, and the normal chain has
	/// one phase flag set at a time.
	/// </summary>
	private bool _attackStanceIn;

	private bool _attackStanceOut;

	private bool _attackStart;

	private bool _attackPreparation;

	private bool _attackExecution;

	private bool _attackOvershoot;

	private bool _attackBlend;

	private bool _appliedAttackDamage;

	/// <summary>
	/// Record that the blood texture was applied to that hand. OnExitState leaves them set, so
	/// ReEvalDamageTexture can reapply the texture later.
	/// </summary>
	private bool _weaponBloodRight;

	private bool _weaponBloodLeft;

	/// <summary>
	/// Dodge slowdown runs in two stages: first the global Time.timeScale is lowered, then only the
	/// enemy's animation speed.
	/// </summary>
	private bool _attackDodgeSlowdownAll;

	private bool _attackDodgeSlowdownEnemy;

	private float _attackDodgeSlowdownAllTimer;

	private float _attackDodgeSlowdownEnemyTimer;

	/// <summary>
	/// Set when the player dodged this attack's hit. At stance out, or when the player hits the
	/// enemy, it sends the enemy to the vulnerable state with cause Dodge.
	/// </summary>
	private bool _attackVulnerableDodge;

	/// <summary>
	/// One-shot handlers run after a successful parry: middle continues with the next attack, last
	/// ends the combo.
	/// </summary>
	private bool _attackMiddleParry;

	private bool _attackLastParry;

	/// <summary>
	/// Both counted down in real time: the start timer until the window opens, the duration timer
	/// until it closes.
	/// </summary>
	private float _parryWindowStartTimer;

	private float _parryWindowDurationTimer;

	private bool _parryWindowBeforeOpen;

	private bool _parryWindowOpen;

	private bool _parrySlowdown;

	private float _parrySlowdownTimer;

	/// <summary>
	/// Set by a successful parry. It stops damage from being applied in execution and is acted on
	/// when the parry slowdown ends.
	/// </summary>
	private bool _parrySuccess;

	private bool _isCounterAttack;

	/// <summary>
	/// Keep each defenseless effect to one spawn per attack: the common effect first, then the
	/// block- or dodge-type marker.
	/// </summary>
	private bool _spawnedDefenselessFeedback;

	private bool _spawnedDefenselessType;

	private GameObject mParryHint;

	private UISprite mParryHintSprite;

	/// <summary>
	/// Labour index limit; the parry hint is shown only while the current labour index is below
	/// this value.
	/// </summary>
	private SettingsInt mParrySettingLabour;

	private bool mParryHintEnabled;

	/// <summary>
	/// Fade progress from 0 to 1, advanced by deltaTime / mFadeDuration, so a fade lasts 0.5 s.
	/// </summary>
	private float mFadeTimer;

	private float mFadeDuration = 0.5f;

	public bool IsCounterAttack
	{
		get
		{
			return _isCounterAttack;
		}
		set
		{
			_isCounterAttack = value;
		}
	}

	public override void Init(EnemyController owner, Fsm<EnemyController> fsm)
	{
		base.Init(owner, fsm);
		// Attack data is loaded only long enough to put the clean blood texture on the weapons,
		// then nulled again so OnEnterState reads it fresh.
		if (_owner.EnemyDataWrapper != null)
		{
			_attackStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateAttack;
			ClearDamageTexture();
			_attackStateData = null;
		}
		// The hint arrow lives in the combo UI panel and stays hidden until a parry window comes
		// near.
		UIPanel comboUIPanel = CombatController.Instance.GeneralEffectsController.GetComboUIPanel();
		mParryHint = UnityUtils.findChildRecursively(comboUIPanel.gameObject, "ParryHintArrow");
		mParryHintSprite = mParryHint.GetComponent<UISprite>();
		mParryHint.SetActive(false);
		mParrySettingLabour = Main.Instance.Settings.GetInt("deflect_helper_labour");
	}

	public override void OnEnterState()
	{
		_owner.SetDefaultAnimUtilSpeed();
		_attackStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateAttack;
		_crossFadeData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateCrossFade;
		// Must run before the stance-in check, because it sets _nextAttackIterpolatorData.
		SetComboData();
		// Without a stance-in animation, or when the first attack skips it, the start phase runs
		// on the next Update.
		if (_attackStateData.AnimAttackStanceIn == null || _nextAttackIterpolatorData.GetSkipAttackStanceIn())
		{
			_attackStanceIn = false;
			_attackStart = true;
		}
		else
		{
			_attackStanceIn = true;
			// The crossfade length depends on the previous state. After any state other than idle
			// or block, the stance-in plays without blending.
			if ((object)_fsm.PreviousState == _owner.StateIdle)
			{
				_owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_attackStateData.AnimAttackStanceIn), _attackStateData.AttackStanceInTime, _crossFadeData.IdleToAttackTime);
			}
			else if ((object)_fsm.PreviousState == _owner.StateBlock)
			{
				_owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_attackStateData.AnimAttackStanceIn), _attackStateData.AttackStanceInTime, _crossFadeData.BlockToAttackTime);
			}
			else
			{
				_owner.AnimationUtil.Play(_owner.GetAnimPath(_attackStateData.AnimAttackStanceIn), _attackStateData.AttackStanceInTime);
			}
		}
		// Cleared so the defenseless effects can spawn for this attack.
		_spawnedDefenselessFeedback = false;
		_spawnedDefenselessType = false;
	}

	private void SetParryHintStatus(bool enabled, bool force = false)
	{
		// Enabling returns early in three cases: the labour index has reached the setting, the
		// battle has the helper off, or the tutorial's "Parry" step is running.
		if (enabled)
		{
			LabourManager labourManager = Main.Instance.playerProfile.LabourManager;
			if (labourManager.CurrentLabourIndex >= mParrySettingLabour.Value || !labourManager.CurrentBattleData.ShowDeflectHelper)
			{
				return;
			}
			if (Singleton<TutorialManager>.Instance.IsEnabled && Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.Name == "Parry")
			{
				return;
			}
			// Repeated calls while the arrow is shown do nothing, so ProcessParryWindowBeforeOpen
			// can call this every frame.
			if (!mParryHint.activeSelf)
			{
				mParryHintEnabled = true;
				mParryHint.SetActive(true);
				mFadeTimer = 0f;
				CombatEnums.Direction attackDir = _nextAttackIterpolatorData.GetAttackDir();
				// The arrow points opposite the attack: an attack from Up gives 180 degrees.
				Quaternion rotation = Quaternion.Euler(0f, 0f, GetInvertedAngle(attackDir));
				mParryHint.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
				mParryHint.transform.localRotation = rotation;
			}
		}
		else
		{
			// Disabling only starts the fade-out in UpdateParryHint. With force, the arrow is
			// hidden at once.
			mFadeTimer = 0f;
			mParryHintEnabled = false;
			if (force)
			{
				mParryHint.SetActive(false);
			}
		}
	}

	private void SetComboData()
	{
		_currentAttack = 0;
		// Difficulty comes from the fighting pit or contract fight event when the mission is one;
		// otherwise from this enemy's entry in the battle data.
		if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
		{
			_attackDifficulty = Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().GetCurrentDifficultyLevel();
		}
		else if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsContractFight)
		{
			_attackDifficulty = Singleton<HdContractFightEventDataManager>.Instance.GetCurrentDiffcultyLevel();
		}
		else
		{
			BattleData currentBattleData = Main.Instance.playerProfile.LabourManager.CurrentBattleData;
			_attackDifficulty = currentBattleData.GetEnemyDetailsById(_owner.EnemyId()).DifficultyLevel;
		}
		_statsData = _owner.EnemyDataWrapper.EnemyStats;
		_stageData = _owner.EnemyDataWrapper.EnemyStageVariationList[_owner.CurrentStage].EnemyStage;
		// After a stage change, the stage's checkpoint animation runs once as the combo and the
		// stage-changed event is raised. The flag is cleared so this happens only on the first
		// attack after the change.
		if (_owner.ChangedStage)
		{
			_owner.ChangedStage = false;
			if (_stageData.CheckpointAnimation != null)
			{
				_comboData = _stageData.CheckpointAnimation;
				if (_owner.EventEnemyStageChanged != null)
				{
					_owner.EventEnemyStageChanged();
				}
			}
			else
			{
				_comboData = GetRandomCombo();
			}
		}
		else if (_isCounterAttack)
		{
			if (_stageData.StageCounterAttack != null)
			{
				if (_stageData.StageCounterAttack.Count > 0)
				{
					int index = UnityEngine.Random.Range(0, _stageData.StageCounterAttack.Count);
					if (_stageData.StageCounterAttack[index] != null)
					{
						_comboData = _stageData.StageCounterAttack[index];
					}
					else
					{
						_comboData = GetRandomCombo();
					}
				}
				else
				{
					_comboData = GetRandomCombo();
				}
			}
			else
			{
				_comboData = GetRandomCombo();
			}
		}
		else
		{
			_comboData = GetRandomCombo();
		}
		// The event is raised before the first attack is read, so a combo set through
		// OverrideSelectedCombo during it is the one that plays.
		_owner.RaiseEventSelectNextCombo();
		// Every combo starts from its first attack.
		_nextAttackIterpolatorData = _comboData.ComboAttacks[_currentAttack];
	}

	public override void OnExitState()
	{
		// Lets the tutorial track that an enemy attack finished.
		if (Singleton<TutorialManager>.Instance.IsEnabled)
		{
			Singleton<TutorialManager>.Instance.CurrentTutorial.OnEnemyAttackDone();
		}
		_attackStateData = null;
		_crossFadeData = null;
		_attackDifficulty = 0f;
		_currentAttack = 0;
		_statsData = null;
		_stageData = null;
		_comboData = null;
		_nextAttackIterpolatorData = null;
		_attackStanceIn = false;
		_attackStanceOut = false;
		_attackStart = false;
		_attackPreparation = false;
		_attackExecution = false;
		_attackOvershoot = false;
		_attackBlend = false;
		_appliedAttackDamage = false;
		// Restores global speed in case a dodge or parry slowdown was still running.
		Time.timeScale = 1f;
		_owner.SetDefaultAnimUtilSpeed();
		_attackDodgeSlowdownAll = false;
		_attackDodgeSlowdownEnemy = false;
		_attackDodgeSlowdownAllTimer = 0f;
		_attackDodgeSlowdownEnemyTimer = 0f;
		_attackVulnerableDodge = false;
		// Clears parry flags and timers and hides the hint at once.
		ResetParry();
		_owner.RightWeaponTrail.DisableEffect();
		_owner.LeftWeaponTrail.DisableEffect();
		_isCounterAttack = false;
		_spawnedDefenselessFeedback = false;
		_spawnedDefenselessType = false;
	}

	private EnemyComboData GetRandomCombo()
	{
		// Logs an error for a stage with no combos but does not return here.
		if (_stageData.StageCombos.Count == 0)
		{
			Debug.LogError("EnemyStateAttack.GetRandomCombo(): Stage[" + _owner.CurrentStage + "] has zero combos.");
		}
		int selectedIndex = -1;
		// On a new stage the previous combo index no longer applies, so any combo may be picked.
		if (_lastUsedStage != _owner.CurrentStage)
		{
			_lastUsedCombo = -1;
			_lastUsedStage = _owner.CurrentStage;
		}
		// A single combo is always returned, even if it was used last time.
		if (_stageData.StageCombos.Count == 1)
		{
			_lastUsedCombo = 0;
			return _stageData.StageCombos[0];
		}
		System.Collections.Generic.List<int> commonIndices = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<int> uncommonIndices = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<int> rareIndices = new System.Collections.Generic.List<int>();
		// Sorts candidate indices by rarity, leaving out the last used combo so the same one is
		// not picked twice in a row.
		for (int i = 0; i < _stageData.StageCombos.Count; i++)
		{
			if (i == _lastUsedCombo)
			{
				continue;
			}
			EnemyComboData enemyComboData = _stageData.StageCombos[i];
			if (enemyComboData.ComboType == CombatEnums.EnemyComboType.Common)
			{
				commonIndices.Add(i);
			}
			if (enemyComboData.ComboType == CombatEnums.EnemyComboType.Uncommon)
			{
				uncommonIndices.Add(i);
			}
			if (enemyComboData.ComboType == CombatEnums.EnemyComboType.Rare)
			{
				rareIndices.Add(i);
			}
		}
		// A rarity's weight counts only if it has candidates, so excluding the last combo can
		// remove a whole tier.
		float commonProbability = 0f;
		float uncommonProbability = 0f;
		float rareProbability = 0f;
		if (commonIndices.Count > 0)
		{
			commonProbability = _stageData.CommonComboProbability;
		}
		if (uncommonIndices.Count > 0)
		{
			uncommonProbability = _stageData.UncommonComboProbability;
		}
		if (rareIndices.Count > 0)
		{
			rareProbability = _stageData.RareComboProbability;
		}
		float totalProbability = commonProbability + uncommonProbability + rareProbability;
		if (totalProbability > 0f)
		{
			// Example: weights 60, 30 and 10 give a total of 100. A roll of 75 is above 60 and at
			// most 90, so an uncommon combo is picked. Since Random.value is at most 1, the roll
			// never exceeds the total.
			float roll = UnityEngine.Random.value * totalProbability;
			if (roll <= commonProbability)
			{
				selectedIndex = commonIndices[UnityEngine.Random.Range(0, commonIndices.Count)];
			}
			else if (roll <= commonProbability + uncommonProbability)
			{
				selectedIndex = uncommonIndices[UnityEngine.Random.Range(0, uncommonIndices.Count)];
			}
			else if (roll <= commonProbability + uncommonProbability + rareProbability)
			{
				selectedIndex = rareIndices[UnityEngine.Random.Range(0, rareIndices.Count)];
			}
		}
		else
		{
			// All usable weights are zero, so the first combo is used as a fallback.
			Debug.LogWarning("Check the enemy stage[" + _owner.CurrentStage + "] combo probabilities.");
			_lastUsedCombo = 0;
			return _stageData.StageCombos[0];
		}
		_lastUsedCombo = selectedIndex;
		return _stageData.StageCombos[selectedIndex];
	}

	public void OverrideSelectedCombo(int comboIndex)
	{
		// Replaces the combo only when the index is below the stage's combo count, and records it
		// as the last used one.
		if (_stageData.StageCombos.Count > comboIndex)
		{
			_lastUsedCombo = comboIndex;
			_comboData = _stageData.StageCombos[comboIndex];
		}
		else
		{
			Debug.LogWarning("Check combo override index.");
		}
	}

	public override void Update()
	{
		// Handlers run in this order within one frame. A handler that sets a later flag lets that
		// phase run in the same frame: stance-in ending runs start, which then runs preparation.
		if (_attackStanceIn)
		{
			ProcessAttackStanceIn();
		}
		if (_attackDodgeSlowdownEnemy)
		{
			ProcessDodgeSlowdownEnemy();
		}
		if (_attackDodgeSlowdownAll)
		{
			ProcessDodgeSlowdownAll();
		}
		if (_parryWindowOpen)
		{
			ProcessParryWindowOpen();
		}
		if (_parryWindowBeforeOpen)
		{
			ProcessParryWindowBeforeOpen();
		}
		if (_parrySlowdown)
		{
			ProcessParrySlowdown();
		}
		if (_attackStart)
		{
			ProcessAttackStart();
		}
		if (_attackPreparation)
		{
			ProcessAttackPreparation();
		}
		if (_attackExecution)
		{
			ProcessAttackExecution();
		}
		if (_attackOvershoot)
		{
			ProcessAttackOvershoot();
		}
		if (_attackBlend)
		{
			ProcessAttackBlend();
		}
		if (_attackMiddleParry)
		{
			ProcessAttackMiddleParry();
		}
		if (_attackLastParry)
		{
			ProcessAttackLastParry();
		}
		if (_attackStanceOut)
		{
			ProcessAttackStanceOut();
		}
		// Once the player is vulnerable, the attack is dropped at once for the combo attack state.
		if (CombatController.Instance.PlayerControllerWrapper.IsVulnerable())
		{
			_fsm.SetState(_owner.StateComboAttack);
		}
		// Fades the hint every frame, whatever the phase.
		UpdateParryHint();
	}

	private void UpdateParryHint()
	{
		if (mParryHint.activeSelf)
		{
			// Lerp clamps its input, so the alpha stays at its end value once the timer passes 1.
			mFadeTimer += Time.deltaTime / mFadeDuration;
			if (mParryHintEnabled)
			{
				Color color = new Color(1f, 1f, 1f, Mathf.Lerp(0f, 0.6f, mFadeTimer));
				mParryHintSprite.color = color;
			}
			else
			{
				// Fade-out example: 0.25 s after disabling, the timer is 0.5 and the alpha is 0.3.
				// The arrow is hidden when the alpha reaches 0.
				Color color2 = new Color(1f, 1f, 1f, Mathf.Lerp(0.6f, 0f, mFadeTimer));
				mParryHintSprite.color = color2;
				if (mParryHintSprite.color.a <= 0f)
				{
					mParryHint.SetActive(false);
				}
			}
		}
	}

	public void ProcessAttackStanceIn()
	{
		// The stance-in ends early by the stance-to-attack crossfade time, so that crossfade
		// overlaps its tail. It never ends sooner than the crossfade into the stance.
		float stanceInEndTime = _attackStateData.AttackStanceInTime - _crossFadeData.AttackStanceInToAttackTime;
		float minimumTime = 0f;
		if ((object)_fsm.PreviousState == _owner.StateIdle)
		{
			minimumTime = _crossFadeData.IdleToAttackTime;
		}
		else if ((object)_fsm.PreviousState == _owner.StateBlock)
		{
			minimumTime = _crossFadeData.BlockToAttackTime;
		}
		if (stanceInEndTime < minimumTime)
		{
			stanceInEndTime = minimumTime;
		}
		// Normalized time times the length gives seconds. Example: length 1.0 and crossfade 0.3
		// give an end at 0.7 s; coming from idle with IdleToAttackTime 0.8 raises it to 0.8 s.
		if (!_owner.AnimationUtil.IsPlaying() || _owner.AnimationUtil.GetNormalizedTime(_owner.GetAnimPath(_attackStateData.AnimAttackStanceIn)) * _attackStateData.AttackStanceInTime > stanceInEndTime)
		{
			_attackStanceIn = false;
			_attackStart = true;
		}
	}

	public void ProcessAttackStart()
	{
		float crossFadeTime = _crossFadeData.AttackStanceInToAttackTime;
		string animPath = _owner.GetAnimPath(_nextAttackIterpolatorData.GetAnimPreparation());
		// Preparation length is scaled by difficulty through the attack data.
		_owner.AnimationUtil.CrossFade(animPath, _nextAttackIterpolatorData.GetPreparationTime(_attackDifficulty), crossFadeTime);
		if (_nextAttackIterpolatorData.GetPlayerCanParry() && _owner.PlayerController.CanHandleParry)
		{
			_parryWindowBeforeOpen = true;
			// The window start is computed relative to the previous attack; the first attack of a
			// combo uses itself.
			int previousAttackIndex = 0;
			if (_currentAttack > 0)
			{
				previousAttackIndex = _currentAttack - 1;
			}
			_parryWindowStartTimer = _nextAttackIterpolatorData.GetParryWindowStart(_attackDifficulty, _comboData.ComboAttacks[previousAttackIndex]);
			// If both hands enable parry effects, the left spawner is the one kept.
			if (_nextAttackIterpolatorData.GetEnableRightHandParryFx())
			{
				_owner.EffectsController.EnemyParrySpawner = _owner.EnemyRightParrySpawner;
			}
			if (_nextAttackIterpolatorData.GetEnableLeftHandParryFx())
			{
				_owner.EffectsController.EnemyParrySpawner = _owner.EnemyLeftParrySpawner;
			}
		}
		_appliedAttackDamage = false;
		_attackStart = false;
		_attackPreparation = true;
		// The common defenseless effect is spawned once when the attack can't be blocked or can't
		// be dodged. The flag is set even when the effects controller declines to spawn.
		if ((!_nextAttackIterpolatorData.GetPlayerCanBlock() || !_nextAttackIterpolatorData.GetPlayerCanDodge()) && !_spawnedDefenselessFeedback)
		{
			_spawnedDefenselessFeedback = true;
			if (_owner.EffectsController.CanSpawnCommonDefenselessFeedback())
			{
				_owner.EffectsController.SpawnEnemyDefenselessFeedBackEffect(_owner.EnemyModelSpawner.ModelInstance.transform.position, EnemyEffectsController.EffectType.Common, _owner.EnemyDataWrapper.EnemyFightStyle.FightStyle);
			}
		}
		_owner.RaiseEventStartAttackPreparation();
	}

	public void ProcessAttackPreparation()
	{
		// Preparation ends when its animation stops or reaches normalized time 1; execution then
		// starts with trails and an attack sound.
		if (!_owner.AnimationUtil.IsPlaying() || _owner.AnimationUtil.GetNormalizedTime(_owner.GetAnimPath(_nextAttackIterpolatorData.GetAnimPreparation())) >= 1f)
		{
			_owner.AnimationUtil.Play(_owner.GetAnimPath(_nextAttackIterpolatorData.GetAnimExecution()), _nextAttackIterpolatorData.GetExecutionTime(_attackDifficulty));
			_appliedAttackDamage = false;
			_attackPreparation = false;
			_attackExecution = true;
			_owner.RaiseEventStartAttackExecution();
			if (_nextAttackIterpolatorData.GetEnableRightTrailFx())
			{
				_owner.RightWeaponTrail.EnableEffect();
			}
			if (_nextAttackIterpolatorData.GetEnableLeftTrailFx())
			{
				_owner.LeftWeaponTrail.EnableEffect();
			}
			CombatEnums.AttackType attackType = _nextAttackIterpolatorData.GetAttackType();
			if (attackType == CombatEnums.AttackType.Strong)
			{
				_owner.SoundController.OnStrongAttack();
			}
			else
			{
				_owner.SoundController.OnWeakAttack();
			}
		}
		// For an unblockable attack, the common effect is spawned first if still missing. Later,
		// once elapsed preparation seconds pass the unbreakable effect time, a Block-type marker
		// is spawned once.
		if (!_nextAttackIterpolatorData.GetPlayerCanBlock())
		{
			if (!_spawnedDefenselessFeedback)
			{
				_spawnedDefenselessFeedback = true;
				if (_owner.EffectsController.CanSpawnCommonDefenselessFeedback())
				{
					_owner.EffectsController.SpawnEnemyDefenselessFeedBackEffect(_owner.EnemyModelSpawner.ModelInstance.transform.position, EnemyEffectsController.EffectType.Common, _owner.EnemyDataWrapper.EnemyFightStyle.FightStyle);
				}
			}
			else if (!_spawnedDefenselessType)
			{
				float preparationElapsed = _owner.AnimationUtil.GetNormalizedTime(_owner.GetAnimPath(_nextAttackIterpolatorData.GetAnimPreparation()));
				preparationElapsed *= _nextAttackIterpolatorData.GetPreparationTime(_attackDifficulty);
				if (preparationElapsed > _nextAttackIterpolatorData.GetUnbreakableEffectTime(_attackDifficulty))
				{
					_owner.EffectsController.SpawnEnemyDefenselessFeedBackEffect(_owner.EnemyModelSpawner.ModelInstance.transform.position, EnemyEffectsController.EffectType.Block, _owner.EnemyDataWrapper.EnemyFightStyle.FightStyle);
					_spawnedDefenselessType = true;
				}
			}
		}
		// The same sequence for an undodgeable attack, using a Dodge-type marker. Only one marker
		// type spawns per attack, since both share _spawnedDefenselessType.
		if (_nextAttackIterpolatorData.GetPlayerCanDodge())
		{
			return;
		}
		if (!_spawnedDefenselessFeedback)
		{
			_spawnedDefenselessFeedback = true;
			if (_owner.EffectsController.CanSpawnCommonDefenselessFeedback())
			{
				_owner.EffectsController.SpawnEnemyDefenselessFeedBackEffect(_owner.EnemyModelSpawner.ModelInstance.transform.position, EnemyEffectsController.EffectType.Common, _owner.EnemyDataWrapper.EnemyFightStyle.FightStyle);
			}
		}
		else
		{
			if (_spawnedDefenselessType)
			{
				return;
			}
			float dodgePreparationElapsed = _owner.AnimationUtil.GetNormalizedTime(_owner.GetAnimPath(_nextAttackIterpolatorData.GetAnimPreparation()));
			dodgePreparationElapsed *= _nextAttackIterpolatorData.GetPreparationTime(_attackDifficulty);
			if (dodgePreparationElapsed > _nextAttackIterpolatorData.GetUnbreakableEffectTime(_attackDifficulty))
			{
				_owner.EffectsController.SpawnEnemyDefenselessFeedBackEffect(_owner.EnemyModelSpawner.ModelInstance.transform.position, EnemyEffectsController.EffectType.Dodge, _owner.EnemyDataWrapper.EnemyFightStyle.FightStyle);
				_spawnedDefenselessType = true;
			}
		}
	}

	public void ProcessAttackExecution()
	{
		// Clears the effect flags for attacks that can't be parried or dodged, so the next
		// attack's preparation can spawn its effects again.
		if (!_nextAttackIterpolatorData.GetPlayerCanParry() || !_nextAttackIterpolatorData.GetPlayerCanDodge())
		{
			_spawnedDefenselessFeedback = false;
			_spawnedDefenselessType = false;
		}
		// Damage is applied at most once per attack, and not at all after a successful parry.
		if (!_appliedAttackDamage && !_parrySuccess)
		{
			float executionElapsed = 0f;
			// If the animation stopped, the full execution time counts as elapsed, so the damage
			// still lands.
			if (!_owner.AnimationUtil.IsPlaying())
			{
				executionElapsed = _nextAttackIterpolatorData.GetExecutionTime(_attackDifficulty);
			}
			else
			{
				executionElapsed = _owner.AnimationUtil.GetNormalizedTime(_owner.GetAnimPath(_nextAttackIterpolatorData.GetAnimExecution()));
				executionElapsed *= _nextAttackIterpolatorData.GetExecutionTime(_attackDifficulty);
			}
			// Damage lands once the execution seconds pass the attack's damage time.
			if (executionElapsed > _nextAttackIterpolatorData.GetDamageTimeInExecution(_attackDifficulty))
			{
				if (!_nextAttackIterpolatorData.GetCausesNoDamage())
				{
					EnemyAttack currentAttackData = GetCurrentAttackData();
					CombatEnums.AttackedResult attackedResult = CombatEnums.AttackedResult.None;
					attackedResult = _owner.PlayerController.Attacked(currentAttackData);
					// Blood is applied on a hit when the attack is strong or the player is at half
					// hit points or less.
					if (attackedResult == CombatEnums.AttackedResult.Hit && (currentAttackData.AttackType == CombatEnums.AttackType.Strong || _owner.PlayerController.GetHitPointsFactor() <= 0.5f))
					{
						SetDamageTexture();
					}
					if (_owner.CanEnemyGoVulnerable())
					{
						// A dodge starts the global slowdown and marks the enemy for vulnerability
						// after the attack. A block queues the vulnerable state with cause Block,
						// unless the player is already vulnerable.
						if (attackedResult == CombatEnums.AttackedResult.Dodge)
						{
							_attackDodgeSlowdownAll = true;
							_attackDodgeSlowdownAllTimer = _attackStateData.AttackDodgeSlowdownAllTime;
							Time.timeScale = _attackStateData.AttackDodgeSlowdownRate;
							_attackVulnerableDodge = true;
							_owner.SoundController.OnSlowDown();
						}
						if (attackedResult == CombatEnums.AttackedResult.Block && !_owner.PlayerController.IsVulnerable())
						{
							_owner.StateVulnerable.SetVulnerableCause(CombatEnums.VulnerableCause.Block);
							_fsm.SetNextState(_owner.StateVulnerable);
						}
					}
				}
				// Set even for attacks that cause no damage, so the check runs only once.
				_appliedAttackDamage = true;
			}
		}
		// When execution ends, the overshoot animation starts and the weapon trails are switched
		// off.
		if (!_owner.AnimationUtil.IsPlaying() || _owner.AnimationUtil.GetNormalizedTime(_owner.GetAnimPath(_nextAttackIterpolatorData.GetAnimExecution())) >= 1f)
		{
			_owner.AnimationUtil.Play(_owner.GetAnimPath(_nextAttackIterpolatorData.GetAnimOvershoot()), _nextAttackIterpolatorData.GetOvershootTime(_attackDifficulty));
			_attackExecution = false;
			_attackOvershoot = true;
			_owner.RaiseEventStartAttackOvershoot();
			_owner.RightWeaponTrail.DisableEffect();
			_owner.LeftWeaponTrail.DisableEffect();
		}
	}

	public void ProcessAttackOvershoot()
	{
		if (!_owner.AnimationUtil.IsPlaying() || _owner.AnimationUtil.GetNormalizedTime(_owner.GetAnimPath(_nextAttackIterpolatorData.GetAnimOvershoot())) >= 1f)
		{
			EnemyAttackInterpolatorData previousAttackData = _nextAttackIterpolatorData;
			// Moving on to the next attack needs both link animations, from the finished overshoot
			// into the next preparation. With them, the link preparation plays directly and the
			// parry window is measured from the finished attack.
			if (_currentAttack < _comboData.ComboAttacks.Length - 1)
			{
				_nextAttackIterpolatorData = _comboData.ComboAttacks[_currentAttack + 1];
				EnemyAttackData.EnemyAttackLinkData animPreparationLink = _nextAttackIterpolatorData.GetAnimPreparationLink(previousAttackData.GetAnimOvershoot(), 0);
				EnemyAttackData.EnemyAttackLinkData animPreparationLink2 = _nextAttackIterpolatorData.GetAnimPreparationLink(previousAttackData.GetAnimOvershoot(), 1);
				if (animPreparationLink != null && animPreparationLink2 != null)
				{
					_owner.AnimationUtil.Play(_owner.GetAnimPath(animPreparationLink.AnimPreparation), _nextAttackIterpolatorData.GetAnimLinkTime(_attackDifficulty, animPreparationLink, animPreparationLink2));
					_appliedAttackDamage = false;
					_attackOvershoot = false;
					_attackPreparation = true;
					if (_nextAttackIterpolatorData.GetPlayerCanParry() && _owner.PlayerController.CanHandleParry)
					{
						_parryWindowBeforeOpen = true;
						_parryWindowStartTimer = _nextAttackIterpolatorData.GetParryWindowStart(_attackDifficulty, _comboData.ComboAttacks[_currentAttack]);
						if (_nextAttackIterpolatorData.GetEnableRightHandParryFx())
						{
							_owner.EffectsController.EnemyParrySpawner = _owner.EnemyRightParrySpawner;
						}
						if (_nextAttackIterpolatorData.GetEnableLeftHandParryFx())
						{
							_owner.EffectsController.EnemyParrySpawner = _owner.EnemyLeftParrySpawner;
						}
					}
					// Incremented only after the parry window start was read from the finished
					// attack's index.
					_currentAttack++;
					_owner.RaiseEventStartAttackPreparation();
				}
				else
				{
					// Without links, the finished attack's stance-out plays and blend follows.
					// _nextAttackIterpolatorData already holds the next attack while
					// _currentAttack still indexes the finished one. The blend event is not raised
					// when the enemy is marked vulnerable by a dodge.
					if (_attackVulnerableDodge && _owner.CanEnemyGoVulnerable())
					{
						_owner.AnimationUtil.Play(_owner.GetAnimPath(previousAttackData.GetAnimStanceOut()), previousAttackData.GetStanceOutTime(_attackDifficulty));
					}
					else
					{
						_owner.AnimationUtil.Play(_owner.GetAnimPath(previousAttackData.GetAnimStanceOut()), previousAttackData.GetStanceOutTime(_attackDifficulty));
						_owner.RaiseEventStartAttackBlend();
					}
					_attackOvershoot = false;
					_attackBlend = true;
				}
			}
			else
			{
				// Last attack of the combo: its stance-out plays and blend decides between stance
				// out and ending. The blend event is skipped after a vulnerable dodge.
				if (_attackVulnerableDodge && _owner.CanEnemyGoVulnerable())
				{
					_owner.AnimationUtil.Play(_owner.GetAnimPath(previousAttackData.GetAnimStanceOut()), previousAttackData.GetStanceOutTime(_attackDifficulty));
				}
				else
				{
					_owner.AnimationUtil.Play(_owner.GetAnimPath(_nextAttackIterpolatorData.GetAnimStanceOut()), _nextAttackIterpolatorData.GetStanceOutTime(_attackDifficulty));
					_attackOvershoot = false;
					_attackBlend = true;
					_owner.RaiseEventStartAttackBlend();
				}
				_attackOvershoot = false;
				_attackBlend = true;
			}
		}
	}

	public void ProcessAttackBlend()
	{
		// Blend starts once the stance-out passes 1 minus the blend share. Example: a share of 0.2
		// triggers at normalized time 0.8. The time left becomes the next crossfade length.
		float blendPercentage = _crossFadeData.LastAttackBlendPercentage;
		if (_nextAttackIterpolatorData.GetIncreasedMiddleAttackCrossfade())
		{
			blendPercentage = _crossFadeData.MiddleAttackBlendPercentage;
		}
		if (!_owner.AnimationUtil.IsPlaying() || _owner.AnimationUtil.GetNormalizedTime(_owner.GetAnimPath(_nextAttackIterpolatorData.GetAnimStanceOut())) > 1f - blendPercentage)
		{
			// Clears leftover parry state from the finished attack and restores global time scale.
			ResetParry();
			float remainingTime = _owner.AnimationUtil.GetRemainingTime(_owner.GetAnimPath(_nextAttackIterpolatorData.GetAnimStanceOut()), _nextAttackIterpolatorData.GetStanceOutTime(_attackDifficulty));
			// The combo continues only when more attacks remain and the enemy can't go vulnerable.
			// Otherwise the attack stance-out plays, if one is set, and the stance-out phase
			// begins.
			if (_currentAttack < _comboData.ComboAttacks.Length - 1 && !_owner.CanEnemyGoVulnerable())
			{
				_currentAttack++;
				_nextAttackIterpolatorData = _comboData.ComboAttacks[_currentAttack];
				_owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_nextAttackIterpolatorData.GetAnimPreparation()), _nextAttackIterpolatorData.GetPreparationTime(_attackDifficulty), remainingTime);
				if (_nextAttackIterpolatorData.GetPlayerCanParry() && _owner.PlayerController.CanHandleParry)
				{
					_parryWindowBeforeOpen = true;
					_parryWindowStartTimer = _nextAttackIterpolatorData.GetParryWindowStart(_attackDifficulty, _comboData.ComboAttacks[_currentAttack - 1]);
					if (_nextAttackIterpolatorData.GetEnableRightHandParryFx())
					{
						_owner.EffectsController.EnemyParrySpawner = _owner.EnemyRightParrySpawner;
					}
					if (_nextAttackIterpolatorData.GetEnableLeftHandParryFx())
					{
						_owner.EffectsController.EnemyParrySpawner = _owner.EnemyLeftParrySpawner;
					}
				}
				_appliedAttackDamage = false;
				_attackBlend = false;
				_attackPreparation = true;
				_owner.RaiseEventStartAttackPreparation();
			}
			else
			{
				if (!string.IsNullOrEmpty(_attackStateData.AnimAttackStanceOut))
				{
					_owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_attackStateData.AnimAttackStanceOut), _attackStateData.AttackStanceOutTime, remainingTime);
				}
				_owner.RaiseEventStartAttackStanceOut();
				_attackBlend = false;
				_attackStanceOut = true;
			}
		}
	}

	public void ProcessAttackMiddleParry()
	{
		// Once the parry reaction passes 1 minus AttackParryPercentage, the next attack's
		// preparation crossfades in over the reaction's remaining time.
		if (!_owner.AnimationUtil.IsPlaying() || _owner.AnimationUtil.GetNormalizedTime(_owner.GetAnimPath(GetParryAnim())) > 1f - _crossFadeData.AttackParryPercentage)
		{
			// Also clears _attackMiddleParry, so this handler runs once.
			ResetParry();
			float remainingTime = _owner.AnimationUtil.GetRemainingTime(_owner.GetAnimPath(GetParryAnim()), GetParryAnimTime());
			_currentAttack++;
			_nextAttackIterpolatorData = _comboData.ComboAttacks[_currentAttack];
			_owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_nextAttackIterpolatorData.GetAnimPreparation()), _nextAttackIterpolatorData.GetPreparationTime(_attackDifficulty), remainingTime);
			if (_nextAttackIterpolatorData.GetPlayerCanParry() && _owner.PlayerController.CanHandleParry)
			{
				_parryWindowBeforeOpen = true;
				if (_currentAttack > 0)
				{
					_parryWindowStartTimer = _nextAttackIterpolatorData.GetParryWindowStart(_attackDifficulty, _comboData.ComboAttacks[_currentAttack - 1]);
				}
				else
				{
					_parryWindowStartTimer = _nextAttackIterpolatorData.GetParryWindowStart(_attackDifficulty, _comboData.ComboAttacks[_comboData.ComboAttacks.Length - 1]);
				}
				if (_nextAttackIterpolatorData.GetEnableRightHandParryFx())
				{
					_owner.EffectsController.EnemyParrySpawner = _owner.EnemyRightParrySpawner;
				}
				if (_nextAttackIterpolatorData.GetEnableLeftHandParryFx())
				{
					_owner.EffectsController.EnemyParrySpawner = _owner.EnemyLeftParrySpawner;
				}
			}
			_appliedAttackDamage = false;
			_attackBlend = false;
			_attackPreparation = true;
			_owner.RaiseEventStartAttackPreparation();
		}
	}

	public void ProcessAttackLastParry()
	{
		// One-shot: crossfades into the attack stance-out over half its length and lets stance-out
		// end the state.
		_attackLastParry = false;
		if (!string.IsNullOrEmpty(_attackStateData.AnimAttackStanceOut))
		{
			_owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_attackStateData.AnimAttackStanceOut), _attackStateData.AttackStanceOutTime, _attackStateData.AttackStanceOutTime * 0.5f);
		}
		_attackStanceOut = true;
	}

	public void ProcessAttackStanceOut()
	{
		// Waits until no animation plays. It then queues vulnerable with cause Dodge after a
		// dodge, if allowed and the player isn't vulnerable, and idle otherwise.
		if (!_owner.AnimationUtil.IsPlaying())
		{
			_attackStanceOut = false;
			if (_attackVulnerableDodge && _owner.CanEnemyGoVulnerable() && !_owner.PlayerController.IsVulnerable())
			{
				_owner.StateVulnerable.SetVulnerableCause(CombatEnums.VulnerableCause.Dodge);
				_fsm.SetNextState(_owner.StateVulnerable);
			}
			else
			{
				_fsm.SetNextState(_owner.StateIdle);
			}
		}
	}

	public void ProcessDodgeSlowdownEnemy()
	{
		// Uses real delta time, so the timer runs at normal speed while global time is slowed.
		_attackDodgeSlowdownEnemyTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
		if (_attackDodgeSlowdownEnemyTimer <= 0f)
		{
			_attackDodgeSlowdownEnemy = false;
			_owner.SetDefaultAnimUtilSpeed();
		}
	}

	public void ProcessDodgeSlowdownAll()
	{
		// When the global slowdown ends, normal speed returns but the enemy's animations keep the
		// slow rate for AttackDodgeSlowdownEnemyTime more seconds.
		_attackDodgeSlowdownAllTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
		if (_attackDodgeSlowdownAllTimer <= 0f)
		{
			_attackDodgeSlowdownAll = false;
			Time.timeScale = 1f;
			_owner.AnimationUtil.TimeScale = _attackStateData.AttackDodgeSlowdownRate;
			_attackDodgeSlowdownEnemyTimer = _attackStateData.AttackDodgeSlowdownEnemyTime;
			_attackDodgeSlowdownEnemy = true;
		}
	}

	public void ProcessParryWindowOpen()
	{
		_parryWindowDurationTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
		// The window closes by timeout and the hint starts fading out.
		if (_parryWindowDurationTimer <= 0f)
		{
			_parryWindowOpen = false;
			SetParryHintStatus(false);
		}
	}

	public void ProcessParryWindowBeforeOpen()
	{
		_parryWindowStartTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
		// The hint appears once less than 0.8 s remain before the window opens.
		if (_parryWindowStartTimer < 0.8f)
		{
			SetParryHintStatus(true);
		}
		if (_parryWindowStartTimer <= 0f)
		{
			// The window length is read from the current attack when the window opens.
			_parryWindowDurationTimer = _nextAttackIterpolatorData.GetParryWindowDuration(_attackDifficulty, null, null);
			_parryWindowBeforeOpen = false;
			_parryWindowOpen = true;
		}
	}

	public void ProcessParrySlowdown()
	{
		// The timer does not advance while time is stopped.
		if (Time.timeScale > 0f)
		{
			// On the first tick, while the timer still equals the configured time, only 0.001 s is
			// removed rather than that frame's real delta.
			if (_parrySlowdownTimer == _attackStateData.AttackParrySlowdownAllTime)
			{
				_parrySlowdownTimer -= 0.001f;
			}
			else
			{
				_parrySlowdownTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
			}
		}
		if (_parrySlowdownTimer <= 0f)
		{
			_parrySlowdown = false;
			Time.timeScale = 1f;
			// A failed parry only restores speed and the attack goes on. A success stops all
			// attack phases, starts the player's parry and switches the trails off.
			if (_parrySuccess)
			{
				_parrySuccess = false;
				_attackStart = false;
				_attackPreparation = false;
				_attackExecution = false;
				_attackOvershoot = false;
				_attackBlend = false;
				_owner.PlayerController.StartParry();
				_owner.RightWeaponTrail.DisableEffect();
				_owner.LeftWeaponTrail.DisableEffect();
				bool forceVulnerable = false;
				// In the tutorial's "Parry_Check" step, reaching the configured success count
				// triggers a stage change check.
				if (Singleton<TutorialManager>.Instance.IsEnabled)
				{
					Singleton<TutorialManager>.Instance.CurrentTutorial.OnParrySuccess();
					if (Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.Name == "Parry_Check")
					{
						int requiredParryCount = Main.Instance.Settings.GetInt("tutorial_parry_success_count").Value;
						if (Singleton<TutorialManager>.Instance.CurrentTutorial.ParryCount >= requiredParryCount)
						{
							CombatController.Instance.EnemyControllerWrapper.VerifyStageChange(true);
							forceVulnerable = false;
						}
					}
				}
				// The enemy shows a parry reaction when it can't go vulnerable, or when the player
				// is vulnerable. Otherwise it plays the parry break and queues the vulnerable
				// state with cause Parry.
				if ((!forceVulnerable && !_owner.CanEnemyGoVulnerable()) || _owner.PlayerController.IsVulnerable())
				{
					_owner.AnimationUtil.Play(_owner.GetAnimPath(GetParryAnim()), GetParryAnimTime());
					// On the last attack, stance out follows directly if the enemy could go
					// vulnerable, otherwise the last-parry handler. Earlier attacks continue
					// through the middle-parry handler.
					if (_currentAttack == _comboData.ComboAttacks.Length - 1)
					{
						if (_owner.CanEnemyGoVulnerable())
						{
							_attackStanceOut = true;
						}
						else
						{
							_attackLastParry = true;
						}
					}
					else
					{
						_attackMiddleParry = true;
					}
				}
				else
				{
					_owner.AnimationUtil.Play(_owner.GetAnimPath(_attackStateData.AnimParryBreak), GetParryAnimTime());
					_owner.StateVulnerable.SetVulnerableCause(CombatEnums.VulnerableCause.Parry);
					_fsm.SetNextState(_owner.StateVulnerable);
				}
			}
		}
	}

	public EnemyAttack GetCurrentAttackData()
	{
		EnemyAttack enemyAttack = new EnemyAttack();
		enemyAttack.AttackType = _nextAttackIterpolatorData.GetAttackType();
		// Base power depends on weak or strong, plus the enemy's additional damage. Example: weak
		// 10 plus 2 gives 12.
		if (enemyAttack.AttackType == CombatEnums.AttackType.Weak)
		{
			enemyAttack.AttackPower = _statsData.AttackPowerWeak + _owner.AdditionalDamage;
		}
		else
		{
			enemyAttack.AttackPower = _statsData.AttackPowerStrong + _owner.AdditionalDamage;
		}
		// Fighting pits add DamageMultiplier to the power. Contract fights replace it with the
		// event's damage level. Generic missions add an amount computed from the power so far.
		if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
		{
			enemyAttack.AttackPower += Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().DamageMultiplier;
		}
		else if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentMissionData.MissionType == eMissionType.ContractFight)
		{
			enemyAttack.AttackPower = Singleton<HdContractFightEventDataManager>.Instance.GetCurrentDamageLevel();
		}
		else if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentMissionData.MissionType == eMissionType.GenericMission)
		{
			enemyAttack.AttackPower += _owner.GetDifficultyGainedAttackPower(enemyAttack.AttackPower);
		}
		enemyAttack.PlayerCanBlock = _nextAttackIterpolatorData.GetPlayerCanBlock();
		enemyAttack.PlayerCanDodge = _nextAttackIterpolatorData.GetPlayerCanDodge();
		enemyAttack.PlayerCanParry = _nextAttackIterpolatorData.GetPlayerCanParry();
		enemyAttack.PlayerCanMiss = _nextAttackIterpolatorData.GetPlayerCanMiss();
		enemyAttack.AttackDir = _nextAttackIterpolatorData.GetAttackDir();
		return enemyAttack;
	}

	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		// During preparation, an attack marked as missable makes the player's hit miss.
		if (_attackPreparation && _nextAttackIterpolatorData.GetPlayerCanMiss())
		{
			return CombatEnums.AttackedResult.Miss;
		}
		// After a dodge, the enemy enters vulnerable at once and the hit is handled by that state
		// instead.
		if (_attackVulnerableDodge && _owner.CanEnemyGoVulnerable() && !_owner.PlayerController.IsVulnerable())
		{
			_owner.StateVulnerable.SetVulnerableCause(CombatEnums.VulnerableCause.Dodge);
			_fsm.SetState(_owner.StateVulnerable);
			return _owner.StateVulnerable.Attacked(playerAttack);
		}
		// With NoGrazeEnabled, the hit deals full attack power with sounds and a head flinch mixed
		// on the back node. Otherwise only the scratch power is deducted. Both add the scratch
		// combo gain.
		if (((PlayerController)_owner.PlayerController).NoGrazeEnabled)
		{
			_owner.ReduceHitPoints(playerAttack.AttackPower, playerAttack.Type, false);
			CombatController.Instance.UpdateComboStats(CombatController.Instance.CurrentComboData.ComboGainPercentageScratch);
			string headAnim = string.Empty;
			if (playerAttack.Direction == CombatEnums.Direction.Up || playerAttack.Direction == CombatEnums.Direction.UpLeft || playerAttack.Direction == CombatEnums.Direction.UpRight)
			{
				headAnim = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateScratch.AnimHeadUp;
			}
			// Head animations are mirrored: a hit from the left plays the right-side flinch and
			// the reverse.
			if (playerAttack.Direction == CombatEnums.Direction.Left)
			{
				headAnim = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateScratch.AnimHeadRight;
			}
			if (playerAttack.Direction == CombatEnums.Direction.Right)
			{
				headAnim = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateScratch.AnimHeadLeft;
			}
			if (playerAttack.Direction == CombatEnums.Direction.Down || playerAttack.Direction == CombatEnums.Direction.DownLeft || playerAttack.Direction == CombatEnums.Direction.DownRight)
			{
				headAnim = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateScratch.AnimHeadDown;
			}
			if (_owner.PlayerController.CurrentHeroData.PrimaryAttackType == CombatEnums.ComboAttackType.Club)
			{
				_owner.SoundController.OnClubDamage(_owner.EnemyData.IsMale);
			}
			else if (_owner.PlayerController.CurrentHeroData.PrimaryAttackType == CombatEnums.ComboAttackType.Knife)
			{
				_owner.SoundController.OnKnifeDamage(_owner.EnemyData.IsMale);
			}
			else if (playerAttack.Type == CombatEnums.AttackType.Strong)
			{
				_owner.SoundController.OnDamageStrong();
			}
			else
			{
				_owner.SoundController.OnDamageWeak();
			}
			if (headAnim != string.Empty && _owner.EnemyModelSpawner.GetBackNode() != null)
			{
				_owner.AnimationUtil.PlayMixing(_owner.GetAnimPath(headAnim), 0.25f, _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateScratch.TargetWeight, _owner.EnemyModelSpawner.GetBackNode().transform);
			}
		}
		else
		{
			_owner.ReduceHitPoints(playerAttack.AttackPowerScratch, playerAttack.Type, false);
			CombatController.Instance.UpdateComboStats(CombatController.Instance.CurrentComboData.ComboGainPercentageScratch);
		}
		return CombatEnums.AttackedResult.Scratch;
	}

	public override CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
	{
		// A player attack while the window is open, and before the damage lands, counts as a parry
		// attempt. Time slows either way. The outcome is applied when ProcessParrySlowdown's timer
		// ends, and only success sets _parrySuccess.
		if (_parryWindowOpen && !_appliedAttackDamage)
		{
			_parryWindowOpen = false;
			SetParryHintStatus(false, force: true);
			Time.timeScale = _attackStateData.AttackParrySlowdownRate;
			_parrySlowdownTimer = _attackStateData.AttackParrySlowdownAllTime;
			CombatController.Instance.CombatStats.UpdateMissionStat(CombatStatTracker.StatType.ParryAttempts, 1);
			if (CheckParrySuccess(playerAttack))
			{
				_parrySlowdown = true;
				_parrySuccess = true;
				CombatController.Instance.CombatStats.UpdateMissionStat(CombatStatTracker.StatType.ParrySuccess, 1);
				return CombatEnums.AttackedResult.ParrySuccess;
			}
			_parrySlowdown = true;
			CombatController.Instance.CombatStats.UpdateMissionStat(CombatStatTracker.StatType.FailedParries, 1);
			// A failure in the window is always recorded as a direction failure, because the angle
			// is the only check.
			CombatController.Instance.CombatStats.UpdateMissionStat(CombatStatTracker.StatType.FailedParryDueToDirection, 1);
			return CombatEnums.AttackedResult.ParryFail;
		}
		// An attack outside the window during preparation or execution counts as a timing failure.
		if (_attackPreparation || _attackExecution)
		{
			CombatController.Instance.CombatStats.UpdateMissionStat(CombatStatTracker.StatType.ParryAttempts, 1);
			CombatController.Instance.CombatStats.UpdateMissionStat(CombatStatTracker.StatType.FailedParries, 1);
			CombatController.Instance.CombatStats.UpdateMissionStat(CombatStatTracker.StatType.FailedParryDueToTiming, 1);
		}
		// During stance out, the player's attack hands over to the block state. A no-damage attack
		// also arms a counterattack.
		if (_attackStanceOut)
		{
			if (_nextAttackIterpolatorData.GetCausesNoDamage())
			{
				_owner.StateBlock.ActiveCounterAttack();
			}
			_fsm.SetNextState(_owner.StateBlock);
		}
		return CombatEnums.AttackedResult.None;
	}

	public bool IsExecuting()
	{
		return _attackExecution == true;
	}

	public bool IsPreperation()
	{
		return _attackPreparation == true;
	}

	public bool IsStanceOut()
	{
		return _attackStanceOut == true;
	}

	public bool IsOvershoot()
	{
		return _attackOvershoot == true;
	}

	private void ResetParry()
	{
		_attackMiddleParry = false;
		_attackLastParry = false;
		_parryWindowStartTimer = 0f;
		_parryWindowDurationTimer = 0f;
		_parryWindowBeforeOpen = false;
		_parryWindowOpen = false;
		SetParryHintStatus(false, force: true);
		_parrySlowdown = false;
		_parrySlowdownTimer = 0f;
		_parrySuccess = false;
		Time.timeScale = 1f;
	}

	private float GetInvertedAngle(CombatEnums.Direction direction)
	{
		// Degrees for the opposite of the attack direction, rising from Down at 0 through Left at
		// 90 and Up at 180 to Right at 270. Unlisted values give 0.
		switch (direction)
		{
		case CombatEnums.Direction.Up:
			return 180f;
		case CombatEnums.Direction.UpRight:
			return 225f;
		case CombatEnums.Direction.Right:
			return 270f;
		case CombatEnums.Direction.DownRight:
			return 315f;
		case CombatEnums.Direction.Down:
			return 0f;
		case CombatEnums.Direction.DownLeft:
			return 45f;
		case CombatEnums.Direction.Left:
			return 90f;
		case CombatEnums.Direction.UpLeft:
			return 135f;
		default:
			return 0f;
		}
	}

	private bool CheckParrySuccess(PlayerAttack playerAttack)
	{
		// Converts the player's angle to the same scale: a positive angle a becomes 360 - a, a
		// negative one is negated.
		float attackAngle = playerAttack.Angle;
		if (attackAngle > 0f)
		{
			attackAngle = 360f - attackAngle;
		}
		else
		{
			attackAngle = 0f - attackAngle;
		}
		float parryAngleTolerance = playerAttack.ParryAngleTolerance;
		CombatEnums.Direction attackDir = _nextAttackIterpolatorData.GetAttackDir();
		float invertedAngle = GetInvertedAngle(attackDir);
		// Takes the shorter way round the circle. Example: attack Right gives 270; player angle 80
		// becomes 280, a difference of 10, so a tolerance of 20 succeeds. Inverted 0 against 350
		// gives 350, folded to 10.
		float angleDifference = Mathf.Abs(invertedAngle - attackAngle);
		if (angleDifference > 180f)
		{
			angleDifference = 360f - angleDifference;
		}
		if (angleDifference <= parryAngleTolerance)
		{
			return true;
		}
		return false;
	}

	private string GetParryAnim()
	{
		string parryAnim = string.Empty;
		// Priority: the attack's own parry animation, then the parry break when the enemy can go
		// vulnerable. Otherwise the table is chosen by attack type and direction.
		if (_nextAttackIterpolatorData.GetAnimParry() != string.Empty)
		{
			parryAnim = _nextAttackIterpolatorData.GetAnimParry();
		}
		else if (_owner.CanEnemyGoVulnerable())
		{
			parryAnim = _attackStateData.AnimParryBreak;
		}
		else
		{
			if (_nextAttackIterpolatorData.GetAttackType() == CombatEnums.AttackType.Weak)
			{
				switch (_nextAttackIterpolatorData.GetAttackDir())
				{
				case CombatEnums.Direction.Up:
					parryAnim = _attackStateData.AnimParryWeakUp;
					break;
				case CombatEnums.Direction.UpRight:
					parryAnim = _attackStateData.AnimParryWeakUpRight;
					break;
				case CombatEnums.Direction.Right:
					parryAnim = _attackStateData.AnimParryWeakRight;
					break;
				case CombatEnums.Direction.DownRight:
					parryAnim = _attackStateData.AnimParryWeakDownRight;
					break;
				case CombatEnums.Direction.Down:
					parryAnim = _attackStateData.AnimParryWeakDown;
					break;
				case CombatEnums.Direction.DownLeft:
					parryAnim = _attackStateData.AnimParryWeakDownLeft;
					break;
				case CombatEnums.Direction.Left:
					parryAnim = _attackStateData.AnimParryWeakLeft;
					break;
				case CombatEnums.Direction.UpLeft:
					parryAnim = _attackStateData.AnimParryWeakUpLeft;
					break;
				}
			}
			if (_nextAttackIterpolatorData.GetAttackType() == CombatEnums.AttackType.Strong)
			{
				switch (_nextAttackIterpolatorData.GetAttackDir())
				{
				case CombatEnums.Direction.Up:
					parryAnim = _attackStateData.AnimParryStrongUp;
					break;
				case CombatEnums.Direction.UpRight:
					parryAnim = _attackStateData.AnimParryStrongUpRight;
					break;
				case CombatEnums.Direction.Right:
					parryAnim = _attackStateData.AnimParryStrongRight;
					break;
				case CombatEnums.Direction.DownRight:
					parryAnim = _attackStateData.AnimParryStrongDownRight;
					break;
				case CombatEnums.Direction.Down:
					parryAnim = _attackStateData.AnimParryStrongDown;
					break;
				case CombatEnums.Direction.DownLeft:
					parryAnim = _attackStateData.AnimParryStrongDownLeft;
					break;
				case CombatEnums.Direction.Left:
					parryAnim = _attackStateData.AnimParryStrongLeft;
					break;
				case CombatEnums.Direction.UpLeft:
					parryAnim = _attackStateData.AnimParryStrongUpLeft;
					break;
				}
			}
		}
		// An empty result is logged and still returned.
		if (parryAnim == string.Empty)
		{
			Debug.LogError("EnemyStateAttack - Missing parry animation.");
		}
		return parryAnim;
	}

	private float GetParryAnimTime()
	{
		// The attack's own parry time goes with its own parry animation. Otherwise the last or
		// middle parry time is used, depending on the attack's place in the combo.
		if (!string.IsNullOrEmpty(_nextAttackIterpolatorData.GetAnimParry()))
		{
			return _nextAttackIterpolatorData.GetParryTime();
		}
		if (_currentAttack == _comboData.ComboAttacks.Length - 1)
		{
			return _attackStateData.AnimLastParryTime;
		}
		return _attackStateData.AnimMiddleParryTime;
	}

	private bool IsWeaponRightEquipped()
	{
		// A weapon counts as equipped when its model instance and renderer both exist.
		return _owner.EnemyModelSpawner.ModelRightHandInstance != null && _owner.EnemyModelSpawner.ModelRightHandInstance.renderer != null;
	}

	private bool IsWeaponLeftEquipped()
	{
		return _owner.EnemyModelSpawner.ModelLeftHandInstance != null && _owner.EnemyModelSpawner.ModelLeftHandInstance.renderer != null;
	}

	public void ClearDamageTexture()
	{
		// Reloads the attack data when it has been cleared, for calls outside the state.
		if (_attackStateData == null)
		{
			_attackStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateAttack;
		}
		// Puts the clean texture on the weapons; the left hand only for dual-weapon styles. The
		// blood flags are left unchanged.
		if (IsWeaponRightEquipped())
		{
			_owner.EnemyModelSpawner.ModelRightHandInstance.renderer.material.TrySetTexture("_DecalMap", _attackStateData.BloodTexture0);
		}
		if (IsWeaponLeftEquipped() && CombatEnums.IsDualWeaponKind(_owner.EnemyDataWrapper.FightStyle))
		{
			_owner.EnemyModelSpawner.ModelLeftHandInstance.renderer.material.TrySetTexture("_DecalMap", _attackStateData.BloodTexture0);
		}
	}

	public void ReEvalDamageTexture()
	{
		// Nothing is drawn when the platform has violence turned off.
		if (!Singleton<HdPlatform>.Instance.ViolenceEnabled)
		{
			return;
		}
		if (_attackStateData == null)
		{
			_attackStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateAttack;
		}
		// Reapplies the bloody texture to each hand already marked, without the equipped check.
		if (_weaponBloodRight)
		{
			_owner.EnemyModelSpawner.ModelRightHandInstance.renderer.material.TrySetTexture("_DecalMap", _attackStateData.BloodTexture1);
		}
		if (_weaponBloodLeft && CombatEnums.IsDualWeaponKind(_owner.EnemyDataWrapper.FightStyle))
		{
			_owner.EnemyModelSpawner.ModelLeftHandInstance.renderer.material.TrySetTexture("_DecalMap", _attackStateData.BloodTexture1);
		}
	}

	public void SetDamageTexture()
	{
		if (!Singleton<HdPlatform>.Instance.ViolenceEnabled)
		{
			return;
		}
		if (_attackStateData == null)
		{
			_attackStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateAttack;
		}
		// Each hand gets blood once, and only if its trail is enabled for the current attack and a
		// weapon is equipped.
		if (!_weaponBloodRight && _nextAttackIterpolatorData.GetEnableRightTrailFx() && IsWeaponRightEquipped())
		{
			_weaponBloodRight = true;
			_owner.EnemyModelSpawner.ModelRightHandInstance.renderer.material.TrySetTexture("_DecalMap", _attackStateData.BloodTexture1);
		}
		if (!_weaponBloodLeft && CombatEnums.IsDualWeaponKind(_owner.EnemyDataWrapper.FightStyle) && _nextAttackIterpolatorData.GetEnableLeftTrailFx() && IsWeaponLeftEquipped())
		{
			_weaponBloodLeft = true;
			_owner.EnemyModelSpawner.ModelLeftHandInstance.renderer.material.TrySetTexture("_DecalMap", _attackStateData.BloodTexture1);
		}
	}
}
