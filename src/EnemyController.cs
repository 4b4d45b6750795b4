/*
 * Runs one enemy fighter in a fight scene: it loads the enemy's model and effects, holds its hit
 * points, stamina and attack stage, and routes player actions to an Fsm of enemy states. Setup
 * runs in a set order: the constructor makes the tag trail, Init reads data and settings and asks
 * ModelSpawner to build the model, OnModelInitialized wires hands, trails and spawners once the
 * model exists, and PostLoadStart places the enemy, takes a team slot and builds the state
 * machine. Each frame Update advances the Fsm, tracks the violence setting and regenerates
 * stamina. ApplyDamage passes combo hits to the current state, while ReduceHitPoints lowers hit
 * points, picks a stage from the hit points lost and raises the public events other controllers
 * listen to. Restart reruns most of this setup for a new round, and ClearMemory releases the trail
 * object, settings handlers, model and sound controller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Many members used here, such as the state objects, the model spawner and the events, are
/// declared further down in this same class.
/// </summary>
public class EnemyController : CharacterBase, IEnemyController
{
    /// <summary>
    /// Slot number read from CombatController.EnemyTeamSize in PostLoadStart and Restart, which
    /// then increment that counter, so enemies set up in turn get consecutive numbers; it is also
    /// given to the second-chance state and the pre-fight cinematics event.
    /// </summary>
    private uint mTeamMemberId;

    /// <summary>
    /// Textures gathered by CreateAndSetAtlas so they can be unloaded once the atlas replaces them;
    /// the list is emptied at the start and end of each atlas build.
    /// </summary>
    private List<Texture2D> mUnusedTextures;
    /// <summary>
    /// Edge and base nodes on each hand model, found by name in OnModelInitialized and handed to
    /// the left and right weapon trails in SetEnemyEffects.
    /// </summary>
    private GameObject mRightTrailEdge;
    private GameObject mRightTrailBase;
    private GameObject mLeftTrailEdge;
    private GameObject mLeftTrailBase;
    /// <summary>
    /// Player side of the fight; ApplyDamage reads the hero data from it, and combo starts and ends
    /// are reported to it.
    /// </summary>
    private IPlayerController _playerController;
    private EnemyRunTimeData mEnemyRunTimeData;
    private EnemyData _enemyData;
    /// <summary>
    /// Scene object given to the constructor; the model is parented under it, and its local
    /// position and rotation come from the distance and rotation settings.
    /// </summary>
    private GameObject mGameObject;
    /// <summary>
    /// Instance of the WeaponTrail prefab made in the constructor; its EnemyWeaponTrail component
    /// becomes mTagTrail, and ClearMemory destroys it.
    /// </summary>
    private GameObject mTrailObj;

    /// <summary>
    /// Renames the given object and creates the tag trail at once, so TagTrail can be used before
    /// Init; enemy data, settings and model only arrive through Init.
    /// </summary>
    public EnemyController(UnityEngine.GameObject gameObject)
    {
        this.mGameObject = gameObject;
        this.mGameObject.name = "EnemyController";
        this.mTrailObj = UnityEngine.Object.Instantiate( Resources.Load("Core/Prefabs/FightScene/WeaponTrail") ) as GameObject;
        mTagTrail = this.mTrailObj.GetComponent<EnemyWeaponTrail>();
    }

    public uint TeamMemberId
    {
        get
        {
            return this.mTeamMemberId;
        }
    }
    
    public EnemyRunTimeData EnemyRunTimeData
    {
        get
        {
            return this.mEnemyRunTimeData;
        }
    }

    public EnemyData EnemyData
    {
        get
        {
            return this._enemyData;
        }
        set
        {
            this._enemyData = value;
        }
    }

    /// <summary>
    /// True while either side's combo runs: the player's window opened by
    /// OpenComboAttackOpportunity or the enemy's own combo begun by StartedEnemyCombo.
    /// </summary>
    public bool IsAnyComboActive
    {
        get
        {
            return this.mIsOpenForPlayerCombo || this.mIsExecutingEnemyCombo;
        }
    }

    public GameObject gameObject
    {
        get
        {
            return this.mGameObject;
        }
    }

    /// <summary>
    /// Component taken from mTrailObj; OnModelInitialized hooks it to the head-lost node and the
    /// right ankle node, then disables it.
    /// </summary>
    private EnemyWeaponTrail mTagTrail;
    public EnemyWeaponTrail TagTrail
    {
        get
        {
            return this.mTagTrail;
        }
    }

    public IGeneralEffectsController EffectsController
    {
        get
        {
            return this._effectsController;
        }
    }

    public Transform EnemyRightParrySpawner
    {
        get
        {
            return this._enemyRightParrySpawner;
        }
    }

    public Transform EnemyLeftParrySpawner
    {
        get
        {
            return this._enemyLeftParrySpawner;
        }
    }

    public bool ChangedStage
    {
        get
        {
            return this._changedStage;
        }
        set
        {
            this._changedStage = value;
        }
    }

    public Vector3 InitialPosition
    {
        get
        {
            return this.mInitialPosition;
        }
    }

    /// <summary>
    /// Set true by Init; while false, ReduceHitPoints skips VerifyStageChange, so hit points drop
    /// without the stage moving.
    /// </summary>
    public bool CanChangeAttackStage { get; set; }

    private bool _shouldLoseHead;
    /// <summary>
    /// Only settable from outside, since the getter is private; LoseHead and BloodSpill read the
    /// backing field, and SetVorpalWeapon sets it together with WeaponOnPlayer.
    /// </summary>
    public bool ShouldLoseHead
    {
        private get
        {
            return this._shouldLoseHead;
        }
        set
        {
            this._shouldLoseHead = value;
        }
    }

    private ItemWeapon.WeaponTypes _weaponTypeOnPlayer;
    /// <summary>
    /// Weapon type used by the player, read only by LoseHead, where a mace sends the head to the
    /// break node instead of the lost node.
    /// </summary>
    public ItemWeapon.WeaponTypes WeaponOnPlayer
    {
        private get
        {
            return this._weaponTypeOnPlayer;
        }
        set
        {
            this._weaponTypeOnPlayer = value;
        }
    }

    private bool mIsOpenForPlayerCombo;
    private bool mIsExecutingEnemyCombo;
    /// <summary>
    /// Null until OpenComboAttackOpportunity or StartedEnemyCombo fills it with random patterns
    /// from the ComboData; ComboGesturePatterns, ApplyDamage and StartNextComboAttack read it.
    /// </summary>
    private List<GesturePattern> mComboGesturePatterns;
    private GestureController mGestureController;
    /// <summary>
    /// Index into mComboGesturePatterns, reset to 0 when a combo opens and moved forward by
    /// StartNextComboAttack up to Count - 1.
    /// </summary>
    private int mCurrentPatternIndex;

    public GestureController GestureController
    {
        get
        {
            return this.mGestureController;
        }
    }

    public int CurrentPatternIndex
    {
        get
        {
            return this.mCurrentPatternIndex;
        }
        set
        {
            this.mCurrentPatternIndex = value;
        }
    }

    public bool IsOpenForPlayerCombo
    {
        get
        {
            return this.mIsOpenForPlayerCombo;
        }
        set
        {
            this.mIsOpenForPlayerCombo = value;
        }
    }

    public bool IsExecutingEnemyCombo
    {
        get
        {
            return this.mIsExecutingEnemyCombo;
        }
        set
        {
            this.mIsExecutingEnemyCombo = value;
        }
    }
    /// <summary>
    /// Builds a new array on each call, so callers cannot change the stored list; a combo must have
    /// been opened first for the list to exist.
    /// </summary>
    public GesturePattern[] ComboGesturePatterns
    {
        get
        {
            return this.mComboGesturePatterns.ToArray();
        }
    }

    public IPlayerController PlayerController
    {
        get
        {
            return this._playerController;
        }
        set
        {
            this._playerController = value;
        }
    }

    /// <summary>
    /// Same object as EnemyData, offered without a setter.
    /// </summary>
    public EnemyData EnemyDataWrapper
    {
        get
        {
            return this._enemyData;
        }
    }

    public CombatTime CombatTimeWrapper
    {
        get
        {
            return this._combatTime;
        }
    }

    public AnimationUtil AnimationUtil
    {
        get
        {
            return this._animationUtil;
        }
    }

    public float CurrentHitPoints
    {
        get
        {
            return this._currentHitPoints;
        }
    }

    public float PlayerStaminaDrain
    {
        get
        {
            return this._playerStaminaDrain;
        }
    }

    /// <summary>
    /// Resolves a clip path through the fight style of the current enemy data, so EnemyData must be
    /// set.
    /// </summary>
    public string GetAnimPath(string name)
    {
        return this._enemyData.EnemyFightStyle.GetAnimClipPath(name);
    }

    /// <summary>
    /// Returns mTotalHitPoints, which ResetFightStats may have raised above the base stat, or 0
    /// while no enemy data is assigned.
    /// </summary>
    public float InitialHitPoints
    {
        get
        {
            if (this._enemyData != null)
            {
                return this.mTotalHitPoints;
            }
            else
            {
                return 0f;
            }
        }
    }

    public EnemyData.EnemyTagData EnemyTagConditions
    {
        get
        {
            return this._enemyData.EnemyTagConditions;
        }
    }

    /// <summary>
    /// The state getters return the objects built by InitStateMachine; they are null before
    /// PostLoadStart and are replaced with new instances on each Restart, so callers should not
    /// hold them across a restart.
    /// </summary>
    public EnemyStateAttack StateAttack
    {
        get
        {
            return this._stateAttack;
        }
    }

    public EnemyStateBlock StateBlock
    {
        get
        {
            return this._stateBlock;
        }
    }

    public EnemyStateSecondChance StateSecondChance
    {
        get
        {
            return this._stateSecondChance;
        }
    }

    public EnemyStateDead StateDead
    {
        get
        {
            return this._stateDead;
        }
    }

    public EnemyStateIdle StateIdle
    {
        get
        {
            return this._stateIdle;
        }
    }

    public EnemyStateCinematics StateCinematics
    {
        get
        {
            return this._stateCinematics;
        }
    }

    public EnemyStateVictory StateVictory
    {
        get
        {
            return this._stateVictory;
        }
    }

    public EnemyStateVulnerable StateVulnerable
    {
        get
        {
            return this._stateVulnerable;
        }
    }

    public EnemyStateBlank StateBlank
    {
        get
        {
            return this._stateBlank;
        }
    }

    public EnemyStateFinishingMove StateFinishingMove
    {
        get
        {
            return this._stateFinishingMove;
        }
    }

    public EnemyStateComboAttack StateComboAttack
    {
        get
        {
            return this.mStateComboAttack;
        }
    }

    public EnemyStateTaggedOut StateTaggedOut
    {
        get
        {
            return this.m_StateTaggedOut;
        }
    }

    public EnemyStateTaggedIn StateTaggedIn
    {
        get
        {
            return this.m_StateTaggedIn;
        }
    }

    public EnemyWeaponTrail RightWeaponTrail
    {
        get
        {
            return this._rightWeaponTrail;
        }
    }

    public EnemyWeaponTrail LeftWeaponTrail
    {
        get
        {
            return this._leftWeaponTrail;
        }
    }

    public EnemySoundController SoundController
    {
        get
        {
            return this._soundController;
        }
        set
        {
            this._soundController = value;
        }
    }

    public ModelSpawner EnemyModelSpawner
    {
        get
        {
            return this._modelSpawner;
        }
    }

    public bool IsVictorious
    {
        get
        {
            return this._isVictorious;
        }
    }

    public bool Intro
    {
        get
        {
            return this._intro;
        }
        set
        {
            this._intro = value;
        }
    }

    public int CurrentStage
    {
        get
        {
            return this._currentStage;
        }
    }

    /// <summary>
    /// The flag is mirrored into the attack state only when that state exists; InitStateMachine
    /// builds a fresh attack state without copying this value.
    /// </summary>
    public bool IsCounterAttack
    {
        get
        {
            return this._isCounterAttack;
        }
        set
        {
            this._isCounterAttack = value;
            if (this._stateAttack != null)
            {
                this._stateAttack.IsCounterAttack = this._isCounterAttack;
            }
        }
    }

    public bool EnemyImmortal
    {
        get
        {
            return this._enemyImmortal;
        }
        set
        {
            this._enemyImmortal = value;
        }
    }

    public float AdditionalDamage
    {
        get
        {
            return this._additionalDamage;
        }
        set
        {
            this._additionalDamage = value;
        }
    }

    public bool CanUpdate
    {
        get
        {
            return this._canUpdate;
        }
        set
        {
            this._canUpdate = value;
        }
    }

    /// <summary>
    /// Turning animation on resumes it only when the controller is not paused, and Resume in turn
    /// checks _canAnimate, so animation runs only while both allow it; turning it off pauses at
    /// once.
    /// </summary>
    public bool CanAnimate
    {
        get
        {
            return this._canAnimate;
        }
        set
        {
            if (value)
            {
                if (!this._paused)
                {
                    this._animationUtil.Resume();
                }
            }
            else
            {
                this._animationUtil.Pause();
            }
            this._canAnimate = value;
        }
    }

    public bool CanExitIdleToAttack
    {
        get
        {
            return this._canExitIdleToAttack;
        }
        set
        {
            this._canExitIdleToAttack = value;
        }
    }

    /// <summary>
    /// Empty string before the state machine exists or while it has no current state; otherwise the
    /// state object's ToString text.
    /// </summary>
    public string CurrentStateName
    {
        get
        {
            if (this._fsm != null && this._fsm.CurrentState != null)
            {
                return this._fsm.CurrentState.ToString();
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Each RaiseEvent method invokes its delegate only when something has subscribed, so callers
    /// need no null check of their own.
    /// </summary>
    public void RaiseEventSelectNextCombo()
    {
        if (this.EventSelectNextCombo != null)
        {
            this.EventSelectNextCombo();
        }
    }

    public void RaiseEventStartAttackStanceOut()
    {
        if (this.EventStartAttackStanceOut != null)
        {
            this.EventStartAttackStanceOut();
        }
    }

    public void RaiseEventStartAttackPreparation()
    {
        if (this.EventStartAttackPreparation != null)
        {
            this.EventStartAttackPreparation();
        }
    }

    public void RaiseEventStartAttackExecution()
    {
        if (this.EventStartAttackExecution != null)
        {
            this.EventStartAttackExecution();
        }
    }

    public void RaiseEventStartAttackOvershoot()
    {
        if (this.EventStartAttackOvershoot != null)
        {
            this.EventStartAttackOvershoot();
        }
    }

    public void RaiseEventStartAttackBlend()
    {
        if (this.EventStartAttackBlend != null)
        {
            this.EventStartAttackBlend();
        }
    }

    /// <summary>
    /// Receives current hit points, total hit points, the change (negative for damage, 0 on
    /// restart) and an enemy attack, which this class always passes as null.
    /// </summary>
    public System.Action<float, float, float, EnemyAttack> EventHitPointsChanged;

    public System.Action<EnemyFightStyleData.EnemyCinematicsData> EventIntroStarted;

    /// <summary>
    /// Gets the positive damage amount after ReduceHitPoints has applied it.
    /// </summary>
    public System.Action<float> EventHitPointAmount;

    /// <summary>
    /// Carries a change in stamina: positive for regeneration or refill, negative from
    /// ReduceStamina, and 0 on restart and when StartPlayerCombo empties stamina.
    /// </summary>
    public System.Action<float> EventStaminaChanged;

    /// <summary>
    /// Raised by PostLoadStart and Restart with the team size before it is incremented, which
    /// equals the slot given to this enemy.
    /// </summary>
    public System.Action<CombatEnums.Character, uint> EventEnemyInitialized;

    public System.Action<CombatEnums.Character> EventCinematicsFinished;

    public System.Action<GameObject, bool, uint> EventPreFightCinematics;

    /// <summary>
    /// Raised when hit points fall below 1; the flag tells whether the damage came from the debug
    /// menu.
    /// </summary>
    public System.Action<bool> EventEnemyDied;

    public System.Action EventEnemyStageChanged;

    /// <summary>
    /// Built by InitStateMachine and started in StateBlank; most queries here compare CurrentState
    /// with the state fields by reference.
    /// </summary>
    private Fsm<EnemyController> _fsm;

    private EnemyStateIdle _stateIdle;

    private EnemyStateAttack _stateAttack;

    private EnemyStateBlock _stateBlock;

    private EnemyStateSecondChance _stateSecondChance;

    private EnemyStateVulnerable _stateVulnerable;

    private EnemyStateCinematics _stateCinematics;

    private EnemyStateVictory _stateVictory;

    private EnemyStateDead _stateDead;

    private EnemyStateFinishingMove _stateFinishingMove;

    private EnemyStateBlank _stateBlank;

    private EnemyStateComboAttack mStateComboAttack;

    private EnemyStateTaggedOut m_StateTaggedOut;

    private EnemyStateTaggedIn m_StateTaggedIn;

    /// <summary>
    /// Supplies RealDeltaTime for stamina regeneration.
    /// </summary>
    private CombatTime _combatTime;

    private IGeneralEffectsController _effectsController;

    /// <summary>
    /// Spark and parry spawners are filled in OnModelInitialized only when a hand model has a node
    /// of that name, and otherwise keep their previous value.
    /// </summary>
    public Transform _enemyRightParrySpawner;

    public Transform _enemyLeftParrySpawner;

    public Transform _enemyRightSparkSpawner;

    public Transform _enemyLeftSparkSpawner;

    public ModelSpawner _modelSpawner;

    public AnimationUtil _animationUtil;

    /// <summary>
    /// Starts true and is set back to true by Restart.
    /// </summary>
    private bool _intro = true;

    private float _currentHitPoints;

    /// <summary>
    /// Base hit points plus any difficulty gain from ResetFightStats; it is the reference for stage
    /// thresholds and HealthPercentage.
    /// </summary>
    private float mTotalHitPoints;

    /// <summary>
    /// Player stamina reduction factor from the enemy stats, possibly raised by ResetFightStats.
    /// </summary>
    private float _playerStaminaDrain;

    /// <summary>
    /// Index into EnemyStageVariationList chosen by VerifyStageChange; _changedStage is set when
    /// the stage moves and can be cleared through ChangedStage.
    /// </summary>
    private int _currentStage;

    private bool _changedStage;

    public bool _canUpdate = true;

    public bool _canAnimate = true;

    private bool _canExitIdleToAttack = true;

    private EnemyWeaponTrail _rightWeaponTrail;

    private EnemyWeaponTrail _leftWeaponTrail;

    private EnemySoundController _soundController;

    /// <summary>
    /// Settings read in Init; their changedEvent handlers move or re-time the enemy live, and
    /// ClearMemory removes them.
    /// </summary>
    private SettingsFloat mDefaultAnimSpeed;

    private SettingsFloat mDistanceFromPlayer;

    private SettingsFloat mRotationWrtPlayer;

    private Vector3 mInitialPosition;

    private bool _isVictorious;

    /// <summary>
    /// Last platform violence setting seen. It starts false, so when violence is on, the first
    /// Update re-evaluates the damage textures.
    /// </summary>
    private bool _oldViolenceCfg;

    /// <summary>
    /// Set by Pause and cleared by Resume and Restart; it keeps CanAnimate from resuming animation
    /// during a pause.
    /// </summary>
    private bool _paused;

    private bool _isCounterAttack;

    private bool _enemyImmortal;

    private float _additionalDamage;

    /// <summary>
    /// Nodes from the model used by LoseHead and BloodSpill; any of them can be null when the model
    /// lacks them.
    /// </summary>
    private GameObject _goreHeadLostNode;

    private GameObject _goreHeadBreakNode;

    private GameObject _neckBloodSpawner;

    /// <summary>
    /// Transforms that ChangeNode moves onto the hand nodes; for Claws they are new empty objects
    /// made in OnModelInitialized.
    /// </summary>
    private Transform _leftHandObject;

    private Transform _rightHandObject;

    private GameObject _leftHandNode;

    private GameObject _rightHandNode;

    /// <summary>
    /// Phase notifications of an enemy attack, raised through the RaiseEvent methods above.
    /// </summary>
    public System.Action EventSelectNextCombo;

    public System.Action EventStartAttackStanceOut;

    public System.Action EventStartAttackPreparation;

    public System.Action EventStartAttackExecution;

    public System.Action EventStartAttackOvershoot;

    public System.Action EventStartAttackBlend;

    /// <summary>
    /// The float given to the vulnerable events is the normalized time passed to their raise
    /// methods.
    /// </summary>
    public System.Action<float> EventVulnerableBlock;

    public System.Action<float> EventVulnerableTired;

    public System.Action EventEnterBlockIdle;

    public System.Action EventIdleLoop;

    public System.Action EventVulnerableSpecialStunLoop;

    public System.Action<float> EventVulnerableParry;

    public System.Action EventLastAttackStart;

    public System.Action EventComboStart;

    public System.Action EventComboSwipe;

    public System.Action EventComboLost;

    public void RaiseEventVulnerableTired(float normalizedTime)
    {
        if (this.EventVulnerableTired != null)
        {
            this.EventVulnerableTired(normalizedTime);
        }
    }

    public void RaiseEventVulnerableBlock(float normalizedTime)
    {
        if (this.EventVulnerableBlock != null)
        {
            this.EventVulnerableBlock(normalizedTime);
        }
    }

    public void RaiseEventEnterBlockIdle()
    {
        if (this.EventEnterBlockIdle != null)
        {
            this.EventEnterBlockIdle();
        }
    }

    public void RaiseEventIdleLoop()
    {
        if (this.EventIdleLoop != null)
        {
            this.EventIdleLoop();
        }
    }

    public void RaiseEventVulnerableParry(float normalizedTime)
    {
        if (this.EventVulnerableParry != null)
        {
            this.EventVulnerableParry(normalizedTime);
        }
    }

    public void RaiseEventVulnerableCombo(float normalizedTime)
    {
    }

    /// <summary>
    /// Passes the damage amount by reference so a subscriber can change or zero it before
    /// ReduceHitPoints applies it.
    /// </summary>
    public delegate void ReduceHitPointsHandler(ref float amount);

    public EnemyController.ReduceHitPointsHandler EventReduceHitPoints;

    /// <summary>
    /// With several subscribers, each sees the amount as left by the one before, since the same
    /// variable is passed along the multicast chain.
    /// </summary>
    public void RaiseEventReduceHitPoints(ref float amount)
    {
        if (this.EventReduceHitPoints != null)
        {
            this.EventReduceHitPoints(ref amount);
        }
    }

    public void RaiseEventVulnerableSpecialStunLoop()
    {
        if (this.EventVulnerableSpecialStunLoop != null)
        {
            this.EventVulnerableSpecialStunLoop();
        }
    }

    public void RaiseEventComboStart()
    {
        if (this.EventComboStart != null)
        {
            this.EventComboStart();
        }
    }

    public void RaiseEventComboLost()
    {
        if (this.EventComboLost != null)
        {
            this.EventComboLost();
        }
    }

    public void RaiseEventComboSwipe()
    {
        if (this.EventComboSwipe != null)
        {
            this.EventComboSwipe();
        }
    }

    public void RaiseEventLastAttackStart()
    {
        if (this.EventLastAttackStart != null)
        {
            this.EventLastAttackStart();
        }
    }

    /// <summary>
    /// Ignored unless the enemy is in the attack state.
    /// </summary>
    public void OverrideSelectedCombo(int comboIndex)
    {
        if (this._fsm.CurrentState == this.StateAttack)
        {
            this.StateAttack.OverrideSelectedCombo(comboIndex);
        }
    }

    /// <summary>
    /// Speed is the default setting times the enemy's AnimSpeedMultiplier, plus a flat gain in
    /// fighting pit or contract fight missions; for example 1.0 × 1.2 + 0.1 gives 1.3.
    /// </summary>
    public void SetDefaultAnimUtilSpeed()
    {
        float animSpeed = this.mDefaultAnimSpeed.Value * this.EnemyData.AnimSpeedMultiplier;
        if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
        {
            animSpeed += Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().AnimSpeedGain;
        }
        else if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsContractFight)
        {
            animSpeed += Singleton<HdContractFightEventDataManager>.Instance.AnimSpeedGain();
        }
        this.AnimationUtil.TimeScale = animSpeed;
    }

    /// <summary>
    /// Counts the stage variations in the enemy data; the highest valid stage is this minus one.
    /// </summary>
    public int TotalStageVariations()
    {
        return this._enemyData.EnemyStageVariationList.Count;
    }

    /// <summary>
    /// Each hand model is shown or hidden only if it exists.
    /// </summary>
    public void SetDefaultWeaponVisibility(bool visible)
    {
        if (this._modelSpawner.ModelLeftHandInstance != null)
        {
            this._modelSpawner.ModelLeftHandInstance.SetActive(visible);
        }
        if (this._modelSpawner.ModelRightHandInstance != null)
        {
            this._modelSpawner.ModelRightHandInstance.SetActive(visible);
        }
    }

    /// <summary>
    /// Both settings handlers reapply distance and rotation together, the same placement
    /// PostLoadStart and Restart use, so a settings change moves the enemy at once.
    /// </summary>
    private void OnEnemyDistanceChange(SettingsValue val)
    {
        this.mGameObject.transform.localPosition = new Vector3(0f, 0f, this.mDistanceFromPlayer.Value);
        this.mGameObject.transform.localEulerAngles = new Vector3(0f, this.mRotationWrtPlayer.Value, 0f);
    }

    private void OnEnemyRotationChange(SettingsValue val)
    {
        this.mGameObject.transform.localPosition = new Vector3(0f, 0f, this.mDistanceFromPlayer.Value);
        this.mGameObject.transform.localEulerAngles = new Vector3(0f, this.mRotationWrtPlayer.Value, 0f);
    }

    /// <summary>
    /// Recomputes the whole speed with mission gains rather than taking the new setting value
    /// alone.
    /// </summary>
    private void OnAnimSpeedChange(SettingsValue val)
    {
        this.SetDefaultAnimUtilSpeed();
    }
 
    /// <summary>
    /// Must run before the model callback and PostLoadStart, since it sets the data that
    /// ResetFightStats, the settings handlers and OnModelInitialized read. The current game mode is
    /// expected to be a FightScene, as fightScene is used without a null check.
    /// </summary>
    public void Init(IPlayerController playerController, EnemyData enemyData, CombatTime combatTime, Transform combatPosition)
    {
        this.CanChangeAttackStage = true;
        this.mUnusedTextures = new List<Texture2D>();
        FightScene fightScene = Main.Instance.CurrentGameMode is FightScene ? (FightScene)Main.Instance.CurrentGameMode : null;
        this.mGestureController = fightScene.GestureController;
        this._playerController = playerController;
        this._enemyData = enemyData;
        // Runtime stamina is built from the enemy's stamina data.
        this.mEnemyRunTimeData = new EnemyRunTimeData(enemyData.EnemyStats.StaminaData);
        this._combatTime = combatTime;
        this._modelSpawner = new ModelSpawner();
        // Setting keys are used exactly as written and must match the keys in the settings store.
        this.mDefaultAnimSpeed = Main.Instance.Settings.GetFloat("default_enemy_anim_speed");
        this.mDefaultAnimSpeed.changedEvent += this.OnAnimSpeedChange;
        this.mDistanceFromPlayer = Main.Instance.Settings.GetFloat("enmey_distance_from_player");
        this.mDistanceFromPlayer.changedEvent += this.OnEnemyDistanceChange;
        this.mRotationWrtPlayer = Main.Instance.Settings.GetFloat("enmey_rotation_wrt_player");
        this.mRotationWrtPlayer.changedEvent += this.OnEnemyRotationChange;
        // Needs _enemyData assigned above, so it cannot move earlier.
        this.ResetFightStats();
        this._currentStage = 0;
        this._effectsController = CombatController.Instance.GeneralEffectsController;
        this._leftWeaponTrail = fightScene.LeftWeaponTrail;
        this._rightWeaponTrail = fightScene.RightWeaponTrail;
        // The spawner calls OnModelInitialized once the model is ready; the last argument tells it
        // whether the enemy is a boss.
        this._modelSpawner.InitEnemy(this._enemyData.FightStyle, this._enemyData.EnemyVisual, new ModelSpawner.OnInitialized(this.OnModelInitialized), this._enemyData.Type == EnemyData.eType.Boss);
        // The model sits under this controller's object, so the placement from the settings moves
        // it.
        this._modelSpawner.SetParent(this.mGameObject.transform);
    }

    /// <summary>
    /// Wires everything that needs the spawned model: animation, gore nodes, hand objects, trail
    /// and spawner nodes, then effects, the sound event listener, animation speed and the tag
    /// trail.
    /// </summary>
    private void OnModelInitialized(ModelSpawner spawner)
    {
        this._animationUtil = this._modelSpawner.AnimationUtil;
        this._animationUtil.Init();
        this._goreHeadLostNode = this._modelSpawner.GetGoreHeadLostNode();
        this._goreHeadBreakNode = this._modelSpawner.GetGoreHeadBreakNode();
        this._neckBloodSpawner = this._modelSpawner.GetNeckBloodNode();
        // Renames the model instance to the enemy id.
        this._modelSpawner.ModelInstance.name = this._enemyData.Id;
        // For Claws a new empty object is made for each hand; other styles use the hand model
        // transforms when those models exist.
        if (this.EnemyDataWrapper.FightStyle == CombatEnums.FightStyles.Claws)
        {
            this._rightHandObject = new GameObject().transform;
            this._leftHandObject = new GameObject().transform;
        }
        else
        {
            if (this._modelSpawner.ModelRightHandInstance != null)
            {
                this._rightHandObject = this._modelSpawner.ModelRightHandInstance.transform;
            }
            if (this._modelSpawner.ModelLeftHandInstance != null)
            {
                this._leftHandObject = this._modelSpawner.ModelLeftHandInstance.transform;
            }
        }
        this._rightHandNode = this._modelSpawner.GetRightHandNode();
        this._leftHandNode = this._modelSpawner.GetLeftHandNode();
        // Trail endpoints are looked up by node name on each hand and may be null when a hand
        // model lacks them.
        this.mLeftTrailEdge = this._modelSpawner.GetLeftHandNode("WeaponTrailEdge");
        this.mLeftTrailBase = this._modelSpawner.GetLeftHandNode("WeaponTrailBase");
        this.mRightTrailEdge = this._modelSpawner.GetRightHandNode("WeaponTrailEdge");
        this.mRightTrailBase = this._modelSpawner.GetRightHandNode("WeaponTrailBase");
        // Each spawner node is looked up once to test and again to read it.
        if (this._modelSpawner.GetLeftHandNode("SparkSpawner") != null)
        {
            this._enemyLeftSparkSpawner = this._modelSpawner.GetLeftHandNode("SparkSpawner").transform;
        }
        if (this._modelSpawner.GetRightHandNode("SparkSpawner") != null)
        {
            this._enemyRightSparkSpawner = this._modelSpawner.GetRightHandNode("SparkSpawner").transform;
        }
        if (this._modelSpawner.GetLeftHandNode("ParrySpawner") != null)
        {
            this._enemyLeftParrySpawner = this._modelSpawner.GetLeftHandNode("ParrySpawner").transform;
        }
        if (this._modelSpawner.GetRightHandNode("ParrySpawner") != null)
        {
            this._enemyRightParrySpawner = this._modelSpawner.GetRightHandNode("ParrySpawner").transform;
        }
        // SetEnemyEffects must follow the lookups above, as it hands these nodes to the trails and
        // the effects controller.
        this.SetEnemyEffects();
        this._modelSpawner.EventListener.Init(false, this.SoundController);
        // AnimationUtil exists only from this method on, so speed can now be set.
        this.SetDefaultAnimUtilSpeed();
        // The tag trail follows the head-lost node and the node named EAnkle_R, then starts
        // disabled.
        this.mTagTrail.Init(this._modelSpawner.GetGoreHeadLostNode(), this._modelSpawner.GetNodeInModel("EAnkle_R"), this.AnimationUtil);
        this.mTagTrail.DisableEffect();
    }

    /// <summary>
    /// Merges the body, hand and head textures of one material property into one atlas: the body
    /// texture is copied to RGBA32 at its own size, each part is converted to 256×256 and written
    /// into a fixed rect (right hand at 0,512, left hand at 256,512, head at 0,768), then the atlas
    /// is compressed, set on all four materials and the source textures are unloaded.
    /// </summary>
    private void CreateAndSetAtlas(string fieldName, bool saveForDebugging, string filename)
    {
        this.mUnusedTextures.Clear();

        Renderer bodyRenderer = this._modelSpawner.ModelBodyInstance.GetComponentInChildren<Renderer>();
        if (bodyRenderer != null)
        {
            Material material = bodyRenderer.material;
            Texture2D bodyTexture = material.GetTexture(fieldName) as Texture2D;
            
            // The body texture is queued for unloading even when it is null.
            this.mUnusedTextures.Add(bodyTexture);
            
            if (bodyTexture != null)
            {
                Texture2D atlas = HdUtils.ChangeCompressFormatToRGBA32(bodyTexture, bodyTexture.width, bodyTexture.height);
                Renderer rightHandRenderer = this._modelSpawner.ModelRightHandInstance.GetComponentInChildren<Renderer>();
                
                if (rightHandRenderer != null)
                {
                    Texture2D partTexture = rightHandRenderer.material.GetTexture(fieldName) as Texture2D;
                    Texture2D rgbaPartTexture = HdUtils.ChangeCompressFormatToRGBA32(partTexture, 256, 256);
                    Rect rect = new Rect(0, 512, 256, 256);
                    HdUtils.UpdateAtlas(ref atlas, rgbaPartTexture, rect);

                    this.mUnusedTextures.Add(partTexture);
                }

                Renderer leftHandRenderer = this._modelSpawner.ModelLeftHandInstance.GetComponentInChildren<Renderer>();
                if (leftHandRenderer != null)
                {
                    Texture2D partTexture = leftHandRenderer.material.GetTexture(fieldName) as Texture2D;
                    Texture2D rgbaPartTexture = HdUtils.ChangeCompressFormatToRGBA32(partTexture, 256, 256);
                    Rect rect = new Rect(256, 512, 256, 256);
                    HdUtils.UpdateAtlas(ref atlas, rgbaPartTexture, rect);

                    this.mUnusedTextures.Add(partTexture);
                }

                Renderer headRenderer = this._modelSpawner.ModelHeadInstance.GetComponentInChildren<Renderer>();
                if (headRenderer != null)
                {
                    Texture2D partTexture = headRenderer.material.GetTexture(fieldName) as Texture2D;
                    Texture2D rgbaPartTexture = HdUtils.ChangeCompressFormatToRGBA32(partTexture, 256, 256);
                    Rect rect = new Rect(0, 768, 256, 256);
                    HdUtils.UpdateAtlas(ref atlas, rgbaPartTexture, rect);

                    this.mUnusedTextures.Add(partTexture);
                }

                // Debug option that writes the atlas as a PNG under the app root, named by
                // filename.
                if (saveForDebugging)
                {
                    byte[] pngBytes = atlas.EncodeToPNG();
                    string path = OutputFile.getAppRoot() + filename + ".png";

                    File.WriteAllBytes(path, pngBytes);
                }
                
                // Compression comes after the PNG dump, so the saved file holds the RGBA32 atlas.
                atlas.Compress(false);

                bodyRenderer.material.SetTexture(fieldName, atlas);
                rightHandRenderer.material.SetTexture(fieldName, atlas);
                leftHandRenderer.material.SetTexture(fieldName, atlas);
                headRenderer.material.SetTexture(fieldName, atlas);

                // Unloads each replaced source texture and empties the list.
                while (this.mUnusedTextures.Count > 0)
                {
                    Resources.UnloadAsset(this.mUnusedTextures[0]);
                    this.mUnusedTextures.RemoveAt(0);
                }
            }
        }
    }

    /// <summary>
    /// Remaps a mesh's UVs into a quarter-size cell: u' = XOffset + 0.25u and v' = 0.5 + yOffset +
    /// 0.25v. With XOffset 0.25 and yOffset 0, the UV (1, 1) maps to (0.5, 0.75).
    /// </summary>
    private void ChangeUVForNewAtlas(MeshFilter meshFilter, float XOffset, float yOffset)
    {
        // Edits a local array and assigns it back to the mesh as a whole.
        Vector2[] uv = meshFilter.mesh.uv;
        for (int i = 0; i < uv.Length; i++)
        {
            uv[i].x = XOffset + uv[i].x * 0.25f;
            uv[i].y = 0.5f + yOffset + uv[i].y * 0.25f;
        }
        meshFilter.mesh.uv = uv;
    }

    /// <summary>
    /// Resets hit points and player stamina drain from the enemy stats and, in generic and fighting
    /// pit missions, raises them when the player is below the battle's recommended attack or
    /// stamina.
    /// </summary>
    public void ResetFightStats()
    {
        this.mTotalHitPoints = this._enemyData.EnemyStats.HitPoints;
        this._currentHitPoints = this.mTotalHitPoints;
        this._playerStaminaDrain = this._enemyData.EnemyStats.StaminaData.PlayerStaminaReductionFactor;
        eMissionType missionType = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentMissionData.MissionType;
        if (missionType == eMissionType.GenericMission || missionType == eMissionType.FightingPit)
        {
            float totalAttackPower = Main.Instance.playerProfile.PlayerManager.CurrentPlayer.Config.Stats.TotalAttackPower;
            float recommendedValue = Main.Instance.playerProfile.LabourManager.CurrentBattleData.GetRecommendedValue(RuleProperty.Attack, 0);
            if (recommendedValue > totalAttackPower)
            {
                // Recommended attack 200 and player attack 150 give (200 - 150) / 200 × 100 = 25;
                // if GetDifficultyGain(25) returns 10, total hit points of 1000 rise by 100 to
                // 1100.
                float attackDifferencePercentage = (recommendedValue - totalAttackPower) / recommendedValue * 100f;
                float differenceGainPercentage = Main.Instance.playerProfile.LabourManager.CurrentLabour.LabourData.GetDifficultyGain(attackDifferencePercentage);
                float hitPointsGain = this.mTotalHitPoints * differenceGainPercentage / 100f;
                Debug.Log(string.Format("Player Attack:{0}/{1} ,differPer:{2}, GainPer:{3}  Enemy Health Increased {4} to {5}  ", new object[]
                {
                    totalAttackPower,
                    recommendedValue,
                    attackDifferencePercentage,
                    differenceGainPercentage,
                    this.mTotalHitPoints,
                    this.mTotalHitPoints + hitPointsGain
                }));
                this.mTotalHitPoints += hitPointsGain;
            }
            // Same scheme for stamina: the shortfall percentage scales _playerStaminaDrain instead
            // of hit points.
            float totalFightStamina = Main.Instance.playerProfile.PlayerManager.CurrentPlayer.Config.Stats.TotalFightStamina;
            float recommendedValue2 = Main.Instance.playerProfile.LabourManager.CurrentBattleData.GetRecommendedValue(RuleProperty.Stamina, 0);
            if (recommendedValue2 > totalFightStamina)
            {
                float staminaDifferencePercentage = (recommendedValue2 - totalFightStamina) / recommendedValue2 * 100f;
                float differenceGainPercentage2 = Main.Instance.playerProfile.LabourManager.CurrentLabour.LabourData.GetDifficultyGain(staminaDifferencePercentage);
                float staminaDrainGain = this._playerStaminaDrain * differenceGainPercentage2 / 100f;
                Debug.Log(string.Format("Player Stamina:{0}/{1} ,differPer:{2}, GainPer:{3}  EnemyStaminaDrain Increased {4} to {5}  ", new object[]
                {
                    totalFightStamina,
                    recommendedValue2,
                    staminaDifferencePercentage,
                    differenceGainPercentage2,
                    this._playerStaminaDrain,
                    this._playerStaminaDrain + staminaDrainGain
                }));
                this._playerStaminaDrain += staminaDrainGain;
            }
        }
        // Current hit points are set again after the gains so the enemy starts at the raised
        // total.
        this._currentHitPoints = this.mTotalHitPoints;
    }

    /// <summary>
    /// Sets hit points to 0 without raising EventEnemyDied or EventHitPointsChanged; IsEnemyAlive
    /// then returns false.
    /// </summary>
    public void KillEnemy()
    {
        this._currentHitPoints = 0f;
    }

    /// <summary>
    /// SoundController must be assigned; each named clip bank from the fight style's sound data is
    /// loaded into its matching slot.
    /// </summary>
    public void SetupSoundController()
    {
        this._soundController.SetEnemySoundData(this._enemyData.EnemyFightStyle.EnemySounds);
        this._soundController.SetIntroBank(this._enemyData.EnemyFightStyle.EnemySounds.LoadAudioClips("intro"));
        this._soundController.SetPreVictoryBank(this._enemyData.EnemyFightStyle.EnemySounds.LoadAudioClips("pre_victory"));
        this._soundController.SetWeakAttackBank(this._enemyData.EnemyFightStyle.EnemySounds.LoadAudioClips("weak"));
        this._soundController.SetStrongAttackBank(this._enemyData.EnemyFightStyle.EnemySounds.LoadAudioClips("strong"));
        this._soundController.SetBlockBank(this._enemyData.EnemyFightStyle.EnemySounds.LoadAudioClips("block"));
        this._soundController.SetDamageWeakBank(this._enemyData.EnemyFightStyle.EnemySounds.LoadAudioClips("damage_weak"));
        this._soundController.SetDamageStrongBank(this._enemyData.EnemyFightStyle.EnemySounds.LoadAudioClips("damage_strong"));
        this._soundController.SetRaiseShieldBank(this._enemyData.EnemyFightStyle.EnemySounds.LoadAudioClips("raise_shield"));
        this._soundController.SetSlowDownBank(this._enemyData.EnemyFightStyle.EnemySounds.LoadAudioClips("slow_down"));
        this._soundController.SetVoiceOverBank(this._enemyData.EnemyFightStyle.EnemySounds.LoadAudioClips("voice_over"));
        this._soundController.SetScreamsBank(this._enemyData.EnemyFightStyle.EnemySounds.LoadAudioClips("screams"));
        this._soundController.SetEffectsBank(this._enemyData.EnemyFightStyle.EnemySounds.LoadAudioClips("effects"));
        this._soundController.SetCombatBank(this._enemyData.EnemyFightStyle.EnemySounds.LoadAudioClips("combat"));
        this._soundController.SetDeathClip(this._enemyData.EnemyFightStyle.EnemySounds.LoadAudioClips("deathClip"));
    }

    /// <summary>
    /// Queues the idle state through SetNextState.
    /// </summary>
    public void ForceIdle()
    {
        this._fsm.SetNextState(this.StateIdle);
    }

    /// <summary>
    /// Pauses animation and the state machine; the vulnerable combo panel is hidden only when
    /// CombatController has not already paused the character controllers.
    /// </summary>
    public void Pause()
    {
        this._paused = true;
        this.AnimationUtil.Pause();
        this._fsm.Pause();
        if (!CombatController.Instance.CharacterControllersPaused && this._fsm.CurrentState == this.StateVulnerable)
        {
            this.StateVulnerable.SetComboPanelEnable(false);
        }
    }

    /// <summary>
    /// Resumes animation only if CanAnimate allows it; the combo panel is shown again whenever the
    /// enemy is vulnerable.
    /// </summary>
    public void Resume()
    {
        this._paused = false;
        if (this._canAnimate)
        {
            this.AnimationUtil.Resume();
        }
        this._fsm.Resume();
        if (this._fsm.CurrentState == this.StateVulnerable)
        {
            this.StateVulnerable.SetComboPanelEnable(true);
        }
    }

    /// <summary>
    /// Places the enemy from the settings, records that world position as InitialPosition, takes
    /// the next team slot and builds the state machine before announcing the enemy, so listeners of
    /// EventEnemyInitialized find a ready state machine.
    /// </summary>
    public void PostLoadStart()
    {
        this.mGameObject.transform.localPosition = new Vector3(0f, 0f, this.mDistanceFromPlayer.Value);
        this.mGameObject.transform.localEulerAngles = new Vector3(0f, this.mRotationWrtPlayer.Value, 0f);
        this.mInitialPosition = this.mGameObject.transform.position;
        // The slot is read before the shared counter is incremented at the end of this method.
        this.mTeamMemberId = CombatController.Instance.EnemyTeamSize;
        this.InitStateMachine();
        if (this.EventEnemyInitialized != null)
        {
            this.EventEnemyInitialized(CombatEnums.Character.Enemy, CombatController.Instance.EnemyTeamSize);
        }
        CombatController.Instance.EnemyTeamSize += 1u;
    }

    /// <summary>
    /// Creates every state anew and hands them to a new Fsm that starts in StateBlank; the
    /// second-chance state takes mTeamMemberId, so the slot must be set before this call.
    /// </summary>
    public void InitStateMachine()
    {
        this._stateIdle = new EnemyStateIdle();
        this._stateAttack = new EnemyStateAttack();
        this._stateBlock = new EnemyStateBlock();
        this._stateSecondChance = new EnemyStateSecondChance(this.mTeamMemberId);
        this._stateVulnerable = new EnemyStateVulnerable();
        this._stateCinematics = new EnemyStateCinematics();
        this._stateVictory = new EnemyStateVictory();
        this._stateDead = new EnemyStateDead();
        this._stateBlank = new EnemyStateBlank();
        this._stateFinishingMove = new EnemyStateFinishingMove();
        this.mStateComboAttack = new EnemyStateComboAttack();
        this.m_StateTaggedOut = new EnemyStateTaggedOut();
        this.m_StateTaggedIn = new EnemyStateTaggedIn();
        Fsm<EnemyController>.StateBase[] states = new Fsm<EnemyController>.StateBase[]
        {
            this.StateIdle,
            this.StateAttack,
            this.StateBlock,
            this.StateSecondChance,
            this.StateCinematics,
            this.StateVulnerable,
            this.StateVictory,
            this.StateDead,
            this.StateTaggedOut,
            this.StateTaggedIn,
            this.StateBlank,
            this.StateFinishingMove,
            this.StateComboAttack
        };
        this._fsm = new Fsm<EnemyController>(this, states, this.StateBlank);
    }

    /// <summary>
    /// Returns the enemy to its pre-fight condition for a new round: stops animation, restores
    /// speed, trails, stats, stage and flags, builds a fresh state machine, takes a new team slot
    /// and puts the hand objects back on the hand nodes.
    /// </summary>
    public void Restart()
    {
        this._isVictorious = false;
        // Time.timeScale is global, so this resets time for the whole game, not only this enemy.
        UnityEngine.Time.timeScale = 1f;
        this._animationUtil.Stop();
        this.SetDefaultAnimUtilSpeed();
        this._rightWeaponTrail.DisableEffect();
        this._leftWeaponTrail.DisableEffect();
        this.ResetFightStats();
        this._currentStage = 0;
        this.mTeamMemberId = CombatController.Instance.EnemyTeamSize;
        this.InitStateMachine();
        // Listeners learn of the full hit points with a zero change.
        if (this.EventHitPointsChanged != null)
        {
            this.EventHitPointsChanged(this._currentHitPoints, this.mTotalHitPoints, 0f, null);
        }
        if (this.EventStaminaChanged != null)
        {
            this.EventStaminaChanged(0f);
        }
        this._intro = true;
        this._paused = false;
        this._canUpdate = true;
        this._canAnimate = true;
        this._canExitIdleToAttack = true;
        this._enemyImmortal = false;
        this._additionalDamage = 0f;
        this.mGameObject.transform.localPosition = new Vector3(0f, 0f, this.mDistanceFromPlayer.Value);
        this.mGameObject.transform.localEulerAngles = new Vector3(0f, this.mRotationWrtPlayer.Value, 0f);
        // The right hand object must exist here; the left one is checked because it may be null.
        this.ChangeNode("AttachRightHand");
        if (this._leftHandObject != null)
        {
            this.ChangeNode("AttachLeftHand");
        }
        if (this.EventEnemyInitialized != null)
        {
            this.EventEnemyInitialized(CombatEnums.Character.Enemy, CombatController.Instance.EnemyTeamSize);
        }
        CombatController.Instance.EnemyTeamSize += 1u;
        // Stamina reset and damage texture clearing act on the new attack and vulnerable states
        // built above.
        this.EnemyRunTimeData.ResetCurrentStamina();
        this._stateAttack.ClearDamageTexture();
        this._stateVulnerable.ClearDamageTexture();
    }

    /// <summary>
    /// Does nothing while CanUpdate is false, so the Fsm, violence tracking and stamina
    /// regeneration stop together.
    /// </summary>
    public void Update()
    {
        if (!this._canUpdate)
        {
            return;
        }
        this._fsm.Update();
        this.UpdateViolenceCfg();
        this.StaminaRegen();
    }

    /// <summary>
    /// Regenerates only while below TotalBaseStamina. The rate is the inactive rate when tagged
    /// out, the safe rate when vulnerable and open for a player combo with stamina not above the
    /// safe level, and the normal rate otherwise. The amount is BaseStamina × rate × RealDeltaTime:
    /// 100 × 0.05 × 0.02 gives 0.1 per frame.
    /// </summary>
    private void StaminaRegen()
    {
        if (mEnemyRunTimeData.CurrentFightStamina < mEnemyRunTimeData.TotalBaseStamina)
        {
            float staminaRegenrateFactor;
            if(_fsm.CurrentState == StateTaggedOut){
                staminaRegenrateFactor = EnemyData.EnemyStats.StaminaData.InactiveStaminaRegenerationRate;
            }
            else if(_fsm.CurrentState == StateVulnerable && !this.HasSafeAmountOfStamina() && IsOpenForPlayerCombo){
                staminaRegenrateFactor = EnemyData.EnemyStats.StaminaData.SafeStaminaRegenFactor;
            }
            else{
                staminaRegenrateFactor = EnemyData.EnemyStats.StaminaData.StaminaRegenrationRate;
            }
            float amount = this.EnemyData.EnemyStats.StaminaData.BaseStamina * staminaRegenrateFactor * CombatTimeWrapper.RealDeltaTime;
            mEnemyRunTimeData.CurrentFightStamina += amount;
            if (this.EventStaminaChanged != null)
            {
                this.EventStaminaChanged(amount);
            }
        }
    }

    /// <summary>
    /// Refills stamina to TotalBaseStamina and reports the amount added; when already full it
    /// returns early and raises no event.
    /// </summary>
    public void ResetStaminaToSafeLimit()
    {
        if(mEnemyRunTimeData.CurrentFightStamina == mEnemyRunTimeData.TotalBaseStamina){
            return;
        }

        float amount = mEnemyRunTimeData.TotalBaseStamina - mEnemyRunTimeData.CurrentFightStamina;
        mEnemyRunTimeData.CurrentFightStamina = mEnemyRunTimeData.TotalBaseStamina;
        if (EventStaminaChanged != null)
        {
            EventStaminaChanged(amount);
        }
    }

    /// <summary>
    /// Switches straight to the cinematics state with SetState.
    /// </summary>
    public void StartCinematics()
    {
        this._fsm.SetState(this.StateCinematics);
    }

    public EnemyFightStyleData.EnemyCinematicsData GetCinematics()
    {
        return this._enemyData.EnemyFightStyle.EnemyCinematics;
    }

    /// <summary>
    /// Reacts only when the platform violence setting differs from the last one seen: turning it
    /// off clears damage textures on the attack and vulnerable states, turning it on re-evaluates
    /// them.
    /// </summary>
    private void UpdateViolenceCfg()
    {
        if (!Singleton<HdPlatform>.Instance.ViolenceEnabled)
        {
            if (Singleton<HdPlatform>.Instance.ViolenceEnabled != this._oldViolenceCfg)
            {
                this._oldViolenceCfg = Singleton<HdPlatform>.Instance.ViolenceEnabled;
                this.StateAttack.ClearDamageTexture();
                this.StateVulnerable.ClearDamageTexture();
            }
        }
        else if (Singleton<HdPlatform>.Instance.ViolenceEnabled != this._oldViolenceCfg)
        {
            this._oldViolenceCfg = Singleton<HdPlatform>.Instance.ViolenceEnabled;
            this.StateAttack.ReEvalDamageTexture();
            this.StateVulnerable.ReEvalDamageTexture();
        }
    }

    /// <summary>
    /// Applies one combo hit. In the player's combo window the damage is the player's current
    /// attack power times the hero-versus-enemy trait multiplier, zeroed under auto combo, then
    /// scaled by damageMultiplier, and is passed to the current state as a strong downward
    /// PlayerAttack; otherwise the state receives Attacked(null).
    /// </summary>
    public void ApplyDamage(float damageMultiplier, bool effects)
    {
        // The player's armor supplies the hit particles for the effects and is read as ItemArmor
        // on every call.
        ItemArmor playerArmor = Main.Instance.playerProfile.PlayerManager.CurrentPlayer.Equipment.Armor.Data as ItemArmor;
        if (this.IsOpenForPlayerCombo)
        {
            Debug.Log(" Apply damage to enemy in Player Combo " + damageMultiplier);
            float damageMultipler = CombatEnums.GetDamageMultipler(this._playerController.CurrentHeroData.Trait, this._enemyData.Trait);
            // Attack power 50 with trait multiplier 1.5 gives 75; damageMultiplier 2 then makes it
            // 150, or 0 under auto combo.
            float damage = Main.Instance.playerProfile.CurrentPlayerConfig.Stats.CurrentAttackPower * damageMultipler;
            if (this._playerController.IsAutoCombo)
            {
                damage = 0f;
            }
            damage *= damageMultiplier;
            
            // The multiplier is added to the vulnerable state's count even when the damage is
            // zero.
            this.StateVulnerable.AttackCountMultiplier += damageMultiplier;
            PlayerAttack playerAttack = new PlayerAttack(damage, 0f, CombatEnums.AttackType.Strong, CombatEnums.Direction.Down, 0f, 0f, this._playerController.CurrentHeroData.ComboAttackType);
            // PlayerStartedAttack is sent before Attacked so the state sees the attack begin
            // first.
            this.PlayerStartedAttack(playerAttack);
            this.Attacked(playerAttack);
            this.StateVulnerable.ShowComboDamageText();
            if (effects)
            {
                // The last flag given to the effects controller is true only on the last gesture
                // pattern, marking the final combo hit.
                if (this.mCurrentPatternIndex < this.mComboGesturePatterns.Count - 1)
                {
                    this._effectsController.GenerateComboHitEffects(this._playerController.CurrentHeroData.ComboAttackType, true, false, playerArmor.ComboEffects.HitParticles);
                }
                else
                {
                    this._effectsController.GenerateComboHitEffects(this._playerController.CurrentHeroData.ComboAttackType, true, true, playerArmor.ComboEffects.HitParticles);
                }
            }
        }
        else
        {
            if (effects)
            {
                this._effectsController.GenerateComboHitEffects(this._playerController.CurrentHeroData.ComboAttackType, true, false, playerArmor.ComboEffects.HitParticles);
            }
            this.Attacked(null);
        }
    }

    /// <summary>
    /// Treats the damage as a Weak attack.
    /// </summary>
    public void ReduceHitPoints(float amount, bool fromDebugMenu = false)
    {
        this.ReduceHitPoints(amount, CombatEnums.AttackType.Weak, fromDebugMenu);
    }

    /// <summary>
    /// Notifies CombatController of a landed hit outside a player combo, zeroes the amount for an
    /// immortal enemy, lets EventReduceHitPoints subscribers adjust it, and applies it only if it
    /// is still above 0.
    /// </summary>
    public void ReduceHitPoints(float amount, CombatEnums.AttackType attackType, bool fromDebugMenu = false)
    {
        if (!this.IsOpenForPlayerCombo)
        {
            CombatController.Instance.OnPlayerAttackLanded();
        }
        if (this._enemyImmortal)
        {
            amount = 0f;
        }
        this.RaiseEventReduceHitPoints(ref amount);
        if (amount > 0f)
        {
            this._currentHitPoints -= amount;
            if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
            {
                Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().ScoreData.AddEnemySuccessfulHitAward();
            }
            if (this.StateVulnerable != null)
            {
                this.StateVulnerable.SetDamageTexture();
            }
            // Below 1 counts as dead, matching IsEnemyAlive: hit points become exactly 0 and
            // EventEnemyDied fires; the stage is not rechecked on the killing hit.
            if (this._currentHitPoints < 1f)
            {
                this._currentHitPoints = 0f;
                if (this.EventEnemyDied != null)
                {
                    this.EventEnemyDied(fromDebugMenu);
                }
            }
            else if (this.CanChangeAttackStage)
            {
                this.VerifyStageChange(false);
            }
            // Both notifications fire after death handling, so EventEnemyDied subscribers run
            // before the hit point change is reported.
            if (this.EventHitPointsChanged != null)
            {
                this.EventHitPointsChanged(this._currentHitPoints, this.mTotalHitPoints, -1f * amount, null);
            }
            if (this.EventHitPointAmount != null)
            {
                this.EventHitPointAmount(amount);
            }
        }
    }

    /// <summary>
    /// Picks the male or female enemy animation from the set, then switches state at once.
    /// </summary>
    public void StartFinishingMove(FinishingMoveData.AnimSet animSet)
    {
        if (this._enemyData.IsMale)
        {
            this.StateFinishingMove.SetAnim(animSet.enemyAnim);
        }
        else
        {
            this.StateFinishingMove.SetAnim(animSet.femaleEnemyAnim);
        }
        this._fsm.SetState(this.StateFinishingMove);
    }

    public void SetVorpalWeapon(bool ValueToSet, ItemWeapon.WeaponTypes type)
    {
        this._shouldLoseHead = ValueToSet;
        this._weaponTypeOnPlayer = type;
    }

    /// <summary>
    /// Ends the idle phase in CombatController, sends the pre-fight camera path with this enemy's
    /// slot, and applies the effect wiring again.
    /// </summary>
    public void CombatStarted()
    {
        CombatController.Instance.OnIdleEnded();
        if (this.EventPreFightCinematics != null)
        {
            this.EventPreFightCinematics(CombatController.Instance.CombatPositionData.mPrefightCameraPath, true, this.mTeamMemberId);
        }
        this.SetEnemyEffects();
    }

    /// <summary>
    /// Flags a change only if the stage was not already 0.
    /// </summary>
    public void ResetStageVariations()
    {
        if (this._currentStage != 0)
        {
            this._currentStage = 0;
            this._changedStage = true;
        }
    }

    /// <summary>
    /// In a tutorial the stage moves only when next is true, one step at a time up to the last
    /// variation. Otherwise the stage is the highest index whose HitPointsLostPercentage, a 0 to 1
    /// fraction, the lost fraction reaches: with thresholds 0, 0.3 and 0.6, total 100 and current
    /// 55, the lost 0.45 selects stage 1.
    /// </summary>
    public void VerifyStageChange(bool next = false)
    {
        if (Singleton<TutorialManager>.Instance.IsEnabled)
        {
            if (next)
            {
                if (this._currentStage < this._enemyData.EnemyStageVariationList.Count - 1)
                {
                    this._changedStage = true;
                    this._currentStage++;
                }
            }
        }
        else
        {
            // The stage depends only on the current fraction, so it can also fall back to a lower
            // index when hit points rise; with no threshold met it is 0.
            int newStage = 0;
            float hitPointsLostPercentage = (this.mTotalHitPoints - this._currentHitPoints) / this.mTotalHitPoints;
            for (int i = 0; i < this._enemyData.EnemyStageVariationList.Count; i++)
            {
                if (hitPointsLostPercentage >= this._enemyData.EnemyStageVariationList[i].HitPointsLostPercentage)
                {
                    newStage = i;
                }
            }
            if (this._currentStage != newStage)
            {
                this._changedStage = true;
            }
            this._currentStage = newStage;
        }
    }

    public void PlayerRevived()
    {
        // Switches straight to the second-chance state.
        this._fsm.SetState(this.StateSecondChance);
    }

    /// <summary>
    /// Attacked, PlayerStartedAttack and PlayerStartedBlock forward to the current state, which
    /// must be an EnemyState for the cast to succeed.
    /// </summary>
    public CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
    {
        return ((EnemyController.EnemyState)this._fsm.CurrentState).Attacked(playerAttack);
    }

    public CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
    {
        return ((EnemyController.EnemyState)this._fsm.CurrentState).PlayerStartedAttack(playerAttack);
    }

    public void PlayerStartedBlock()
    {
        ((EnemyController.EnemyState)this._fsm.CurrentState).PlayerStartedBlock();
    }

    public float GetTotalHitPoints()
    {
        return this.mTotalHitPoints;
    }

    public Transform GetEnemyTransform()
    {
        return this.mGameObject.transform;
    }

    public Transform GetEnemyRootTransform()
    {
        return this.EnemyModelSpawner.ModelRootTransform;
    }

    /// <summary>
    /// Marks the enemy victorious unless it is already in the victory state, then queues the
    /// victory state.
    /// </summary>
    public void PlayerDied()
    {
        if (this._fsm.CurrentState != this.StateVictory)
        {
            this._isVictorious = true;
        }
        this._fsm.SetNextState(this.StateVictory);
    }

    /// <summary>
    /// Forwarded only while the player's combo window is open.
    /// </summary>
    public void ShowComboGesture()
    {
        if (this.IsOpenForPlayerCombo)
        {
            this.StateVulnerable.ShowComboGesture();
        }
    }

    public void StartComboExecution()
    {
        if (this.IsOpenForPlayerCombo)
        {
            this.StateVulnerable.StartComboExecution();
        }
    }

    /// <summary>
    /// Moves to the next gesture pattern unless already on the last, then tells the enemy's combo
    /// state when the enemy is attacking and the vulnerable state otherwise; on the last pattern
    /// the call does nothing.
    /// </summary>
    public void StartNextComboAttack()
    {
        if (this.mCurrentPatternIndex < this.mComboGesturePatterns.Count - 1)
        {
            this.mCurrentPatternIndex++;
            if (this.IsExecutingEnemyCombo)
            {
                this.StateComboAttack.StartNextComboAttack();
            }
            else
            {
                this.StateVulnerable.StartNextComboAttack();
            }
        }
    }

    public void OnPlayerDieInCombo()
    {
        if (this.IsExecutingEnemyCombo)
        {
            this.StateComboAttack.OnPlayerDieInCombo();
        }
    }

    /// <summary>
    /// Builds a strong attack with the enemy's strong attack power plus AdditionalDamage, plus a
    /// flat mission bonus: the fighting pit damage multiplier, the contract fight damage level, or
    /// for generic missions the gain from GetDifficultyGainedAttackPower.
    /// </summary>
    public EnemyAttack GetEnemyComboAttackData()
    {
        EnemyAttack enemyAttack = new EnemyAttack();
        enemyAttack.AttackType = CombatEnums.AttackType.Strong;
        enemyAttack.AttackPower = this.EnemyDataWrapper.EnemyStats.AttackPowerStrong + this.AdditionalDamage;
        eMissionType missionType = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentMissionData.MissionType;
        if (missionType == eMissionType.FightingPit)
        {
            enemyAttack.AttackPower += Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().DamageMultiplier;
        }
        else if (missionType == eMissionType.ContractFight)
        {
            enemyAttack.AttackPower += Singleton<HdContractFightEventDataManager>.Instance.GetCurrentDamageLevel();
        }
        else if (missionType == eMissionType.GenericMission || missionType == eMissionType.FightingPit)
        {
            enemyAttack.AttackPower += this.GetDifficultyGainedAttackPower(enemyAttack.AttackPower);
        }
        return enemyAttack;
    }

    /// <summary>
    /// Returns only the extra attack, not the total. Recommended health 400 and player health 300
    /// give a 25% shortfall; if GetDifficultyGain(25) returns 20, an attack of 50 gains 10. Returns
    /// 0 when the player meets the recommendation.
    /// </summary>
    public float GetDifficultyGainedAttackPower(float attack)
    {
        float totalHp = Main.Instance.playerProfile.PlayerManager.CurrentPlayer.Config.Stats.TotalHp;
        float recommendedValue = Main.Instance.playerProfile.LabourManager.CurrentBattleData.GetRecommendedValue(RuleProperty.Health, 0);
        if (recommendedValue > totalHp)
        {
            float healthDifferencePercentage = (recommendedValue - totalHp) / recommendedValue * 100f;
            float differenceGainPercentage = Main.Instance.playerProfile.LabourManager.CurrentLabour.LabourData.GetDifficultyGain(healthDifferencePercentage);
            float attackGain = attack * differenceGainPercentage / 100f;
            Debug.Log(string.Format("Player Health:{0}/{1} ,differPer:{2}, GainPer:{3}  EnemyAttacked Increased {4} to {5}  ", new object[]
            {
                totalHp,
                recommendedValue,
                healthDifferencePercentage,
                differenceGainPercentage,
                attack,
                attack + attackGain
            }));
            return attackGain;
        }
        return 0f;
    }

    public void SpawnEffectsForCombo()
    {
        // Effect names here and below are string keys handed to the effects controller.
        this._effectsController.SpawnEffectsForCombo(false, this.EnemyDataWrapper.ComboAttackType, "MagicFireHand");
    }

    /// <summary>
    /// PoleArm throws sparks, and any combo type whose name contains Magic throws flames; the two
    /// tests are separate checks.
    /// </summary>
    public void SpawnThrowEffectsForCombo(float duration, string hand)
    {
        if (this.EnemyDataWrapper.ComboAttackType == CombatEnums.ComboAttackType.PoleArm)
        {
            this._effectsController.ThrowProjectile(true, "PolArmSparkThrow", duration, hand);
        }
        if (this.EnemyDataWrapper.ComboAttackType.ToString().Contains("Magic"))
        {
            this._effectsController.ThrowFireFlames(true, "MagicFireThrow", duration, hand);
        }
    }

    public void SpawnBlastEffects()
    {
        if (this.EnemyDataWrapper.ComboAttackType == CombatEnums.ComboAttackType.PoleArm)
        {
            this._effectsController.SpawnBlastEffects(true, new string[]
            {
                "PolArmGroundBlast"
            }, "WeaponEnd");
        }
    }

    /// <summary>
    /// Dust spawns at the model's EChest_M node for every combo type, unlike the pole-arm-only
    /// effects around it.
    /// </summary>
    public void SpawnGroundDustEffects()
    {
        this._effectsController.SpawnGroundFallEffects(this._modelSpawner.ModelInstance, new string[]
        {
            "PolArmGroundDust"
        }, "EChest_M");
    }

    public void SpawnTrailEffectsForCombo()
    {
        if (this.EnemyDataWrapper.ComboAttackType == CombatEnums.ComboAttackType.PoleArm)
        {
            this._effectsController.ShowTrailEffect(true, "PolArmSparkThrow", "WeaponTrailEdge");
        }
    }

    public void SpawnIntroEffects(string type, string effect)
    {
        this._effectsController.ShowIntroEffects(type, effect, this._modelSpawner.ModelInstance);
    }

    /// <summary>
    /// Damage text comes from the enemy's combo attack state.
    /// </summary>
    public void ShowDamageText()
    {
        this.StateComboAttack.ShowComboDamageText();
    }

    /// <summary>
    /// Runs only while the window is open: closes it and refills stamina, so the enemy leaves the
    /// combo with full stamina.
    /// </summary>
    public void PlayerSuccededCombatCombo()
    {
        if (this.IsOpenForPlayerCombo)
        {
            this._stateVulnerable.PlayerSuccededCombatCombo();
            Debug.Log(" Player Succeded Combat Combo ");
            this.IsOpenForPlayerCombo = false;
            ResetStaminaToSafeLimit();
        }
    }

    /// <summary>
    /// Runs without checking IsOpenForPlayerCombo, closes the window, refills stamina and plays the
    /// combo failure sound.
    /// </summary>
    public void PlayerMissedCombatCombo()
    {
        Debug.Log(" Player Combat Combo ");
        this.StateVulnerable.PlayerMissedCombatCombo();
        this.IsOpenForPlayerCombo = false;
        ResetStaminaToSafeLimit();        
        CombatController.Instance.GameplaySounds.OnComboFailure();
    }

    /// <summary>
    /// Clears the flag before telling the player controller, so IsAnyComboActive can be false
    /// during that call.
    /// </summary>
    public void EnemyFinishedCombo()
    {
        this.IsExecutingEnemyCombo = false;
        this._playerController.EnemyFinishedCombo();
    }

    /// <summary>
    /// Starts a player combo unless one is already open or the enemy is tagged in or out: empties
    /// stamina, forces the vulnerable state with Block as the cause if not already vulnerable, then
    /// lets that state begin the combo.
    /// </summary>
    public void StartPlayerCombo()
    {
        if (!IsOpenForPlayerCombo && _fsm.CurrentState != StateTaggedIn && _fsm.CurrentState != StateTaggedOut)
        {
            mEnemyRunTimeData.CurrentFightStamina = 0f;
            if (EventStaminaChanged != null)
            {
                EventStaminaChanged(0f);
            }
            if (_fsm.CurrentState != StateVulnerable)
            {
                StateVulnerable.SetVulnerableCause(CombatEnums.VulnerableCause.Block);
                _fsm.SetState(_stateVulnerable);
            }
            StateVulnerable.StartPlayerCombo();
            if (CombatController.Instance != null)
            {
                CombatController.Instance.GameplaySounds.OnComboButtonPress();
            }
        }
    }

    /// <summary>
    /// Opens the player's window, draws a new random set of gesture patterns, resets the index and
    /// tells the player controller.
    /// </summary>
    public void OpenComboAttackOpportunity(ComboData comboData, ComboAnimData comboAnimData)
    {
        this.IsOpenForPlayerCombo = true;
        this.mComboGesturePatterns = comboData.GetRandomGesturePatterns();
        this.mCurrentPatternIndex = 0;
        this._playerController.OpenComboAttackOpportunity(comboData, comboAnimData);
    }

    /// <summary>
    /// Same setup for the enemy's own combo, which StartNextComboAttack then sends to the combo
    /// attack state.
    /// </summary>
    public void StartedEnemyCombo(ComboData comboData)
    {
        this.IsExecutingEnemyCombo = true;
        this.mComboGesturePatterns = comboData.GetRandomGesturePatterns();
        this.mCurrentPatternIndex = 0;
        this._playerController.OnEnemyComboStarted();
    }

    /// <summary>
    /// Angles turn toward the left from Up in 45 degree steps: Up 0, UpLeft 45, Left 90, DownLeft
    /// 135, Down 180, DownRight 225, Right 270, UpRight 315. Any other direction returns -1.
    /// </summary>
    public float GetAngleForDirection(CombatEnums.Direction direction)
    {
        float result = -1f;
        switch (direction)
        {
            case CombatEnums.Direction.Up:
                result = 0f;
                break;
            case CombatEnums.Direction.UpLeft:
                result = 45f;
                break;
            case CombatEnums.Direction.UpRight:
                result = 315f;
                break;
            case CombatEnums.Direction.Down:
                result = 180f;
                break;
            case CombatEnums.Direction.DownLeft:
                result = 135f;
                break;
            case CombatEnums.Direction.DownRight:
                result = 225f;
                break;
            case CombatEnums.Direction.Left:
                result = 90f;
                break;
            case CombatEnums.Direction.Right:
                result = 270f;
                break;
        }
        return result;
    }

    /// <summary>
    /// For the intro, a skipped cinematic tells the current state to finish, and with no cinematic
    /// the enemy enters the cinematics state and finishes it at once; a played, unskipped intro
    /// does nothing here. For other cinematics the enemy is forced idle when skipped or
    /// unavailable, and idle is queued in every case.
    /// </summary>
    public void FinishCinematics(bool intro, bool skiped, bool cinematicsAvailable)
    {
        if (intro)
        {
            if (cinematicsAvailable)
            {
                if (skiped)
                {
                    if (this._fsm.CurrentState != null)
                    {
                        ((EnemyController.EnemyState)this._fsm.CurrentState).FinishCinematics();
                    }
                }
            }
            else
            {
                this._fsm.SetState(this.StateCinematics);
                if (this._fsm.CurrentState != null)
                {
                    ((EnemyController.EnemyState)this._fsm.CurrentState).FinishCinematics();
                }
            }
        }
        else
        {
            if (cinematicsAvailable)
            {
                if (skiped)
                {
                    this.ForceIdle();
                }
            }
            else
            {
                this.ForceIdle();
            }
            this._fsm.SetNextState(this.StateIdle);
        }
    }

    /// <summary>
    /// Uses the same below-1 death threshold as ReduceHitPoints.
    /// </summary>
    public bool IsEnemyAlive()
    {
        return this._currentHitPoints >= 1f;
    }

    public string EnemyId()
    {
        return this._enemyData.Id;
    }

    /// <summary>
    /// Does nothing without a head model or with violence off. Beheading needs ShouldLoseHead or
    /// the id 10_06_Emperor_behead; a mace with a break node moves the head there without blood,
    /// otherwise the head-lost node is used and head blood spills. If neither node exists the head
    /// is still zeroed on its current parent.
    /// </summary>
    public void LoseHead()
    {
        if (!(this._modelSpawner.ModelHeadInstance != null))
        {
            return;
        }
        if (!Singleton<HdPlatform>.Instance.ViolenceEnabled)
        {
            return;
        }
        if (this._shouldLoseHead || this._enemyData.Id == "10_06_Emperor_behead")
        {
            if (this._weaponTypeOnPlayer == ItemWeapon.WeaponTypes.Mace && this._goreHeadBreakNode != null)
            {
                this._modelSpawner.ModelHeadInstance.gameObject.transform.parent = this._goreHeadBreakNode.transform;
            }
            else if (this._goreHeadLostNode != null)
            {
                this._modelSpawner.ModelHeadInstance.gameObject.transform.parent = this._goreHeadLostNode.transform;
                this.BloodSpill("Head");
            }
            this._modelSpawner.ModelHeadInstance.gameObject.transform.localPosition = Vector3.zero;
            this._modelSpawner.ModelHeadInstance.gameObject.transform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Head blood also needs ShouldLoseHead, so a behead by enemy id alone spills none; names other
    /// than Neck and Head are ignored.
    /// </summary>
    public void BloodSpill(string bodyPart)
    {
        if (!Singleton<HdPlatform>.Instance.ViolenceEnabled)
        {
            return;
        }
        switch (bodyPart)
        {
            case "Neck":
                this._effectsController.FlowEnemyBlood(this._neckBloodSpawner.transform, "Neck");
                break;
            case "Head":
                if (this._shouldLoseHead)
                {
                    this._effectsController.FlowEnemyBlood(this._neckBloodSpawner.transform, "Head");
                }
                break;
        }
    }

    /// <summary>
    /// Reparents a hand object onto its hand node and zeroes its local placement; unknown names do
    /// nothing.
    /// </summary>
    public void ChangeNode(string nodeToChange)
    {
        switch (nodeToChange)
        {
            case "AttachRightHand":
                this._rightHandObject.parent = this._rightHandNode.transform;
                this._rightHandObject.localPosition = Vector3.zero;
                this._rightHandObject.localRotation = Quaternion.identity;
                break;
            case "AttachLeftHand":
                this._leftHandObject.parent = this._leftHandNode.transform;
                this._leftHandObject.localPosition = Vector3.zero;
                this._leftHandObject.localRotation = Quaternion.identity;
                break;
        }
    }

    /// <summary>
    /// Falls back to WeaponAndShield when no enemy data is assigned.
    /// </summary>
    public CombatEnums.FightStyles GetEnemyFightStyle()
    {
        if (this._enemyData != null)
        {
            return this._enemyData.EnemyFightStyle.FightStyle;
        }
        return CombatEnums.FightStyles.WeaponAndShield;
    }

    /// <summary>
    /// Stops animation and deactivates the model through the spawner.
    /// </summary>
    public void HideEnemy()
    {
        this.AnimationUtil.Stop();
        this._modelSpawner.SetActive(false, true);
    }

    /// <summary>
    /// The guard keeps TagOut and TagIn from re-entering a state the enemy is already in.
    /// </summary>
    public void TagOut()
    {
        if(this._fsm.CurrentState != this.StateTaggedOut){
            this._fsm.SetState(this.StateTaggedOut);
        }
    }

    public void TagIn()
    {
        if (this._fsm.CurrentState != this.StateTaggedIn)
        {
            this._fsm.SetState(this.StateTaggedIn);
        }
    }

    /// <summary>
    /// Gives each weapon trail its edge and base nodes, then points the shared effects controller
    /// at this enemy: left spark spawner before right, right parry spawner before left, a warning
    /// when neither exists, and the ERoot_M and pos_helmet nodes when present.
    /// </summary>
    public void SetEnemyEffects()
    {
        this._leftWeaponTrail.Init(this.mLeftTrailEdge, this.mLeftTrailBase, this._animationUtil);
        this._rightWeaponTrail.Init(this.mRightTrailEdge, this.mRightTrailBase, this._animationUtil);
        if (this._enemyLeftSparkSpawner != null)
        {
            this._effectsController.EnemySparkSpawner = this._enemyLeftSparkSpawner;
        }
        else if (this._enemyRightSparkSpawner != null)
        {
            this._effectsController.EnemySparkSpawner = this._enemyRightSparkSpawner;
        }
        else
        {
            Debug.LogWarning("Missing Enemy SparkSpawner node.");
        }
        if (this._enemyRightParrySpawner != null)
        {
            this._effectsController.EnemyParrySpawner = this._enemyRightParrySpawner;
        }
        else if (this._enemyLeftParrySpawner != null)
        {
            this._effectsController.EnemyParrySpawner = this._enemyLeftParrySpawner;
        }
        else
        {
            Debug.LogWarning("Missing Enemy ParrySpawner node.");
        }
        if (this._modelSpawner != null && this._modelSpawner.GetNodeInModel("ERoot_M") != null)
        {
            this._effectsController.EnemyDefenselessFeedbackSpawn = this._modelSpawner.GetNodeInModel("ERoot_M").transform;
        }
        if (this._modelSpawner != null && this._modelSpawner.GetNodeInModel("pos_helmet") != null)
        {
            this._effectsController.EnemyBleedSpawner = this._modelSpawner.GetNodeInModel("pos_helmet").transform;
        }
    }

    /// <summary>
    /// Destroys the tag trail object, removes the settings handlers so later setting changes no
    /// longer reach this controller, frees model and sound resources, and drops the player and
    /// sound references; SoundController must be set when this runs.
    /// </summary>
    public void ClearMemory()
    {
        if (this.mTrailObj != null)
        {
            UnityEngine.Object.Destroy(this.mTrailObj);
        }
        this.mDefaultAnimSpeed.changedEvent -= this.OnAnimSpeedChange;
        this.mDistanceFromPlayer.changedEvent -= this.OnEnemyDistanceChange;
        this.mRotationWrtPlayer.changedEvent -= this.OnEnemyRotationChange;
        EnemyModelSpawner.ClearMemory(true, true);
        SoundController.Destroy();
        PlayerController = null;
        SoundController = null;
    }

    /// <summary>
    /// Tagging out is allowed only from the blank, block or idle state.
    /// </summary>
    public bool CanTagOut()
    {
        return this._fsm.CurrentState == this.StateBlank || this._fsm.CurrentState == this.StateBlock || this._fsm.CurrentState == this.StateIdle;
    }

    public bool IsIdle()
    {
        return this._fsm.CurrentState == this.StateIdle;
    }

    public bool IsAttacking()
    {
        return this._fsm.CurrentState == this.StateAttack || this._fsm.CurrentState == this.StateComboAttack;
    }

    /// <summary>
    /// Checks a named phase of the current normal attack; other names, or any state other than
    /// StateAttack including combo attacks, give false.
    /// </summary>
    public bool IsAttacking(string stage)
    {
        if (this._fsm.CurrentState == this.StateAttack)
        {
            if (stage == "Execution")
            {
                return this.StateAttack.IsExecuting();
            }
            if (stage == "Preparation")
            {
                return this.StateAttack.IsPreperation();
            }
            if (stage == "StanceOut")
            {
                return this.StateAttack.IsStanceOut();
            }
            if (stage == "Overshoot")
            {
                return this.StateAttack.IsOvershoot();
            }
        }
        return false;
    }

    /// <summary>
    /// Queues the vulnerable state only if the enemy is not already in it.
    /// </summary>
    public void SetVulnerable()
    {
        if (this._fsm.CurrentState != this.StateVulnerable)
        {
            this._fsm.SetNextState(this.StateVulnerable);
        }
    }

    public bool IsPlayingDeadAnimation()
    {
        return this.StateDead.IsPlayingDeadAnimation();
    }

    public bool IsVulnarable()
    {
        return this._fsm.CurrentState == this.StateVulnerable;
    }

    /// <summary>
    /// Subtracts the amount and clamps at 0; the clamp's upper bound is the value itself, so no
    /// ceiling applies. Listeners get the full negative amount even when the clamp cut it short.
    /// </summary>
    public void ReduceStamina(float amount, CombatEnums.VulnerableCause vulnerableCause)
    {
        mEnemyRunTimeData.CurrentFightStamina -= amount;
        mEnemyRunTimeData.CurrentFightStamina = Mathf.Clamp(mEnemyRunTimeData.CurrentFightStamina, 0f, mEnemyRunTimeData.CurrentFightStamina);
        if (this.EventStaminaChanged != null)
        {
            this.EventStaminaChanged(-1f * amount);
        }
    }

    /// <summary>
    /// Blocked during any tutorial step whose name contains Parry; otherwise true only when stamina
    /// is low.
    /// </summary>
    public bool CanEnemyGoVulnerable()
    {
        if (Singleton<TutorialManager>.Instance.IsEnabled && Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.Name.Contains("Parry"))
          return false;
        
        if (this.IsLowOnStamina())
          return true;
        else
            return false;
    }

    /// <summary>
    /// Low means below StaminaMinFactor × BaseStamina, e.g. 0.2 × 100 = 20.
    /// </summary>
    public bool IsLowOnStamina()
    {
        float minStamina = EnemyData.EnemyStats.StaminaData.StaminaMinFactor * EnemyData.EnemyStats.StaminaData.BaseStamina;
        return mEnemyRunTimeData.CurrentFightStamina < minStamina;
    }

    /// <summary>
    /// Safe means strictly above SafeStaminaFactor × BaseStamina; StaminaRegen uses it to choose
    /// the safe regeneration rate.
    /// </summary>
    public bool HasSafeAmountOfStamina()
    {
        float safeStamina = EnemyData.EnemyStats.StaminaData.SafeStaminaFactor * EnemyData.EnemyStats.StaminaData.BaseStamina;
        return mEnemyRunTimeData.CurrentFightStamina > safeStamina;
    }

    public bool IsTaggedOut()
    {
        return this._fsm.CurrentState == this.StateTaggedOut;
    }

    /// <summary>
    /// Current over total hit points, e.g. 250 / 1000 = 0.25; with float division a zero total
    /// gives NaN or infinity rather than an exception.
    /// </summary>
    public float HealthPercentage{
        get{
            return _currentHitPoints / mTotalHitPoints;
        }
    }

    /// <summary>
    /// Base for the enemy's Fsm states with do-nothing defaults: attack reactions return None,
    /// block and cinematics end do nothing, and the cinematics and damage-animation queries return
    /// false. The controller casts the current state to this type to forward player actions.
    /// </summary>
    public class EnemyState : Fsm<EnemyController>.StateBase
    {
        public override void Init(EnemyController owner, Fsm<EnemyController> fsm)
        {
            base.Init(owner, fsm);
        }

        public virtual CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
        {
            return CombatEnums.AttackedResult.None;
        }

        public virtual CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
        {
            return CombatEnums.AttackedResult.None;
        }

        public virtual void PlayerStartedBlock()
        {
        }

        public virtual void FinishCinematics()
        {
        }

        public virtual bool CanPerformCinematics()
        {
            return false;
        }

        public virtual bool IsDamageAnimPlaying()
        {
            return false;
        }
    }

}
