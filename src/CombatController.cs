/*
 * Coordinates one battle between a single PlayerController and a list of EnemyControllers, and
 * holds the fight's clock, combo meter and several flags (pause, revive offered, time-out, pending
 * enemy death) in one place. The characters, the input controller and the UI call its public
 * methods when hits, parries, dodges, tags, combos and finishing moves happen. It passes those
 * changes on to Hud listeners through Action fields, which listeners join and leave with the
 * Add/Remove pairs at the end. Endings store a wait in mStateTimer, and UpdateEnding counts that
 * wait down before it acts. Combo phases change Time.timeScale; the combo's end, ResetFight,
 * FinishCombat, QuitBattle and Destroy set it back to 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Runs one battle. FightScene creates it (Instance is set from then until Destroy, and is null
// outside a fight) and calls Init once the fight's data has loaded, then Update every frame.
// Init builds the player side (one PlayerController that tags between the selected heroes), the
// enemy side (an EnemyController per enemy of the battle, in order), the effects, text feedback,
// sound, stats and the fight clock. Update runs the states: Loading (models) -> Cinematics (intro
// of both sides, skippable) -> Prepare (the CombatPrepareUI until its Fight button calls
// CombatStart) -> Fight (timer, combo meter, tags; a dead enemy brings the next one) -> Victory or
// Defeat (with the second-chance revive) -> Result (rewards and the result screens).
public class CombatController
{
	/// <summary>
	/// Finished is set by QuitBattle and by ProceedToNextFightingPitStage. SecondChance, Victory
	/// and Defeat each hold a wait in mStateTimer that UpdateEnding counts down before it acts.
	/// </summary>
	public enum eCombatState
	{
		Loading,
		Cinematics,
		Prepare,
		Fight,
		SecondChance,
		Victory,
		Defeat,
		Result,
		Finished,
	}

	public delegate void OnCombatStart();
	/// <summary>
	/// heroWon is false both for a lost battle and for QuitBattle.
	/// </summary>
	public delegate void OnCombatEnd(bool heroWon);
	/// <summary>
	/// Raised by OnEnemyDied with the dying enemy's id and the current extra stats object, before
	/// any finishing move or combo plays the death.
	/// </summary>
	public delegate void OnEnemyGotKilled(string enemyId, ExtraStatsRegardingCombat combatStats);
	public delegate void OnPlayerVictory(string playerName, ExtraStatsRegardingCombat combatStats);

	/// <summary>
	/// Upper bound of mComboValue. UpdateComboStats clamps to 0..100 and IsComboFull compares
	/// against it, so TutorialFillComboBar(0.5f) leaves the meter at 50.
	/// </summary>
	private const float kComboFull = 100f;
	/// <summary>
	/// When this many seconds or fewer are left, each whole-second step of the battle clock plays a
	/// tick sound.
	/// </summary>
	private const float kTimerWarning = 10f;
	/// <summary>
	/// Camera jolt strengths: landed and blocked hits use the smaller one, a parry uses the larger
	/// one.
	/// </summary>
	private const float kHitJolt = 0.05f;
	private const float kParryJolt = 0.1f;

	/// <summary>
	/// Set by the constructor. Destroy clears it only while it still points at this object, so a
	/// newer instance is never cleared by an older one.
	/// </summary>
	private static CombatController msInstance;

	/// <summary>
	/// Public hooks. Each one is null-checked before it is raised, so having no listener is fine.
	/// </summary>
	public OnCombatStart onCombatStart;
	public OnCombatEnd onCombatEnd;
	public OnEnemyGotKilled onEnemyGotKilled;
	public OnPlayerVictory onPlayerVictory;

	/// <summary>
	/// Hud callbacks, filled through the Add/Remove methods. Every raise checks for null first, so
	/// any of them may stay empty.
	/// </summary>
	private Action<bool> mPlayerHealthBarVisible;
	private Action<bool> mEnemyHealthBarVisible;
	private Action<bool> mHudVisible;
	private Action mPlayerChangeStart;
	private Action<bool> mUpdateTagButton;
	private Action mPlayerChanged;
	private Action<EnemyData> mEnemyChanged;
	private Action<bool, bool, Hud.CinematicsBarAnimFinished> mCinematicsHudVisible;
	private Action mStaminaAndHealthResetForPlayer;
	private Action mStaminaAndHealthResetForEnemy;
	private Action<float, float, float> mPlayerFightStaminaChanged;
	private Action<int, float> mEnemyFightStaminaChanged;
	private Action<bool> mEnemyComboActive;
	private Action<bool> mDodgeButtonVisible;
	private Action<float> mComboStatChange;
	private Action mOnSuccessfulComboStage;
	private Action mOnSuccessfulComboCompletion;
	private Action<int, float> mEnemyHealthChanged;
	private Action<int, float> mPlayerHealthChanged;

	private PlayerClientProfile mProfile;
	private BattleData mBattleData;
	private FightScene mFightScene;
	private eCombatState mState;
	private CombatTime mCombatTime;
	private CombatStatTracker mCombatStats;
	private ExtraStatsRegardingCombat mExtraStats;
	private GeneralEffectsController mGeneralEffects;
	private TextFeedbackCombatController mTextFeedback;
	private CombatPositionData mCombatPosition;
	private PlayerController mPlayerController;
	private GameObject mPlayerObject;
	private List<EnemyController> mEnemies;
	/// <summary>
	/// Index in mEnemies of the enemy on stage. EnemyControllerWrapper, the Hud's enemy index and
	/// the shadows all read it.
	/// </summary>
	private int mCurrentEnemy;
	/// <summary>
	/// Loaded asynchronously from the constructor. CreateEnemies gives it to each enemy's sound
	/// controller only if it has already arrived.
	/// </summary>
	private TextAsset mAudioEvents;
	private ComboData mCurrentComboData;

	/// <summary>
	/// Update does nothing until Init has run.
	/// </summary>
	private bool mInitialized;
	private bool mUnlimitedTime;
	private bool mImmortalEnemies;
	private bool mSkipCinematics;
	private bool mSkipPrepareUI;
	private bool mCombatStarted;
	private bool mCinematicsSkipped;
	private bool mPlayerCinematicsDone;
	private bool mEnemyCinematicsDone;
	private bool mControllersPaused;
	private bool mGamePaused;
	private bool mIsPlayerRevived;
	/// <summary>
	/// Set only by TryChangingPlayer for a change that is not forced, and cleared when
	/// RunPlayerChangedEvent ends the tag.
	/// </summary>
	private bool mTagQueued;
	/// <summary>
	/// Set by OnTimeOut and cleared by GiveMoreTimeAndHealth and ResetFight. FinishCombat uses it
	/// to mark a loss caused by the clock.
	/// </summary>
	private bool mTimedOut;
	/// <summary>
	/// Allows one second chance per battle: the next loss goes straight to the final death
	/// animation.
	/// </summary>
	private bool mReviveOffered;
	/// <summary>
	/// Set when an enemy dies and cleared by BringNextEnemy. While it is set, OnIdleEnded does not
	/// release the enemy, and the finishing move's or combo's end decides whether to bring the next
	/// enemy.
	/// </summary>
	private bool mEnemyDeathPending;
	/// <summary>
	/// Seconds left in the battle. ResetFight and GiveMoreTimeAndHealth set it to the battle's
	/// TotalMissionTime.
	/// </summary>
	private float mCombatTimer;
	private float mComboValue;
	/// <summary>
	/// Wait in seconds before the current ending state acts. At zero or below, UpdateEnding does
	/// nothing.
	/// </summary>
	private float mStateTimer;
	/// <summary>
	/// This class only ever sets it to 0; any other value comes through the public setter.
	/// </summary>
	private uint mEnemyTeamSize;

	/// <summary>
	/// Instance points here from construction, before Init runs, and the audio events start loading
	/// now so they may be ready by the time CreateEnemies runs.
	/// </summary>
	public CombatController()
	{
		msInstance = this;
		mState = eCombatState.Loading;
		mCombatTime = new CombatTime();
		mCombatStats = new CombatStatTracker();
		mExtraStats = new ExtraStatsRegardingCombat();
		mEnemies = new List<EnemyController>();
		// The callback only stores the asset, so enemies created before it arrives get no audio
		// events.
		BundleManager.Instance.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/AudioEvents.xml"), OnAudioEventsLoaded, BundleJob.AssetType.Config);
	}

	private void OnAudioEventsLoaded(object data, string assetPath, string assetID)
	{
		mAudioEvents = data as TextAsset;
	}

	#region Properties

	/// <summary>
	/// Null before the first CombatController is built and after Destroy.
	/// </summary>
	public static CombatController Instance
	{
		get { return msInstance; }
	}

	public PlayerController PlayerControllerWrapper
	{
		get { return mPlayerController; }
	}

	public EnemyController EnemyControllerWrapper
	{
		// Null while the list is empty, for example between DestroyEnemies and CreateEnemies
		// during a fighting pit stage change.
		get { return mEnemies.Count > 0 ? mEnemies[mCurrentEnemy] : null; }
	}

	public EnemyData CurrentEnemyData
	{
		get { return EnemyControllerWrapper != null ? EnemyControllerWrapper.EnemyData : null; }
	}

	public int CurrentEnemyTag
	{
		get { return mCurrentEnemy; }
	}

	public InputController InputControllerWrapper
	{
		get { return mFightScene != null ? mFightScene.InputController : null; }
	}

	public TextFeedbackCombatController TextFeedbackCombatControllerWrapper
	{
		get { return mTextFeedback; }
	}

	public GeneralEffectsController GeneralEffectsController
	{
		get { return mGeneralEffects; }
	}

	public GameplaySoundController GameplaySounds
	{
		get { return Main.Instance.PreLoadedSounds.GameplaySounds; }
	}

	public CombatStatTracker CombatStats
	{
		get { return mCombatStats; }
	}

	public ExtraStatsRegardingCombat CombatExtraStats
	{
		get { return mExtraStats; }
	}

	public ComboData CurrentComboData
	{
		get { return mCurrentComboData; }
	}

	public CombatPositionData CombatPositionData
	{
		get { return mCombatPosition; }
	}

	public Transform CombatTransform
	{
		// Valid only after Init has set mCombatPosition.
		get { return mCombatPosition.transform; }
	}

	public Transform PlayerTransform
	{
		get { return mPlayerObject.transform; }
	}

	public eCombatState CombatState
	{
		get { return mState; }
	}

	public uint EnemyTeamSize
	{
		get { return mEnemyTeamSize; }
		set { mEnemyTeamSize = value; }
	}

	public bool CombatStarted
	{
		get { return mCombatStarted; }
	}

	public bool CinematicsSkipped
	{
		get { return mCinematicsSkipped; }
	}

	public bool CharacterControllersPaused
	{
		get { return mControllersPaused; }
	}

	public bool IsPlayerRevived
	{
		get { return mIsPlayerRevived; }
		set { mIsPlayerRevived = value; }
	}

	// True while the running tag was asked for with a tag button; the hero then waits the
	// player_change_timer before the next one.
	public bool IsTagQueued
	{
		get { return mTagQueued; }
	}

	// Seconds left in the battle.
	public float CombatTimer
	{
		get { return mCombatTimer; }
	}

	#endregion

	#region Setup

	// skipCinematics: go straight to the prepare screen; skipPrepareUI: start the fight once the
	// cinematics end; unlimitedTime: the battle clock does not run; immortalEnemies: hits do no
	// damage to the enemies.
	public void Init(PlayerClientProfile profile, BattleData battle, bool skipCinematics, bool skipPrepareUI, bool unlimitedTime, bool immortalEnemies)
	{
		// Init must run while the current game mode is the FightScene. Otherwise the cast below
		// gives null, and the combo lookup dereferences it.
		mProfile = profile;
		mBattleData = battle;
		mFightScene = Main.Instance.CurrentGameMode as FightScene;
		mSkipCinematics = skipCinematics;
		mSkipPrepareUI = skipPrepareUI;
		mUnlimitedTime = unlimitedTime;
		mImmortalEnemies = immortalEnemies;
		// The player's combo data is looked up by the battle's combo list id.
		mCurrentComboData = mFightScene.ComboDataManager.GetDataById(battle.PlayerComboList);

		mCombatPosition = Main.Instance.LoadedSceneData.GetCombatPositionDataByName();
		// The effects object is created from a Resources prefab; Destroy removes it.
		GameObject effects = UnityEngine.Object.Instantiate(Resources.Load("Core/Prefabs/FightScene/GeneralEffects")) as GameObject;
		mGeneralEffects = effects.GetComponent<GeneralEffectsController>();
		mTextFeedback = new TextFeedbackCombatController();
		// An empty object under the combat transform that carries the player. The effects and
		// shadows use its transform, and Destroy removes it.
		mPlayerObject = new GameObject();
		mPlayerObject.transform.parent = CombatTransform;
		mPlayerController = new PlayerController(mPlayerObject);
		// The pause input calls PauseGame and the skip input calls SkipCinematics.
		InputControllerWrapper.SetPlayerInterface(mPlayerController);
		InputControllerWrapper.registerPauseEvent(PauseGame);
		InputControllerWrapper.registerSkipStageEvent(SkipCinematics);

		// The enemies hold the player controller, and the player controller the first enemy.
		CreateEnemies();
		// Needs at least one enemy in the fight scene's list, because mEnemies[0] is the one the
		// hero faces first.
		mPlayerController.Init(mEnemies[0], profile, mCombatTime, CombatTransform);
		mPlayerController.InitStateMachine();
		mPlayerController.SoundController = Main.Instance.PreLoadedSounds.GetPlayerSoundController();
		mPlayerController.Setup();
		// Only Init registers the player's events. The player controller stays for the whole
		// battle, so these handlers last through restarts and fighting pit stages.
		RegisterPlayerEvents();
		// Runs after CreateEnemies, because it copies the number of enemies into the extra stats.
		ResetFight();
		// Update now waits in Loading until every enemy model is in.
		mState = eCombatState.Loading;
		mInitialized = true;
	}

	/// <summary>
	/// Builds one EnemyController per entry of the fight scene's enemy list, in list order, each on
	/// its own object under the combat transform. The position in the list becomes the index that
	/// the Hud's enemy callbacks receive.
	/// </summary>
	private void CreateEnemies()
	{
		EnemyData[] enemyData = mFightScene.EnemyDataList;
		for (int i = 0; i < enemyData.Length; i++)
		{
			GameObject enemyObject = new GameObject();
			enemyObject.transform.parent = CombatTransform;
			EnemyController enemy = new EnemyController(enemyObject);
			enemy.SoundController = new EnemySoundController();
			if (mAudioEvents != null)
			{
				// The asset's own name is passed with an empty id.
				enemy.SoundController.OnDataLoaded(mAudioEvents, mAudioEvents.name, string.Empty);
			}
			enemy.Init(mPlayerController, enemyData[i], mCombatTime, CombatTransform);
			mEnemies.Add(enemy);
		}
		// Starts at the first enemy. The same reset happens for every new fighting pit stage.
		mCurrentEnemy = 0;
		mEnemyTeamSize = 0;
	}

	// The enemies join once their models are in: state machine, sounds, events; only the first
	// stays on stage.
	private bool EnemiesLoaded()
	{
		// An empty list passes this check.
		foreach (EnemyController enemy in mEnemies)
		{
			// The model calls back once all its parts are in; the animation helper is set then.
			if (enemy.AnimationUtil == null)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Runs once, from the Loading state, after every model has loaded. It starts each enemy, wires
	/// its sounds and events, applies the immortal flag and hides every enemy except the current
	/// one.
	/// </summary>
	private void StartEnemies()
	{
		for (int i = 0; i < mEnemies.Count; i++)
		{
			EnemyController enemy = mEnemies[i];
			enemy.PostLoadStart();
			if (enemy.EnemyData.EnemyFightStyle.EnemySounds != null)
			{
				enemy.SetupSoundController();
			}
			// The handlers capture i, so the Hud hears about each enemy's health and stamina under
			// that enemy's slot.
			RegisterEnemyEvents(enemy, i);
			enemy.EnemyImmortal = mImmortalEnemies;
			if (i != mCurrentEnemy)
			{
				enemy.HideEnemy();
			}
		}
		// Tags the player onto the current enemy and refreshes the Hud for it.
		SetCurrentEnemy(mCurrentEnemy);
	}

	// The fight's own counters; the heroes' health and stamina are reset by the PlayerController.
	private void ResetFight()
	{
		// Clears the fight's flags, clock, stats and combo meter. Init, RestartFromResult and the
		// fighting pit's next stage all call it.
		mCombatStarted = false;
		mCinematicsSkipped = false;
		mPlayerCinematicsDone = false;
		mEnemyCinematicsDone = false;
		mControllersPaused = false;
		mGamePaused = false;
		mIsPlayerRevived = false;
		mReviveOffered = false;
		mTimedOut = false;
		mTagQueued = false;
		mEnemyDeathPending = false;
		mCombatTime.Paused = false;
		mCombatTimer = mBattleData.TotalMissionTime;
		mCombatStats.Reset();
		// A new object is made rather than the old one cleared, so CombatExtraStats returns a
		// different object after every reset.
		mExtraStats = new ExtraStatsRegardingCombat();
		mExtraStats.HeroTeamSize = mProfile.PlayerManager.SelectedPlayerCount;
		mExtraStats.EnemyTeamSize = mEnemies.Count;
		mComboValue = 0f;
		// Undoes any combo slow-down still in force.
		Time.timeScale = 1f;
	}

	private void RegisterPlayerEvents()
	{
		PlayerController pc = mPlayerController;
		pc.EventHitPointsChanged += PlayerHitPointsChanged;
		pc.EventFightStaminaChangedHandler += OnPlayerStaminaChanged;
		pc.EventCinematicsFinished += OnCinematicsFinished;
		pc.EventPlayerDied += OnPlayerDied;
		pc.EventLost += OnPlayerLost;
		pc.EventPlayerCountDownFinished += OnPlayerCountDownFinished;
		pc.EventVictory += OnPlayerVictoryStarted;
		pc.EventSetGuiVisible += SetGuiVisible;
		pc.EventSetDodgeVisible += OnDodgeVisible;
		pc.StateRecoverFromDead.EventNotifySecondChanceEnd += OnPlayerReviveEnded;

		TextFeedbackCombatController tf = mTextFeedback;
		pc.EventRegularBlockSuccessful += tf.RegularBlockSuccessful;
		pc.EventRegularBlockFailed += tf.RegularBlockFail;
		pc.EventLastAttackBlockFailed += tf.LastBlockFail;
		pc.EventRegularDodgeSuccessful += tf.DodgeSuccessful;
		pc.EventRegularDodgeFailed += tf.DodgeFail;
		pc.EventLastAttackDodgeFailed += tf.DodgeLastFail;
		pc.EventRegularParrySuccessful += tf.ParrySuccessful;
		pc.EventRegularParryFailed += tf.ParryFail;
		pc.EventLastAttackParryFailed += tf.ParryLastFail;
		pc.EventScratch += tf.Scratch;
		pc.EventRegularAttack += tf.Attack;
		pc.EventLastAttack += tf.LastAttack;
		pc.EventAttackMissed += tf.AttackMissed;
		pc.EventAttackBlocked += tf.AttackBlocked;
		pc.EventEnemyVulnerable += tf.EnemyEnterVulnerable;
		pc.EventOutOfStamina += tf.OutOfStamina;
		pc.EventFullHealthWarning += tf.FullHealthWarning;
	}

	private void RegisterEnemyEvents(EnemyController enemy, int index)
	{
		// Only the amount reaches the Hud, paired with the enemy's index; the current and total
		// values are dropped.
		enemy.EventHitPointsChanged += (current, total, amount, attack) => RaiseEnemyHealthChanged(index, amount);
		enemy.EventStaminaChanged += amount =>
		{
			if (mEnemyFightStaminaChanged != null)
			{
				mEnemyFightStaminaChanged(index, amount);
			}
		};
		enemy.EventCinematicsFinished += OnCinematicsFinished;
		enemy.EventPreFightCinematics += OnPreFightCinematics;
		enemy.EventEnemyDied += OnEnemyDied;
		enemy.EventLastAttackStart += mTextFeedback.LastEnemyAttack;
		enemy.EventComboStart += mTextFeedback.ComboAttackStart;
		enemy.EventComboSwipe += mTextFeedback.ComboAttackSwipe;
		enemy.EventComboLost += mTextFeedback.ComboAttackLost;
		enemy.StateSecondChance.EventNotifySecondChanceEnd += OnEnemySecondChanceEnded;
	}

	/// <summary>
	/// The order is: tag the player onto the enemy, place the effects between the two transforms,
	/// tell the Hud about the new enemy, reset its bars, then raise a health change.
	/// </summary>
	private void SetCurrentEnemy(int index)
	{
		mCurrentEnemy = index;
		EnemyController enemy = mEnemies[index];
		mPlayerController.EnemyTagged(enemy, enemy.GetEnemyFightStyle());
		mGeneralEffects.SetCharactersPosition(mPlayerObject.transform, enemy.GetEnemyTransform());
		if (mEnemyChanged != null)
		{
			mEnemyChanged(enemy.EnemyData);
		}
		if (mStaminaAndHealthResetForEnemy != null)
		{
			mStaminaAndHealthResetForEnemy();
		}
		// Raised with an amount of 0, so Hud listeners get the new index without any change in
		// health.
		RaiseEnemyHealthChanged(index, 0f);
	}

	#endregion

	#region Frame

	public void Update(float deltaTime)
	{
		if (!mInitialized)
		{
			return;
		}
		// The combat time advances every frame after Init, Loading included.
		mCombatTime.Update(deltaTime);
		switch (mState)
		{
			case eCombatState.Loading:
				// Once the models are in, the enemies start and the cinematics begin in that same
				// frame. This frame still returns before the characters update.
				if (EnemiesLoaded())
				{
					StartEnemies();
					StartCinematics();
				}
				return;
			case eCombatState.Fight:
				UpdateFight();
				break;
			case eCombatState.SecondChance:
			case eCombatState.Victory:
			case eCombatState.Defeat:
				UpdateEnding();
				break;
		}

		// Characters stop updating once the result is up or the battle is finished. During the
		// cinematics, the prepare screen and the endings they keep updating.
		if (mState == eCombatState.Result || mState == eCombatState.Finished || mState == eCombatState.Loading)
		{
			return;
		}
		mPlayerController.Update();
		foreach (EnemyController enemy in mEnemies)
		{
			enemy.Update();
		}
	}

	private void UpdateFight()
	{
		// The clock stops while the controllers or the game are paused, with unlimited time,
		// during tutorial steps that ignore time, and once it reaches zero.
		if (mControllersPaused || mGamePaused)
		{
			return;
		}
		if (mUnlimitedTime)
		{
			return;
		}
		bool tutorialWithoutTime = Singleton<TutorialManager>.Instance.IsEnabled && Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.IgnoreTime;
		if (tutorialWithoutTime || mCombatTimer <= 0f)
		{
			return;
		}
		// Example: with 10.3 s left and a 0.4 s step, the rounded-up value goes from 11 to 10 and
		// 9.9 <= 10, so a tick plays. From 10.6 to 10.2 it stays at 11, so nothing plays.
		int before = Mathf.CeilToInt(mCombatTimer);
		// Clamped at zero, so OnTimeOut fires once: later frames stop at the check above.
		mCombatTimer = Mathf.Max(0f, mCombatTimer - mCombatTime.DeltaTime);
		if (Mathf.CeilToInt(mCombatTimer) != before && mCombatTimer <= kTimerWarning)
		{
			GameplaySounds.OnTimerTick();
		}
		if (mCombatTimer <= 0f)
		{
			OnTimeOut();
		}
	}

	private void UpdateEnding()
	{
		// The action below fires only in the frame where the wait crosses zero. After that, the
		// value stays at or below zero and nothing repeats.
		if (mStateTimer <= 0f)
		{
			return;
		}
		// Counted with the combat time's RealDeltaTime, not the DeltaTime that drives the fight
		// clock.
		mStateTimer -= mCombatTime.RealDeltaTime;
		if (mStateTimer > 0f)
		{
			return;
		}
		switch (mState)
		{
			case eCombatState.SecondChance:
				// Opens the revive panel with false; OnTimeOut opens it with true.
				Main.Instance.GamePlayUIManager.InitializeRevivePanel(false);
				break;
			case eCombatState.Victory:
				FinishCombat(true);
				break;
			case eCombatState.Defeat:
				FinishCombat(false);
				break;
		}
	}

	#endregion

	#region Cinematics and start

	private void StartCinematics()
	{
		mState = eCombatState.Cinematics;
		mPlayerCinematicsDone = false;
		mEnemyCinematicsDone = false;
		SetGuiVisible(false);
		// The intro never starts. Both sides are finished at once, and the flow moves on to the
		// prepare screen or straight into the fight.
		if (mSkipCinematics)
		{
			mCinematicsSkipped = true;
			mPlayerController.FinishCinematics(true, false, false);
			EnemyControllerWrapper.FinishCinematics(true, false, false);
			OnCinematicsEnded();
			return;
		}
		// Shows the cinema bars and the skip button, with the hud hidden.
		SetCinematicsGui(true, true, false, null);
		mPlayerController.StartCinematics();
		EnemyControllerWrapper.StartCinematics();
	}

	private void SkipCinematics()
	{
		// Skip input outside the cinematics is ignored, so pressing it later does not move the
		// flow.
		if (mState != eCombatState.Cinematics)
		{
			return;
		}
		mCinematicsSkipped = true;
		// These flags differ from those of the automatic skip in StartCinematics.
		mPlayerController.FinishCinematics(true, true, true);
		EnemyControllerWrapper.FinishCinematics(true, true, true);
		OnCinematicsEnded();
	}

	private void OnCinematicsFinished(CombatEnums.Character character)
	{
		// Finish events that come after a skip find the state already past Cinematics and are
		// ignored.
		if (mState != eCombatState.Cinematics)
		{
			return;
		}
		if (character == CombatEnums.Character.Player)
		{
			mPlayerCinematicsDone = true;
		}
		else
		{
			mEnemyCinematicsDone = true;
		}
		// The sides may finish in either order; the prepare step waits for both.
		if (mPlayerCinematicsDone && mEnemyCinematicsDone)
		{
			OnCinematicsEnded();
		}
	}

	private void OnCinematicsEnded()
	{
		mState = eCombatState.Prepare;
		// The bars stay up and the skip button goes.
		SetCinematicsGui(true, false, false, null);
		if (mSkipPrepareUI)
		{
			CombatStart();
		}
		else
		{
			mFightScene.CombatPrepareUI.Show();
		}
	}

	// The Fight button of the prepare screen: both sides leave their cinematics and the clock runs.
	public void CombatStart()
	{
		// Any further press after the first one finds the state already at Fight and does nothing.
		if (mState != eCombatState.Prepare)
		{
			return;
		}
		mState = eCombatState.Fight;
		mCombatStarted = true;
		GameplaySounds.OnFightButtonPress();
		SetCinematicsGui(false, false, true, null);
		// Both sides learn whether the intro was skipped.
		mPlayerController.FinishCinematics(false, mCinematicsSkipped, true);
		EnemyControllerWrapper.FinishCinematics(false, mCinematicsSkipped, true);
		// Only the enemy on stage is told the fight has started.
		EnemyControllerWrapper.CombatStarted();
		if (mUpdateTagButton != null)
		{
			mUpdateTagButton(true);
		}
		AnalyticsEvents.MissionStarted();
		if (onCombatStart != null)
		{
			onCombatStart();
		}
	}

	private void OnPreFightCinematics(GameObject cameraPath, bool blend, uint enemyId)
	{
		FollowCameraPath(cameraPath, blend);
	}

	private void FollowCameraPath(GameObject cameraPath, bool blend)
	{
		CameraController camera = Main.Instance.CameraController;
		// With no camera or no path, the camera stays as it is.
		if (camera == null || cameraPath == null)
		{
			return;
		}
		if (blend)
		{
			camera.BlendIntoCameraPath(cameraPath, CombatTransform);
		}
		else
		{
			camera.StartCameraPath(cameraPath, CombatTransform);
		}
	}

	public void OnIdleEnded()
	{
		// While an enemy's death is pending, the enemy on stage is not released to attack.
		if (mEnemyDeathPending)
		{
			return;
		}
		ExitIdleToAttack(true);
	}

	public void ExitIdleToAttack(bool canExit)
	{
		// Acts only on the enemy on stage.
		if (EnemyControllerWrapper != null)
		{
			EnemyControllerWrapper.CanExitIdleToAttack = canExit;
		}
	}

	public bool IsCombatInProgress()
	{
		// False during SecondChance, Victory and Defeat, so tag buttons and the automatic pause on
		// app pause do nothing then.
		return mCombatStarted && mState == eCombatState.Fight;
	}

	public bool IsTutorialVictoryAnimationInProgress()
	{
		return Singleton<TutorialManager>.Instance.IsEnabled && mState == eCombatState.Victory;
	}

	#endregion

	#region Enemies

	public EnemyController GetEnemyControllerByIndex(int index)
	{
		return mEnemies[index];
	}

	// Asked once an enemy has fallen: no enemy is still standing. The next enemy may already have been brought in
	// (a combo's end brings it before the player's combo state asks), so the current index is not what counts.
	public bool IsLastEnemy()
	{
		// Example: with three enemies where only the third is still alive, this returns false
		// whichever index is current.
		for (int i = 0; i < mEnemies.Count; i++)
		{
			if (mEnemies[i].IsEnemyAlive())
			{
				return false;
			}
		}
		return true;
	}

	private void OnEnemyDied(bool fromDebugMenu)
	{
		// The enemy on stage at this moment is treated as the one that died.
		EnemyController enemy = EnemyControllerWrapper;
		mEnemyDeathPending = true;
		// The player hears of the death before the outside hook and before any finishing move
		// starts.
		mPlayerController.EnemyDied();
		if (onEnemyGotKilled != null)
		{
			onEnemyGotKilled(enemy.EnemyId(), mExtraStats);
		}
		if (enemy.IsOpenForPlayerCombo || enemy.IsExecutingEnemyCombo)
		{
			// The combo plays the death; OnComboSequenceEnded brings the next enemy.
			return;
		}
		// The finishing move is chosen by the current hero's finishing move type.
		FinishingMoveData finishingMove = Singleton<HdFinishingMoveDataManager>.Instance.GetFinishingMoveData(mPlayerController.CurrentHeroData.FinishingMoveType);
		if (finishingMove == null)
		{
			// Without data the death ends at once, so the next enemy, if any, comes in with no
			// animation.
			HdDebug.Log("CombatController: no finishing move for " + mPlayerController.CurrentHeroData.FinishingMoveType);
			OnFinishingMoveEnded();
			return;
		}
		// A random set provides the player's animation, the enemy's animation and the camera
		// animation.
		FinishingMoveData.AnimSet animSet = finishingMove.GetRandomSet();
		mPlayerController.StartFinishingMove(animSet.playerAnim);
		enemy.StartFinishingMove(animSet);
		StartCameraAnimation(animSet.cameraAnim);
		// The hud stays hidden until BringNextEnemy shows it again.
		SetGuiVisible(false);
	}

	public void OnFinishingMoveEnded()
	{
		// For the last enemy nothing happens here, and mEnemyDeathPending stays set.
		if (mEnemyDeathPending && !IsLastEnemy())
		{
			BringNextEnemy();
		}
	}

	private void BringNextEnemy()
	{
		mEnemyDeathPending = false;
		// Searches onward from the current index and wraps around. Example: with 3 enemies and the
		// current one at 1, it checks 2, then 0, then 1, and brings in the first one alive. If
		// none is alive, only the flag is cleared.
		for (int i = 1; i <= mEnemies.Count; i++)
		{
			int index = (mCurrentEnemy + i) % mEnemies.Count;
			if (mEnemies[index].IsEnemyAlive())
			{
				// The fallen enemy is hidden before the stage switches to the new one.
				mEnemies[mCurrentEnemy].HideEnemy();
				SetCurrentEnemy(index);
				mEnemies[index].TagIn();
				SetGuiVisible(true);
				return;
			}
		}
	}

	private void RaiseEnemyHealthChanged(int index, float amount)
	{
		if (mEnemyHealthChanged != null)
		{
			mEnemyHealthChanged(index, amount);
		}
	}

	private void OnEnemySecondChanceEnded(uint enemyId)
	{
		// The enemy on stage is forced to idle, whichever enemy raised the event.
		EnemyControllerWrapper.ForceIdle();
	}

	#endregion

	#region Player

	public void PlayerHitPointsChanged(float currentHp, float damage, float totalHp, EnemyAttack attack)
	{
		// The Hud gets the current hero's slot in the team and the amount passed in.
		if (mPlayerHealthChanged != null)
		{
			mPlayerHealthChanged(mProfile.PlayerManager.CurrentPlayerIndex, damage);
		}
	}

	private void OnPlayerStaminaChanged(float current, float max, float damage)
	{
		if (mPlayerFightStaminaChanged != null)
		{
			mPlayerFightStaminaChanged(current, max, damage);
		}
	}

	private void OnDodgeVisible(CombatEnums.DodgeDirection direction, bool visible)
	{
		if (mDodgeButtonVisible != null)
		{
			mDodgeButtonVisible(visible);
		}
	}

	// A tag button: the hero of that slot of the team comes in.
	public void OnPlayerButtonPressed(UIImageButton button, string userData)
	{
		int index;
		// userData holds the team slot as a number; for example "2" tags in slot 2. Text that is
		// not a number, or a press outside the fight, does nothing.
		if (!IsCombatInProgress() || !int.TryParse(userData, out index))
		{
			return;
		}
		TryChangingPlayer(index, false);
	}

	public bool TryChangingPlayer(int index, bool force)
	{
		// ChangePlayer decides whether the tag may happen. A refusal leaves the flag, the stats
		// and the Hud untouched.
		if (!mPlayerController.ChangePlayer(index, force))
		{
			return false;
		}
		mTagQueued = !force;
		// Every accepted change, forced or not, counts as a tag and plays the tag sound.
		mExtraStats.TagCount++;
		GameplaySounds.OnTagInOut();
		if (mPlayerChangeStart != null)
		{
			mPlayerChangeStart();
		}
		return true;
	}

	public void RunPlayerChangedEvent()
	{
		// Ends a tag: the queue flag clears, the tag effect plays on the player object and the Hud
		// refreshes the hero, the tag buttons and the bars.
		mTagQueued = false;
		mGeneralEffects.PlayerTagged(mPlayerObject.transform);
		if (mPlayerChanged != null)
		{
			mPlayerChanged();
		}
		if (mUpdateTagButton != null)
		{
			mUpdateTagButton(true);
		}
		if (mStaminaAndHealthResetForPlayer != null)
		{
			mStaminaAndHealthResetForPlayer();
		}
	}

	// A hit outside a combo: the camera jolts a little.
	public void OnPlayerAttackLanded()
	{
		CameraController camera = Main.Instance.CameraController;
		if (camera != null)
		{
			camera.Jolt(CombatEnums.Direction.None, kHitJolt);
		}
	}

	// A parry: the camera jolts along the parried direction.
	public void OnParrySuccessful(CombatEnums.Direction direction)
	{
		CameraController camera = Main.Instance.CameraController;
		if (camera != null)
		{
			camera.Jolt(direction, kParryJolt);
		}
	}

	// A blocked hit shakes the camera like a landed one.
	public void OnBlocked()
	{
		OnPlayerAttackLanded();
	}

	// The camera follows the dodge along its side's path, and blends back to the fight's view after.
	public void OnDodgeStarted(CombatEnums.DodgeDirection direction)
	{
		string path = direction == CombatEnums.DodgeDirection.Left ? CameraController.DodgeLeftCameraPath : CameraController.DodgeRightCameraPath;
		FollowCameraPath(Resources.Load(path) as GameObject, false);
	}

	public void OnDodgeEnded()
	{
		FollowCameraPath(mCombatPosition.mPrefightCameraPath, true);
	}

	// Every hero of the team has fallen (a live hero is tagged in instead).
	private void OnPlayerDied()
	{
		// Combat time is set running again before the defeat sound and text play.
		mCombatTime.Paused = false;
		SetGuiVisible(false);
		GameplaySounds.OnPlayerDefeat();
		mTextFeedback.PlayerLost();
	}

	// The fighting pit's fall: the second chance is offered once the lost stage's wait is over.
	private void OnPlayerLost(PlayerLostStageData lostStage, string enemyId)
	{
		// The first loss arms the second chance; any later loss in the same battle plays the final
		// death instead.
		if (mReviveOffered)
		{
			mPlayerController.PlayFinalDeathAnim();
			return;
		}
		mReviveOffered = true;
		mState = eCombatState.SecondChance;
		// Kept above zero so UpdateEnding actually fires: a wait of 0 would fail its first check
		// and the panel would never open. A 0 from the data becomes 0.01 s.
		mStateTimer = Mathf.Max(lostStage.ShowSecondChanceWindow, 0.01f);
	}

	// The final death has played out: the defeat screen follows after the dead stage's wait.
	private void OnPlayerCountDownFinished(PlayerDeadStageData deadStage)
	{
		mState = eCombatState.Defeat;
		// The same minimum as in OnPlayerLost, so Defeat always reaches FinishCombat(false).
		mStateTimer = Mathf.Max(deadStage.ShowDefeatWindow, 0.01f);
	}

	private void OnPlayerVictoryStarted(float showWindowTime, string enemyId, string heroId)
	{
		mState = eCombatState.Victory;
		mStateTimer = Mathf.Max(showWindowTime, 0.01f);
		SetGuiVisible(false);
		mTextFeedback.PlayerVictory();
		GameplaySounds.OnPlayerVictory();
		if (onPlayerVictory != null)
		{
			onPlayerVictory(heroId, mExtraStats);
		}
	}

	public void RevivePlayer()
	{
		// Counts one revive. Then the current hero's health and fight stamina are restored to
		// their totals and the state goes back to Fight.
		mCombatStats.UpdateMissionStat(CombatStatTracker.StatType.RevivesUsed, 1);
		PlayerConfig.PlayerStats stats = mProfile.PlayerManager.CurrentPlayerConfig.Stats;
		stats.CurrentHp = stats.TotalHp;
		stats.CurrentFightStamina = stats.TotalFightStamina;
		// The state is Fight before the player recovers, so the fight clock runs again from the
		// next frame.
		mState = eCombatState.Fight;
		mPlayerController.RecoverFromDeath();
		EnemyControllerWrapper.PlayerRevived();
		PlayerHitPointsChanged(stats.CurrentHp, stats.TotalHp, stats.TotalHp, null);
		mPlayerController.ExecuteStaminaChangeDelegates(0f);
		if (mStaminaAndHealthResetForPlayer != null)
		{
			mStaminaAndHealthResetForPlayer();
		}
	}

	private void OnPlayerReviveEnded()
	{
		SetGuiVisible(true);
		mPlayerController.ForceIdle();
	}

	// The second chance after the time ran out: the clock starts again and the hero is healed.
	public void GiveMoreTimeAndHealth()
	{
		// Counts one revive, like RevivePlayer. Stamina is left as it is.
		mCombatStats.UpdateMissionStat(CombatStatTracker.StatType.RevivesUsed, 1);
		mTimedOut = false;
		mCombatTimer = mBattleData.TotalMissionTime;
		PlayerConfig.PlayerStats stats = mProfile.PlayerManager.CurrentPlayerConfig.Stats;
		// Example: TotalHp 100 and CurrentHp 30 give 70, which is the amount the Hud receives.
		float healed = stats.TotalHp - stats.CurrentHp;
		stats.CurrentHp = stats.TotalHp;
		PlayerHitPointsChanged(stats.CurrentHp, healed, stats.TotalHp, null);
		// OnTimeOut left the state at Fight and only paused the controllers. Resuming them lets
		// UpdateFight run the refilled clock again.
		ResumePlayerEnemyControllers();
		SetGuiVisible(true);
	}

	private void OnTimeOut()
	{
		// The state stays Fight; the clock stops because the controllers are now paused.
		mTimedOut = true;
		PausePlayerEnemyControllers();
		SetGuiVisible(false);
		Main.Instance.GamePlayUIManager.InitializeRevivePanel(true);
	}

	#endregion

	#region Combo

	public void UpdateComboStats(float percentage)
	{
		// Negative values lower the meter. Example: 90 + 25 is clamped to 100, and 10 - 30 is
		// clamped to 0.
		mComboValue = Mathf.Clamp(mComboValue + percentage, 0f, kComboFull);
		if (mComboStatChange != null)
		{
			mComboStatChange(mComboValue);
		}
	}

	public void ResetComboStats()
	{
		mComboValue = 0f;
		if (mComboStatChange != null)
		{
			mComboStatChange(mComboValue);
		}
	}

	public bool IsComboFull()
	{
		return mComboValue >= kComboFull;
	}

	// fraction of the bar, 0..1.
	public void TutorialFillComboBar(float fraction)
	{
		// Sets the meter to the given share of the bar rather than adding to it.
		mComboValue = 0f;
		UpdateComboStats(fraction * kComboFull);
	}

	public void SuccessfulComboStage()
	{
		if (mOnSuccessfulComboStage != null)
		{
			mOnSuccessfulComboStage();
		}
	}

	public void SuccessfulComboCompletion()
	{
		GameplaySounds.OnComboSuccess();
		if (mOnSuccessfulComboCompletion != null)
		{
			mOnSuccessfulComboCompletion();
		}
	}

	public void OnComboInStart(string cameraAnim)
	{
		// The Hud's enemy combo display is turned on only when the enemy on stage is the one
		// performing the combo.
		if (EnemyControllerWrapper.IsExecutingEnemyCombo && mEnemyComboActive != null)
		{
			mEnemyComboActive(true);
		}
		StartCameraAnimation(cameraAnim);
	}

	public void OnComboPreparationStarted(string cameraAnim)
	{
		// The slow-down factor comes from settings. It lasts until execution finishes, the exit
		// starts, the sequence ends or a reset runs.
		Time.timeScale = Main.Instance.Settings.GetFloat("ComboPrepSlowDownTimeScale").Value;
		StartCameraAnimation(cameraAnim);
	}

	public void OnComboMoveExecutionStarted(string cameraAnim)
	{
		Time.timeScale = Main.Instance.Settings.GetFloat("ComboExecSlowDownTimeScale").Value;
		StartCameraAnimation(cameraAnim);
	}

	public void OnComboMoveExecutionFinished()
	{
		Time.timeScale = 1f;
	}

	public void OnComboExitStarted(string cameraAnim)
	{
		Time.timeScale = 1f;
		StartCameraAnimation(cameraAnim);
	}

	public void OnComboSequenceEnded()
	{
		Time.timeScale = 1f;
		if (mEnemyComboActive != null)
		{
			mEnemyComboActive(false);
		}
		// Works like OnFinishingMoveEnded for deaths that a combo plays out.
		if (mEnemyDeathPending && !IsLastEnemy())
		{
			BringNextEnemy();
		}
	}

	#endregion

	#region Presentation

	public void StartCameraAnimation(string animationPath)
	{
		CameraController camera = Main.Instance.CameraController;
		// A null or empty path leaves the camera as it is, so animation sets without a camera
		// animation are fine.
		if (camera != null && !string.IsNullOrEmpty(animationPath))
		{
			camera.StartAnimation(animationPath);
		}
	}

	public void SetGuiVisible(bool visible)
	{
		if (mHudVisible != null)
		{
			mHudVisible(visible);
		}
	}

	public void SetPlayerLifeBarVisible(bool visible)
	{
		if (mPlayerHealthBarVisible != null)
		{
			mPlayerHealthBarVisible(visible);
		}
	}

	public void SetEnemyLifeBarVisible(bool visible)
	{
		if (mEnemyHealthBarVisible != null)
		{
			mEnemyHealthBarVisible(visible);
		}
	}

	public void SetCinematicsGui(bool cinemaScopeVisible, bool skipButtonVisible, bool hudVisible, Hud.CinematicsBarAnimFinished animFinished)
	{
		if (mCinematicsHudVisible != null)
		{
			mCinematicsHudVisible(cinemaScopeVisible, skipButtonVisible, animFinished);
		}
		SetGuiVisible(hudVisible);
	}

	// Shows the blob shadow (a ShadowCaster node) only under the fighters on stage.
	public void UpdateShadows()
	{
		// Before Init there is no profile, so nothing changes.
		if (mProfile == null)
		{
			return;
		}
		PlayerInfoData current = mProfile.PlayerManager.CurrentPlayer;
		foreach (PlayerInfoData player in mProfile.PlayerManager.SelectedPlayers)
		{
			// Only the hero and the enemy on stage keep a shadow; every other selected hero and
			// enemy has it turned off.
			SetShadowVisible(player.Model, player == current);
		}
		for (int i = 0; i < mEnemies.Count; i++)
		{
			SetShadowVisible(mEnemies[i].EnemyModelSpawner, i == mCurrentEnemy);
		}
	}

	private static void SetShadowVisible(ModelSpawner model, bool visible)
	{
		// Models that are missing or not yet loaded are skipped.
		if (model == null || !model.IsLoaded)
		{
			return;
		}
		GameObject shadow = model.GetNodeInModel("ShadowCaster");
		if (shadow != null)
		{
			shadow.SetActive(visible);
		}
	}

	#endregion

	#region Pause, end and restart

	public void PausePlayerEnemyControllers()
	{
		// The flag is set before the characters pause and cleared only after they have all
		// resumed.
		mControllersPaused = true;
		mPlayerController.Pause();
		foreach (EnemyController enemy in mEnemies)
		{
			enemy.Pause();
		}
	}

	public void ResumePlayerEnemyControllers()
	{
		mPlayerController.Resume();
		foreach (EnemyController enemy in mEnemies)
		{
			enemy.Resume();
		}
		mControllersPaused = false;
	}

	// The pause button (and the pause panel's Resume): pauses the fight under the pause panel, or
	// resumes it.
	public void PauseGame()
	{
		// Ignored while loading, on the result screen and after the battle is finished. In every
		// other state it toggles.
		if (mState == eCombatState.Result || mState == eCombatState.Finished || mState == eCombatState.Loading)
		{
			return;
		}
		// On resume the steps run in reverse order: the panel stack closes, then sound, text,
		// characters and clock resume.
		if (!mGamePaused)
		{
			mGamePaused = true;
			mCombatTime.Paused = true;
			PausePlayerEnemyControllers();
			mTextFeedback.Pause();
			GameplaySounds.OnPause();
			Main.Instance.GamePlayUIManager.InitializePausePanel();
		}
		else
		{
			Main.Instance.GamePlayUIManager.DestroyStack();
			GameplaySounds.OnUnpause();
			mTextFeedback.Resume();
			ResumePlayerEnemyControllers();
			mCombatTime.Paused = false;
			mGamePaused = false;
		}
	}

	public void OnApplicationPause(bool pause)
	{
		// Only pauses a running fight, and never resumes it; the player resumes from the pause
		// panel.
		if (pause && !mGamePaused && IsCombatInProgress())
		{
			PauseGame();
		}
	}

	// The revive panel's give up after a time out (the hero still stands): the battle is lost.
	public void EndCombat(bool playerLost)
	{
		// The flag is inverted: EndCombat(true) finishes as a loss.
		FinishCombat(!playerLost);
	}

	public void QuitBattle()
	{
		// Leaves with no reward and no result screen, and tells onCombatEnd the hero did not win.
		mState = eCombatState.Finished;
		mCombatStarted = false;
		Time.timeScale = 1f;
		AnalyticsEvents.MissionQuit();
		// Quitting a fighting pit mission resets the current pit.
		if (mProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
		{
			Singleton<HdFightingPitEventDataManager>.Instance.ResetCurrentPit();
		}
		if (onCombatEnd != null)
		{
			onCombatEnd(false);
		}
	}

	// Rewards or consolation, then the result screen with the challenges over it.
	private void FinishCombat(bool won)
	{
		// The Result state stops the characters from updating. Every Fight-only check now fails.
		mState = eCombatState.Result;
		mCombatStarted = false;
		Time.timeScale = 1f;
		SetGuiVisible(false);
		Mission mission = mProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (won)
		{
			mPlayerController.OnVictory();
			if (mission.IsFightingPit)
			{
				Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().StreaksCompleted++;
			}
			AnalyticsEvents.MissionCompleted();
		}
		else
		{
			AnalyticsEvents.MissionFailed();
			if (mission.IsFightingPit)
			{
				AnalyticsEvents.PitFinished();
			}
		}
		if (onCombatEnd != null)
		{
			onCombatEnd(won);
		}
		// The result shows this battle's reward, read before the mission moves on to its next battle.
		ResultData result = new ResultData(won, mTimedOut && !won);
		mProfile.LabourManager.MarkBattleAsCompletedAndGiveReward(won);
		// The result carries the outcome and whether a loss came from the clock. For example,
		// giving up after a time-out gives (false, true), and a death gives (false, false).
		Main.Instance.PreResultScreenUIManager.CreateResultScreen(result);
		// A won pit stage shows the pre-result leaderboard over the result: its Next fights the next stage, its CashOut pays.
		if (won && mission.IsFightingPit)
		{
			Main.Instance.PreResultScreenUIManager.CreateFriendsLeaderboard();
		}
		// The challenge screen and the level-up popup are created after the result, in that order.
		Main.Instance.PreResultScreenUIManager.CreateChallengeScreen();
		Main.Instance.PreResultScreenUIManager.CreateLevelUpPopUp();
	}

	// The result screen's retry: the same enemies again from their intro.
	public void RestartFromResult()
	{
		// A time-out left the fighters paused (OnTimeOut); they start again as on the first start.
		if (mControllersPaused)
		{
			// Resuming also clears mControllersPaused, which UpdateFight checks.
			ResumePlayerEnemyControllers();
		}
		// Goes back to the first enemy with the team-size counter cleared, as CreateEnemies does.
		mEnemyTeamSize = 0;
		mCurrentEnemy = 0;
		for (int i = 0; i < mEnemies.Count; i++)
		{
			EnemyController enemy = mEnemies[i];
			enemy.Restart();
			enemy.StateSecondChance.EventNotifySecondChanceEnd += OnEnemySecondChanceEnded;
			enemy.EnemyImmortal = mImmortalEnemies;
			if (i == 0)
			{
				// The first enemy's model is shown again, because a victory left it hidden or dead
				// on stage.
				enemy.EnemyModelSpawner.SetActive(true);
			}
			else
			{
				enemy.HideEnemy();
			}
		}
		// The team's first hero fights first, as on the first start (PlayerManager.CreatePlayersForFight); the Hud names him.
		bool heroChanged = mProfile.SetCurrentPlayer(0);
		// The player restarts before ResetFight, which then clears the fight's flags and clock.
		mPlayerController.Restart();
		if (heroChanged && mPlayerChangeStart != null)
		{
			mPlayerChangeStart();
		}
		ResetFight();
		ResetComboStats();
		if (mStaminaAndHealthResetForPlayer != null)
		{
			mStaminaAndHealthResetForPlayer();
		}
		mFightScene.CombatPrepareUI.Restart();
		// The models are already loaded, so the flow skips Loading and goes straight to the
		// cinematics. mSkipCinematics is kept, so after a fighting pit stage change a retry also
		// skips the intro.
		SetCurrentEnemy(0);
		StartCinematics();
	}

	// The fighting pit's next stage: new enemies are drawn and loaded, the heroes keep their state.
	public void ProceedToNextFightingPitStage()
	{
		// Finished first, so Update neither runs a state nor touches characters while the enemy
		// list is empty.
		mState = eCombatState.Finished;
		DestroyEnemies();
		// The labour moves on to its next group before the fight scene loads that group's enemies.
		mProfile.LabourManager.ProgressNextGroup();
		mFightScene.LoadEnemiesForNextFightingPitStage(OnNextStageEnemiesLoaded);
	}

	private void OnNextStageEnemiesLoaded()
	{
		// The new enemies look up the combo panel's parts, which the last stage may have left hidden: the effects start afresh.
		mGeneralEffects.Restart();
		// Builds the new controllers from the fight scene's fresh list and faces the player toward
		// the first one.
		CreateEnemies();
		mPlayerController.EnemyTagged(mEnemies[0], mEnemies[0].GetEnemyFightStyle());
		mPlayerController.ForceIdle();
		// Resets the clock, flags, stats and combo meter. The heroes' health and stamina are not
		// touched here.
		ResetFight();
		// This stage and every later one skip the intro.
		mSkipCinematics = true;
		mFightScene.CombatPrepareUI.Restart();
		// Update waits for the new models again, then StartEnemies registers the new enemies'
		// events and the flow starts over.
		mState = eCombatState.Loading;
	}

	private void DestroyEnemies()
	{
		// Each enemy releases its memory before its object is destroyed, and the list is emptied
		// afterward.
		foreach (EnemyController enemy in mEnemies)
		{
			enemy.ClearMemory();
			UnityEngine.Object.Destroy(enemy.gameObject);
		}
		mEnemies.Clear();
	}

	/// <summary>
	/// Separate from Destroy: this releases the characters, while Destroy handles the effects, the
	/// text feedback, the player object and the static instance.
	/// </summary>
	public void ClearMemory()
	{
		DestroyEnemies();
		if (mPlayerController != null)
		{
			mPlayerController.ClearMemory();
		}
	}

	/// <summary>
	/// Also sets the time scale back to 1 in case a combo slow-down was running.
	/// </summary>
	public void Destroy()
	{
		Time.timeScale = 1f;
		if (mTextFeedback != null)
		{
			mTextFeedback.Destroy();
		}
		if (mGeneralEffects != null)
		{
			UnityEngine.Object.Destroy(mGeneralEffects.gameObject);
		}
		if (mPlayerObject != null)
		{
			UnityEngine.Object.Destroy(mPlayerObject);
		}
		if (msInstance == this)
		{
			msInstance = null;
		}
	}

	#endregion

	#region Delegates the Hud registers

	/// <summary>
	/// Each pair uses += and -= on a delegate field, so a handler added twice runs twice until it
	/// has been removed twice.
	/// </summary>
	public void AddPlayerHealthBarVisibleDelegate(Action<bool> d) { mPlayerHealthBarVisible += d; }
	public void RemovePlayerHealthBarVisibleDelegate(Action<bool> d) { mPlayerHealthBarVisible -= d; }
	public void AddEnemyHealthBarVisibleDelegate(Action<bool> d) { mEnemyHealthBarVisible += d; }
	public void RemoveEnemyHealthBarVisibleDelegate(Action<bool> d) { mEnemyHealthBarVisible -= d; }
	public void AddHudVisibleDelegate(Action<bool> d) { mHudVisible += d; }
	public void RemoveHudVisibleDelegate(Action<bool> d) { mHudVisible -= d; }
	public void AddPlayerChangeStartDelegate(Action d) { mPlayerChangeStart += d; }
	public void RemovePlayerChangeStartDelegate(Action d) { mPlayerChangeStart -= d; }
	public void AddUpdateTagButtonDelegate(Action<bool> d) { mUpdateTagButton += d; }
	public void RemoveUpdateTagButtonDelegate(Action<bool> d) { mUpdateTagButton -= d; }
	public void AddPlayerChangedDelegate(Action d) { mPlayerChanged += d; }
	public void RemovePlayerChangedDelegate(Action d) { mPlayerChanged -= d; }
	public void AddEnemyChangedDelegate(Action<EnemyData> d) { mEnemyChanged += d; }
	public void RemoveEnemyChangedDelegate(Action<EnemyData> d) { mEnemyChanged -= d; }
	public void AddCinematicsHudVisibleDelegate(Action<bool, bool, Hud.CinematicsBarAnimFinished> d) { mCinematicsHudVisible += d; }
	public void RemoveCinematicsHudVisibleDelegate(Action<bool, bool, Hud.CinematicsBarAnimFinished> d) { mCinematicsHudVisible -= d; }
	public void AddStaminaAndHealthResetDelegateForPlayer(Action d) { mStaminaAndHealthResetForPlayer += d; }
	public void RemoveStaminaAndHealthResetDelegateForPlayer(Action d) { mStaminaAndHealthResetForPlayer -= d; }
	public void AddStaminaAndHealthResetDelegateForEnemy(Action d) { mStaminaAndHealthResetForEnemy += d; }
	public void RemoveStaminaAndHealthResetDelegateForEnemy(Action d) { mStaminaAndHealthResetForEnemy -= d; }
	public void AddPlayerFightStaminaChangedDelegate(Action<float, float, float> d) { mPlayerFightStaminaChanged += d; }
	public void RemovePlayerFightStaminaChangedDelegate(Action<float, float, float> d) { mPlayerFightStaminaChanged -= d; }
	public void AddEnemyFightStaminaChangedDelegate(Action<int, float> d) { mEnemyFightStaminaChanged += d; }
	public void RemoveEnemyFightStaminaChangedDelegate(Action<int, float> d) { mEnemyFightStaminaChanged -= d; }
	public void AddEnemyComboActiveDelegate(Action<bool> d) { mEnemyComboActive += d; }
	public void RemoveEnemyComboActiveDelegate(Action<bool> d) { mEnemyComboActive -= d; }
	public void AddDodgeButtonVisibleDelegate(Action<bool> d) { mDodgeButtonVisible += d; }
	public void RemoveDodgeButtonVisibleDelegate(Action<bool> d) { mDodgeButtonVisible -= d; }
	public void AddComboStatChangeDelegate(Action<float> d) { mComboStatChange += d; }
	public void RemoveComboStatChangeDelegate(Action<float> d) { mComboStatChange -= d; }
	public void AddOnSuccessfulComboStageDelegate(Action d) { mOnSuccessfulComboStage += d; }
	public void RemoveOnSuccessfulComboStageDelegate(Action d) { mOnSuccessfulComboStage -= d; }
	public void AddOnSuccessfulComboCompletionDelegate(Action d) { mOnSuccessfulComboCompletion += d; }
	public void RemoveOnSuccessfulComboCompletionDelegate(Action d) { mOnSuccessfulComboCompletion -= d; }
	public void AddEnemyHealthChangedDelegate(Action<int, float> d) { mEnemyHealthChanged += d; }
	public void RemoveEnemyHealthChangedDelegate(Action<int, float> d) { mEnemyHealthChanged -= d; }
	public void AddPlayerHealthChangedDelegate(Action<int, float> d) { mPlayerHealthChanged += d; }
	public void RemovePlayerHealthChangedDelegate(Action<int, float> d) { mPlayerHealthChanged -= d; }

	#endregion
}
