/*
 * Drives the player's side of a fight through a finite state machine whose states are
 * PlayerController.State subclasses. Input arrives through HandleBlock, HandleDodge,
 * HandleGesture, HandleGesturePattern and HandleCombo. These change state only after guard checks
 * such as IsAble, CanBlock, CanDodge and CanAttack pass. Enemy hits come through Attacked, which
 * settles dodges and blocks against stamina and passes the remaining damage to ReduceHp; that may
 * tag in a teammate, ask for a resurrection or move to the dead state. Update advances the
 * machine, regenerates stamina for every selected teammate, replays a queued swipe and applies
 * queued cinematics, victory and teammate changes. InitStateMachine and Init must run before
 * Setup, because Setup uses the state objects, the profile and the effects controller that they
 * set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : CharacterBase, IPlayerController, IPlayerInput
{
    #region Event Delegates
    /// <summary>
    /// Raised by RaisePlayerRageEvent after the rage count and final-blow type in
    /// CombatController's extra stats have been updated.
    /// </summary>
    public delegate void OnPlayerRage();
    public event OnPlayerRage onPlayerRage;

    /// <summary>
    /// Raised by RaisePlayerDodgeEvent, which, unlike the other Raise methods, touches no combat
    /// statistics.
    /// </summary>
    public delegate void OnPlayerDodge();
    public event OnPlayerDodge onPlayerDodge;

    public delegate void OnPlayerBlock();
    public event OnPlayerBlock onPlayerBlock;

    public delegate void OnPlayerSlash();
    public event OnPlayerSlash onPlayerSlash;

    /// <summary>
    /// The name passed to RaisePlayerParryEvent is forwarded unchanged after the parry counter is
    /// incremented.
    /// </summary>
    public delegate void OnPlayerParry(string playerName);
    public event OnPlayerParry onPlayerParry;

    public delegate void OnPlayerScratch();
    public event OnPlayerScratch onPlayerScratch;

    /// <summary>
    /// Signature of EventReduceHitPoints; ReduceHp raises it with the damage after god mode and the
    /// tutorial low-health rule may already have cut it to zero, so subscribers can receive 0.
    /// </summary>
    public delegate void ReduceHitPointsHandler(float amount);

    #endregion
    /// <summary>
    /// Built by InitStateMachine and null until then; most methods dereference it without a check,
    /// so InitStateMachine must run before Update, input handling or damage. Only SetBlankState,
    /// CurrentStateName and Resume guard against null.
    /// </summary>
    private Fsm<PlayerController> _fsm;

    #region State Objects
    /// <summary>
    /// Each state object is created once per InitStateMachine call and reused for every visit; the
    /// rest of the class tests the current state by comparing references against these instances.
    /// </summary>
    private PlayerStateIdle _stateIdle;
    private PlayerStateAttack _stateAttack;
    private PlayerStateBlock _stateBlock;
    private PlayerStateDodge _stateDodge;
    private PlayerStateCinematics _stateCinematics;
    private PlayerStateDamage _stateDamage;
    private PlayerStateVictory _stateVictory;
    private PlayerStateDead _stateDead;
    private PlayerStateBlank _stateBlank;
    private PlayerStateRecoverFromDead _stateRecoverFromDead;
    private PlayerStateComboAttack mStateComboAttack;

    private PlayerStateTagIn mStateTagIn;
    private PlayerStateTagOut mStateTagOut;
    private PlayerStateVulnerable mStateVulnerable;
    private PlayerStateFinishingMove mFinishingMove;

    /// <summary>
    /// A transition deferred while an enemy combo is running; TagOut stores StateTagOut here.
    /// EnemyFinishedCombo applies it and resets it to null, but only while at least one selected
    /// teammate still has 1 HP or more.
    /// </summary>
    private PlayerController.State mPendingState;

    public PlayerStateIdle StateIdle
    {
        get { return _stateIdle; }
    }

    public PlayerStateAttack StateAttack
    {
        get { return _stateAttack; }
    }

    public PlayerStateBlock StateBlock
    {
        get { return _stateBlock; }
    }

    public PlayerStateDodge StateDodge
    {
        get { return _stateDodge; }
    }

    public PlayerStateCinematics StateCinematics
    {
        get { return _stateCinematics; }
    }

    public PlayerStateDamage StateDamage
    {
        get { return _stateDamage; }
    }

    public PlayerStateVictory StateVictory
    {
        get { return _stateVictory; }
    }

    public PlayerStateDead StateDead
    {
        get { return _stateDead; }
    }

    public PlayerStateBlank StateBlank
    {
        get { return _stateBlank; }
    }

    public PlayerStateRecoverFromDead StateRecoverFromDead
    {
        get { return _stateRecoverFromDead; }
    }

    public PlayerStateVulnerable StateVulnerable
    {
        get { return mStateVulnerable; }
    }

    public PlayerStateComboAttack StateComboAttack
    {
        get { return mStateComboAttack; }
    }

    public PlayerStateTagIn StateTagIn
    {
        get { return mStateTagIn; }
    }

    public PlayerStateTagOut StateTagOut
    {
        get { return mStateTagOut; }
    }

    public PlayerStateFinishingMove StateFinishingMove
    {
        get { return mFinishingMove; }
    }

    /// <summary>
    /// Exposes the deferred state so that other code can queue or clear a transition that
    /// EnemyFinishedCombo will apply.
    /// </summary>
    public PlayerController.State PendingState
    {
        get { return mPendingState; }
        set { mPendingState = value; }
    }

    #endregion

    /// <summary>
    /// The object passed to the constructor; SetPlayerActive parents the active teammate's model
    /// spawner to its transform, and Init and Restart zero its local pose.
    /// </summary>
    private GameObject mGameObject;
    private SettingsFloat mDefaultAnimSpeed;
    /// <summary>
    /// Set to true by HandleGesturePattern when a swipe completes the required combo pattern;
    /// PlayerComboMissed and StartNextComboDefense reset it to false.
    /// </summary>
    private bool mIsSwipeDoneCorrectly = false;

    /// <summary>
    /// Returns the object given to the constructor, renamed "PlayerController" there.
    /// </summary>
    public GameObject gameObject
    {
        get { return mGameObject; }
    }

    public SettingsFloat DefaultAnimSpeed
    {
        get { return mDefaultAnimSpeed; }
    }

    public bool IsSwipeDoneCorrectly
    {
        get { return mIsSwipeDoneCorrectly; }
        set { mIsSwipeDoneCorrectly = value; }
    }

    #region Controller Events
    /// <summary>
    /// Plain public delegate fields rather than events, so any holder can assign, replace or invoke
    /// them directly; each place in this class that raises one checks it for null first.
    /// </summary>
    public Action EventPlayerDied;
    public Action<CombatEnums.Character> EventPlayerInitialized;
    public Action<CombatEnums.Character> EventCinematicsFinished;
    /// <summary>
    /// Raised before the HP change is applied, with the possibly zeroed damage amount.
    /// </summary>
    public ReduceHitPointsHandler EventReduceHitPoints;
    public Action<bool> EventEnableButtons;
    public Action<bool> EventEnableBlock;
    public Action<CombatEnums.DodgeDirection, bool> EventEnableDodge;
    public Action<bool> EventEnableButtonMenuPotion;
    public Action<ItemPotion.PotionType, bool> EventEnablePotion;
    public Action<bool> EventEnableHealthPotion;
    public Action<bool> EventEnableAttackPowerPotion;
    public Action<bool> EventEnableStaminaPotion;
    public Action<bool> EventSetGuiVisible;
    public Action<bool> EventSetBlockVisible;
    public Action<CombatEnums.DodgeDirection, bool> EventSetDodgeVisible;
    public Action<bool> EventSetPotionMenuVisible;
    public Action<ItemPotion.PotionType, bool> EventSetPotionVisible;
    public Action<ItemPotion.PotionType, bool> EventSetBuffIconRender;
    /// <summary>
    /// Together with the Handle and Enable members, these mirror input and button state to the GUI;
    /// the controller itself only ever raises them.
    /// </summary>
    public Action<CombatEnums.DodgeDirection, bool> EventDodgePressed;
    public Action<bool> EventBlockPressed;
    public Action EventBlockDamage;
    public Action<ItemPotion.PotionType> EventPotionPressed;
    public Action<ItemPotion.PotionType> EventUpdatePotionGui;
    public Action EventUpdatePotionGetMore;
    /// <summary>
    /// Arguments are current HP, signed HP change (negative for damage, 0 after Restart), total HP,
    /// and the enemy attack or null.
    /// </summary>
    public Action<float, float, float, EnemyAttack> EventHitPointsChanged;
    /// <summary>
    /// Arguments are current fight stamina, total fight stamina and the signed change just applied,
    /// with a negative value for drains and 0 for plain refreshes.
    /// </summary>
    public Action<float, float, float> EventFightStaminaChangedHandler;
    public Action EventUpdateOutOfStamina;
    /// <summary>
    /// Raised with true when a block leaves stamina low and with false from StaminaRegen once
    /// stamina is back above the low limit.
    /// </summary>
    public Action<bool> EventOutOfStamina;
    public Action EventRegularBlockSuccessful;
    public Action EventRegularBlockFailed;
    public Action EventLastAttackBlockFailed;
    public Action EventRegularDodgeSuccessful;
    public Action EventRegularDodgeFailed;
    public Action EventLastAttackDodgeFailed;
    public Action EventRegularParrySuccessful;
    public Action EventRegularParryFailed;
    public Action EventLastAttackParryFailed;
    public Action EventScratch;
    public Action<float> EventRegularAttack;
    public Action<int, bool> EventLastAttack;
    public Action EventAttackMissed;
    public Action EventAttackBlocked;
    public Action EventEnemyVulnerable;
    public Action<float, string, string> EventVictory;
    public Action<PlayerLostStageData, string> EventLost;
    public Action<PlayerDeadStageData> EventPlayerCountDownFinished;
    public Action EventDisableBuffIcons;
    public Action<bool> EventBuffStaminaBar;
    public Action<bool> EventBuffAttackPower;
    public Action EventFullHealthWarning;
    public Action<bool> EventHandleBlock;
    public Action<CombatEnums.Direction> EventHandleGesture;
    public Action<CombatEnums.DodgeDirection, bool> EventHandleDodge;
    public Action EventStartAttackPreparation;
    public Action EventStartAttackExecution;
    public Action EventStartAttackOvershoot;
    public Action EventStartAttackBlend;
    /// <summary>
    /// ReduceHp calls this when the active player would die and no teammate could be tagged in. A
    /// true result skips the whole death sequence. With several subscribers, only the last one's
    /// return value counts, as with any multicast Func.
    /// </summary>
    public Func<bool> EventResurrect;

    #endregion

    private IGeneralEffectsController _effectsController;

    public IGeneralEffectsController EffectsController
    {
        get { return _effectsController; }
    }

    public IEnemyController EnemyController
    {
        get;
        set;
    }

    /// <summary>
    /// Index of a teammate waiting to be tagged in, or -1 for none; ChangePlayerIfWating retries
    /// the change each frame in which the change timer is not positive.
    /// </summary>
    private int mWaitingPlayerIndex = -1;
    private CombatTime _combatTime;
    private PlayerSoundController _soundController;
    private bool _shouldPlayStaminaOutClickSound = true;
    private HeroData mCurrentHeroData;
    private bool mIsAutoCombo = false;
    private PlayerCombatData mCurrentPlayerCombatData;
    private ModelSpawner mCurrentModelSpawner;
    private PlayerClientProfile _playerProfile;
    private PlayerConfig _playerConfig;
    private CombatEnums.PlayerScreenPosition _playerScreenPosition;
    /// <summary>
    /// Input and update gates; Setup sets every one of them to true except _canHandleParry.
    /// </summary>
    private bool _canUpdate = true;
    private bool _canAnimate = true;
    private bool _canHandleBlock = true;
    private bool _canHandleParry = true;
    private bool _canHandleDodge = true;
    private bool _canHandlePotion = true;
    private bool _canQueueAttack = true;
    /// <summary>
    /// Holds one queued swipe. Direction.None means the slot is empty, a later swipe overwrites an
    /// earlier one, and Update replays it as soon as CanAttack allows.
    /// </summary>
    private Gesture.GestureData _nextAttack;
    /// <summary>
    /// Set by Pause and cleared by Resume; while it is true IsAble is false and the CanAnimate
    /// setter will not resume animation.
    /// </summary>
    private bool _isPaused = false;
    /// <summary>
    /// Set by EnemyDied; it makes IsAble false, so input is ignored until Update sees the idle
    /// state and clears it.
    /// </summary>
    private bool _isVictorious = false;
    /// <summary>
    /// Set when stamina falls below the low limit or runs out; StaminaRegen clears it and raises
    /// EventOutOfStamina(false) once stamina recovers.
    /// </summary>
    private bool _staminaDepleted = false;
    /// <summary>
    /// While true, IsAble, CanBlock, CanDodge and CanAttack all fail; Update enters the cinematics
    /// state when CanPerformCinematics allows and then clears it.
    /// </summary>
    private bool _queueCinematics = false;
    /// <summary>
    /// Copied from the equipped weapon in SetCurrentPlayerData and passed to the enemy, along with
    /// the weapon type, when the enemy dies.
    /// </summary>
    private bool _vorpalWeapon = false;
    /// <summary>
    /// None means input in any direction is accepted; any other value restricts swipes or dodges to
    /// that single direction.
    /// </summary>
    private CombatEnums.Direction _attackDirectionFilter = CombatEnums.Direction.None;
    private CombatEnums.DodgeDirection _dodgeDirectionFilter = CombatEnums.DodgeDirection.None;
    private ItemWeapon.WeaponTypes _weaponType;
    private CombatEnums.FightStyles _currentEnemyFightStyle;
    private int _currentEnemyFightStyleIndex;
    private int mLoadedPlayerCount = 0;

    public AnimationUtil AnimationUtil
    {
        get;
        private set;
    }

    public ModelSpawner CurrentModelSpawner
    {
        get { return mCurrentModelSpawner; }
    }

    public GameObject Node
    {
        get;
        private set;
    }

    public GameObject Model
    {
        get;
        private set;
    }

    public Transform ModelBody
    {
        get;
        private set;
    }

    public Transform ModelHead
    {
        get;
        private set;
    }

    public Transform ModelLeftHandObject
    {
        get;
        private set;
    }

    public Transform ModelRightHandObject
    {
        get;
        private set;
    }

    public GameObject ModelLeftHandNode
    {
        get;
        private set;
    }

    public GameObject ModelRightHandNode
    {
        get;
        private set;
    }

    public Transform ModelSword
    {
        get;
        private set;
    }

    public Transform ModelShield
    {
        get;
        private set;
    }

    public HeroData CurrentHeroData
    {
        get { return mCurrentHeroData; }
    }

    public bool IsAutoCombo
    {
        get { return mIsAutoCombo; }
    }

    public PlayerCombatData CurrentPlayerCombatData
    {
        get { return mCurrentPlayerCombatData; }
    }

    public int WaitingPlayerIndex
    {
        get { return mWaitingPlayerIndex; }
        set { mWaitingPlayerIndex = value; }
    }

    public PlayerConfig PlayerConfig
    {
        get { return _playerConfig; }
        set { _playerConfig = value; }
    }

    public CombatEnums.PlayerScreenPosition PlayerScreenPosition
    {
        get { return _playerScreenPosition; }
        set { _playerScreenPosition = value; }
    }

    public bool Intro { get; set; }

    /// <summary>
    /// Names the given object and creates three weapon-trail instances: one from a prefab load used
    /// as the tag trail, the left trail through HdResources, and the right trail as a copy of the
    /// left trail's object. ClearMemory destroys all three.
    /// </summary>
    public PlayerController(GameObject gameObject)
    {
        mGameObject = gameObject;
        mGameObject.name = "PlayerController";

        mTrailObj = GameObject.Instantiate(Resources.Load("COre/Prefabs/FightScene/WeaponTrail")) as GameObject;
        mTagTrail = mTrailObj.GetComponent<EnemyWeaponTrail>();

        mLeftWeaponTrail = HdResources.InstantiateAndGetComponent<EnemyWeaponTrail>("Core/Prefabs/FightScene/WeaponTrail");
        mRightWeaponTrail = (GameObject.Instantiate(mLeftWeaponTrail.gameObject) as GameObject).GetComponent<EnemyWeaponTrail>();
    }

    /// <summary>
    /// Visibility is raised before enablement, and each delegate is checked on its own, so a
    /// missing listener for one does not stop the other.
    /// </summary>
    public void SetBlockButtonState(bool visible, bool enabled)
    {
        if (EventSetBlockVisible != null)
        {
            EventSetBlockVisible(visible);
        }

        if (EventEnableBlock != null)
        {
            EventEnableBlock(enabled);
        }
    }

    /// <summary>
    /// Thin null-checked relay used by ReduceHp before any HP is subtracted.
    /// </summary>
    public void RaiseEventReduceHitPoints(float amount)
    {
        if (EventReduceHitPoints != null)
        {
            EventReduceHitPoints(amount);
        }
    }

    /// <summary>
    /// Rage, slash and scratch each overwrite FinalBlowType, so the last of them raised before the
    /// enemy dies decides the recorded final blow.
    /// </summary>
    public void RaisePlayerRageEvent()
    {
        CombatController.Instance.CombatExtraStats.RageCount++;
        CombatController.Instance.CombatExtraStats.FinalBlowType = HdAchievementData.FinalBlow.Rage;
        if (onPlayerRage != null)
        {
            onPlayerRage();
        }
    }

    public void RaisePlayerDodgeEvent()
    {
        if (onPlayerDodge != null)
        {
            onPlayerDodge();
        }
    }



    /// <summary>
    /// The block counter is incremented here, and Attacked calls this only on a successful block.
    /// </summary>
    public void RaisePlayerBlockEvent()
    {
        CombatController.Instance.CombatExtraStats.BlockCount++;
        if (onPlayerBlock != null)
        {
            onPlayerBlock();
        }
    }

    public void RaisePlayerSlashEvent()
    {
        CombatController.Instance.CombatExtraStats.SlashCount++;
        CombatController.Instance.CombatExtraStats.FinalBlowType = HdAchievementData.FinalBlow.Slash;
        if (onPlayerSlash != null)
        {
            onPlayerSlash();
        }
    }

    public void RaisePlayerParryEvent(string playerName)
    {
        CombatController.Instance.CombatExtraStats.ParryCount++;
        if (onPlayerParry != null)
        {
            onPlayerParry(playerName);
        }
    }

    public void RaisePlayerScratchEvent()
    {
        CombatController.Instance.CombatExtraStats.ScratchCount++;
        CombatController.Instance.CombatExtraStats.FinalBlowType = HdAchievementData.FinalBlow.Scratch;
        if (onPlayerScratch != null)
        {
            onPlayerScratch();
        }
    }

    #region AttackPreperationEvents
    /// <summary>
    /// These four relays only forward attack-phase notifications; they hold no state and change
    /// nothing in the controller.
    /// </summary>
    public void RaiseEventStartAttackPreparation()
    {
        if (EventStartAttackPreparation != null)
        {
            EventStartAttackPreparation();
        }
    }

    public void RaiseEventStartAttackExecution()
    {
        if (EventStartAttackExecution != null)
        {
            EventStartAttackExecution();
        }
    }

    public void RaiseEventStartAttackOvershoot()
    {
        if (EventStartAttackOvershoot != null)
        {
            EventStartAttackOvershoot();
        }
    }

    public void RaiseEventStartAttackBlend()
    {
        if (EventStartAttackBlend != null)
        {
            EventStartAttackBlend();
        }
    }

    #endregion

    /// <summary>
    /// The combat clock given to Init; stamina regeneration and depletion use its RealDeltaTime.
    /// </summary>
    public CombatTime CombatTimeWrapper
    {
        get { return _combatTime; }
    }

    public PlayerSoundController SoundController
    {
        get { return _soundController; }
        set { _soundController = value; }
    }

    private Transform mRightParrySpawner;

    private Transform mLeftParrySpawner;

    private Transform mRightSparkSpawner;

    private Transform mLeftSparkSpawner;


    private GameObject mRightTrailEdge;

    private GameObject mRightTrailBase;

    private GameObject mLeftTrailEdge;

    private GameObject mLeftTrailBase;

    private EnemyWeaponTrail mLeftWeaponTrail;

    private EnemyWeaponTrail mRightWeaponTrail;

    private GameObject mTrailObj;

    private EnemyWeaponTrail mTagTrail;

    public EnemyWeaponTrail LeftWeaponTrail
    {
        get { return mLeftWeaponTrail; }
    }

    public EnemyWeaponTrail RightWeaponTrail
    {
        get { return mRightWeaponTrail; }
    }

    public EnemyWeaponTrail TagTrail
    {
        get { return mTagTrail; }
    }

    public CombatEnums.FightStyles CurrentEnemyFightStyle
    {
        get { return _currentEnemyFightStyle; }
        set { _currentEnemyFightStyle = value; }
    }

    public int CurrentEnemyFightStyleIndex
    {
        get { return _currentEnemyFightStyleIndex; }
    }

    public bool CanUpdate
    {
        get { return _canUpdate; }
        set { _canUpdate = value; }
    }

    /// <summary>
    /// Turning animation on resumes the animator only when the controller is not paused, so a Pause
    /// is not undone here; turning it off pauses at once. Requires AnimationUtil, which
    /// SetCurrentPlayerData assigns.
    /// </summary>
    public bool CanAnimate
    {
        get { return _canAnimate; }
        set
        {
            if (value)
            {
                if (!_isPaused)
                {
                    AnimationUtil.Resume();
                }
            }
            else
            {
                AnimationUtil.Pause();
            }

            _canAnimate = value;
        }
    }

    public bool CanHandleBlock
    {
        get { return _canHandleBlock; }
        set { _canHandleBlock = value; }
    }


    public bool CanHandleParry
    {
        get { return _canHandleParry; }
        set { _canHandleParry = value; }
    }

    public bool CanHandleDodge
    {
        get { return _canHandleDodge; }
        set { _canHandleDodge = value; }
    }

    private bool _canHandleGesture = false;

    public bool CanHandleGesture
    {
        get { return _canHandleGesture; }
        set { _canHandleGesture = value; }
    }

    public bool CanHandlePotion
    {
        get { return _canHandlePotion; }
        set { _canHandlePotion = value; }
    }

    /// <summary>
    /// Turning queueing off also discards any swipe already waiting in _nextAttack.
    /// </summary>
    public bool CanQueueAttack
    {
        get { return _canQueueAttack; }
        set
        {
            _canQueueAttack = value;

            if (!value)
            {
                ResetAttackQueue();
            }
        }
    }

    public Transform GetPlayerTransform()
    {
        return gameObject.transform;
    }

    public Transform GetPlayerRootTransform()
    {
        // Reads the active model spawner, so it is valid only after SetPlayerActive and before
        // ClearMemory resets the spawner to null.
        return mCurrentModelSpawner.ModelRootTransform;
    }

    /// <summary>
    /// Read by HandleGesture and HandleGesturePattern; HandleGesturePattern rejects every pattern
    /// while any filter other than None is set.
    /// </summary>
    public CombatEnums.Direction AttackDirectionFilter
    {
        get { return _attackDirectionFilter; }
        set { _attackDirectionFilter = value; }
    }

    public CombatEnums.DodgeDirection DodgeDirectionFilter
    {
        get { return _dodgeDirectionFilter; }
        set { _dodgeDirectionFilter = value; }
    }

    private bool _noGrazeEnabled = false;
    public bool NoGrazeEnabled
    {
        get { return _noGrazeEnabled; }
    }

    /// <summary>
    /// Settings entry fetched in Setup; GodMode and ReduceHp read its Value each time, so both
    /// require Setup to have run first.
    /// </summary>
    private SettingsBool mPlayerGodMode;

    public bool GodMode
    {
        get { return mPlayerGodMode.Value; }
    }

    /// <summary>
    /// Same order as SetBlockButtonState, but the dodge direction is forwarded so that each dodge
    /// button can be driven separately.
    /// </summary>
    public void SetDodgeButtonState(CombatEnums.DodgeDirection direction, bool visible, bool enabled)
    {
        if (EventSetDodgeVisible != null)
        {
            EventSetDodgeVisible(direction, visible);
        }

        if (EventEnableDodge != null)
        {
            EventEnableDodge(direction, enabled);
        }
    }

    public void SetPotionMenuButtonState(bool visible, bool enabled)
    {
        if (EventSetPotionMenuVisible != null)
        {
            EventSetPotionMenuVisible(visible);
        }

        if (EventEnableButtonMenuPotion != null)
        {
            EventEnableButtonMenuPotion(enabled);
        }
    }

    /// <summary>
    /// Visibility and enablement apply only to the button of the given potion type.
    /// </summary>
    public void SetPotionButtonState(bool visible, bool enabled, ItemPotion.PotionType type)
    {
        if (EventSetPotionVisible != null)
        {
            EventSetPotionVisible(type, visible);
        }

        if (EventEnablePotion != null)
        {
            EventEnablePotion(type, enabled);
        }
    }

    #region StateControll

    /// <summary>
    /// Creates a fresh set of state objects on every call and starts the machine in StateBlank. In
    /// Blank, IsAble can be true, but CanBlock, CanDodge and CanAttack all fail until something
    /// moves the machine to Idle. Setup needs the state objects, so this must run first.
    /// </summary>
    public void InitStateMachine()
    {
        _stateIdle = new PlayerStateIdle();
        _stateAttack = new PlayerStateAttack();
        _stateBlock = new PlayerStateBlock();
        _stateDodge = new PlayerStateDodge();
        _stateCinematics = new PlayerStateCinematics();
        _stateDamage = new PlayerStateDamage();
        _stateVictory = new PlayerStateVictory();
        _stateDead = new PlayerStateDead();
        _stateBlank = new PlayerStateBlank();
        _stateRecoverFromDead = new PlayerStateRecoverFromDead();
        mStateTagIn = new PlayerStateTagIn();
        mStateTagOut = new PlayerStateTagOut();
        mStateVulnerable = new PlayerStateVulnerable();
        mFinishingMove = new PlayerStateFinishingMove();
        mStateComboAttack = new PlayerStateComboAttack();

        Fsm<PlayerController>.StateBase[] s = {
            StateIdle,
            StateAttack,
            StateBlock,
            StateDodge,
            StateCinematics,
            StateDamage,
            StateVictory,
            StateDead,
            StateRecoverFromDead,
            StateBlank,
            StateTagIn,
            StateTagOut,
            StateVulnerable,
            StateFinishingMove,
            StateComboAttack
        };

        _fsm = new Fsm<PlayerController>(this, s, StateBlank);
    }

    /// <summary>
    /// Set when a combo pattern starts being judged; Update treats the player lifting every finger
    /// while this is still true, and the combo is open, as an incomplete gesture.
    /// </summary>
    private bool mStartedGesturing = false;

    private GestureController mGestureController;


    #region Player Init / Reset / Destroy

    /// <summary>
    /// Hides every teammate and then has SetPlayerActive show and wire the current one. It then
    /// restores normal time scale and every input gate, fetches god mode, records the current
    /// violence setting for UpdateViolenceCfg, refreshes the damage textures and reattaches the
    /// weapons. The left hand is attached only for non-pole-arm styles, matching
    /// SetCurrentPlayerData, which assigns ModelShield only for those styles.
    /// </summary>
    public void Setup()
    {
        Main.Instance.playerProfile.PlayerManager.SetVisibilityOfPlayers(false);

        SetPlayerActive(_playerProfile.PlayerManager.CurrentPlayerIndex);

        // Time.timeScale is global to Unity, so this also restores normal speed for everything
        // else in the scene.
        Time.timeScale = 1.0f;
        Intro = true;
        _nextAttack.direction = CombatEnums.Direction.None;
        _nextAttack.angle = 0.0f;
        _isVictorious = false;
        _isPaused = false;
        _staminaDepleted = false;
        _queueCinematics = false;
        _canUpdate = true;
        _canAnimate = true;
        _canHandleBlock = true;
        _canHandleDodge = true;
        _canHandlePotion = true;
        CanHandleGesture = true;
        _canQueueAttack = true;
        _attackDirectionFilter = CombatEnums.Direction.None;
        _dodgeDirectionFilter = CombatEnums.DodgeDirection.None;

        mPlayerGodMode = Main.Instance.Settings.GetBool("PlayerGodMode");
        // Snapshot that UpdateViolenceCfg compares against every updated frame.
        _oldViolenceCfg = Singleton<HdPlatform>.Instance.ViolenceEnabled;

        StateDamage.ReEvalDamageTexture();
        StateAttack.ClearDamageTexture();

        // Needs ModelSword and ModelRightHandNode, which SetPlayerActive has just filled in
        // through SetCurrentPlayerData.
        ChangeNode("AttachRightHand");
        if (mCurrentHeroData.FightStyle != CombatEnums.FightStyles.PoleArm)
        {
            ChangeNode("AttachLeftHand");
        }

    }

    /// <summary>
    /// Stores the enemy, profile, clock and the fight scene's gesture controller, then sets every
    /// selected teammate to full HP and stamina and moves their models to this controller's
    /// position. ResetStatsToFight(true) repeats the full reset and clears damage textures. The
    /// current game mode must be a FightScene; otherwise the as-cast gives null and the next line
    /// throws.
    /// </summary>
    public void Init(IEnemyController enemyController, PlayerClientProfile playerProfile, CombatTime combatTime, Transform combatPosition)
    {
        FightScene fightScene = Main.Instance.CurrentGameMode as FightScene;
        mGestureController = fightScene.GestureController;
        EnemyController = enemyController;
        _combatTime = combatTime;
        _playerProfile = playerProfile;
        Node = mGameObject;

        mGameObject.transform.localPosition = new Vector3(0, 0, 0);
        mGameObject.transform.localEulerAngles = new Vector3(0, 0, 0);

        PlayerInfoData[] players = _playerProfile.SelectedPlayers;

        for (int i = 0; i < players.Length; i++)
        {
            PlayerInfoData item = players[i];

            // FightStartHp is recorded here so that OnVictory can later tell which teammates
            // finished without losing HP.
            item.Config.Stats.CurrentHp = item.Config.Stats.TotalHp;
            item.Config.Stats.FightStartHp = item.Config.Stats.CurrentHp;
            item.Config.Stats.CurrentFightStamina = item.Config.Stats.TotalFightStamina;

            players[i].Model.SetPosition(mGameObject.transform.position);
            players[i].Model.SetRotation(mGameObject.transform.rotation);
        }

        // Setup and SetCurrentPlayerData write spawner transforms into this effects controller, so
        // it must be set before Setup runs.
        _effectsController = CombatController.Instance.GeneralEffectsController;

        ResetLastStaminaUsingAction();

        ResetStatsToFight(true);
    }

    /// <summary>
    /// Puts a clean decal texture on every loaded teammate model and skips models that are not
    /// loaded. The texture path is entry 0 of the current player's blood textures, used for all
    /// teammates. Heads are handled only when the model has one.
    /// </summary>
    public void ClearDamageTexture()
    {
        foreach (PlayerInfoData players in _playerProfile.SelectedPlayers)
        {
            if (!players.Model.IsLoaded)
            {
                continue;
            }

            string normalSkinTexture = _playerProfile.PlayerManager.CurrentPlayerCombatData.Attack.BloodTexture[0];
            players.Model.ModelBodyInstance.renderer.materials[0].TrySetTexture("_DecalMap", Resources.Load(normalSkinTexture) as Texture2D);
            if (players.Model.ModelHeadInstance != null)
            {
                players.Model.ModelHeadInstance.renderer.materials[0].TrySetTexture("_DecalMap", Resources.Load(normalSkinTexture) as Texture2D);
            }
        }
    }

    /// <summary>
    /// While any enemy combo is active, the tag-out is parked in mPendingState for
    /// EnemyFinishedCombo to apply. Otherwise the tag-out state starts at once and the block button
    /// is hidden and disabled.
    /// </summary>
    public void TagOut()
    {
        if (CombatController.Instance.EnemyControllerWrapper.IsAnyComboActive)
            mPendingState = StateTagOut;
        else
        {
            _fsm.SetState(StateTagOut);

            SetBlockButtonState(false, false);
        }
    }

    /// <summary>
    /// Switches the model, references and config to the now-current teammate before entering the
    /// tag-in state. It then reports stamina with a zero change so that the stamina display shows
    /// the new teammate's values.
    /// </summary>
    public void TagIn()
    {
        SetPlayerActive(_playerProfile.PlayerManager.CurrentPlayerIndex);

        _fsm.SetState(StateTagIn);

        ExecuteStaminaChangeDelegates(0.0f);

        SetBlockButtonState(true, true);
    }

    public string GetVictoryCameraAnimPath(string name)
    {
        return mCurrentPlayerCombatData.GetVictoryCameraAnimPath(name);
    }

    public string GetAnimPath(string name)
    {
        return mCurrentPlayerCombatData.GetAnimClipPath(name);
    }

    /// <summary>
    /// Reads the current player from PlayerManager and does not use the index argument. The
    /// previous spawner is detached and hidden, and the new one is parented here and shown. Shadows
    /// and the model's event listener are refreshed before SetCurrentPlayerData caches transforms.
    /// _playerConfig changes only after that, and cached resources are cleared last.
    /// </summary>
    public void SetPlayerActive(int index)
    {
        PlayerManager playerManager = Main.Instance.playerProfile.PlayerManager;

        mCurrentPlayerCombatData = playerManager.CurrentPlayerCombatData;

        mCurrentHeroData = Singleton<HdHeroDataManager>.Instance.GetDataById(_playerProfile.CurrentPlayer.ObjectId);

        if (mCurrentModelSpawner != null)
        {
            mCurrentModelSpawner.SetParent(null);
            mCurrentModelSpawner.SetActive(false);
        }
        
        mCurrentModelSpawner = playerManager.CurrentPlayer.Model;
        mCurrentModelSpawner.SetParent(mGameObject.transform);
        mCurrentModelSpawner.SetActive(true);
        CombatController.Instance.UpdateShadows();

        if (mCurrentModelSpawner.EventListener != null)
        {
            mCurrentModelSpawner.EventListener.Init(true, SoundController);
        }

        SetCurrentPlayerData();

        _playerConfig = _playerProfile.CurrentPlayerConfig;

        Singleton<ResourceManager>.Instance.ClearAll();
    }

    /// <summary>
    /// Ignores the passed value and rereads the setting, so AnimationUtil always follows the
    /// setting's current value.
    /// </summary>
    private void OnAnimSpeedChange(SettingsValue val)
    {
        AnimationUtil.TimeScale = mDefaultAnimSpeed.Value;
    }

    /// <summary>
    /// Trail endpoints come from the node lookups in SetCurrentPlayerData, so this must run after
    /// them. Sparks prefer the left hand and parries prefer the right. When a hand has neither
    /// node, only a warning is logged and the effects controller keeps its previous spawner.
    /// </summary>
    public void SetPlayerEffects()
    {
        mLeftWeaponTrail.Init(mLeftTrailEdge, mLeftTrailBase, AnimationUtil);
        mRightWeaponTrail.Init(mRightTrailEdge, mRightTrailBase, AnimationUtil);

        if (mLeftSparkSpawner != null)
        {
            _effectsController.PlayerSparkSpawner = mLeftSparkSpawner;
        }
        else if (mRightSparkSpawner != null)
        {
            _effectsController.PlayerSparkSpawner = mRightSparkSpawner;
        }
        else
        {
            Debug.LogWarning("Missing Player SparkSpawner node.");
        }

        if (mRightParrySpawner != null)
        {
            _effectsController.PlayerParrySpawner = mRightParrySpawner;
        }
        else if (mLeftParrySpawner != null)
        {
            _effectsController.PlayerParrySpawner = mLeftParrySpawner;
        }
        else
        {
            Debug.LogWarning("Missing Player ParrySpawner node.");
        }
    }

    /// <summary>
    /// Caches transforms and components of the active spawner's model for state and effect code.
    /// ModelHead changes only when the model has a head, and ModelShield only for non-pole-arm
    /// styles; otherwise each keeps the value it held before.
    /// </summary>
    private void SetCurrentPlayerData()
    {
        Model = mCurrentModelSpawner.ModelInstance;
        ModelBody = mCurrentModelSpawner.ModelBodyInstance.transform;

        if (mCurrentModelSpawner.ModelHeadInstance != null)
        {
            ModelHead = mCurrentModelSpawner.ModelHeadInstance.transform;
        }

        ModelSword = mCurrentModelSpawner.ModelRightHandInstance.transform;

        if (mCurrentHeroData.FightStyle != CombatEnums.FightStyles.PoleArm)
        {
            ModelShield = mCurrentModelSpawner.ModelLeftHandInstance.transform;
        }

        ModelLeftHandNode = mCurrentModelSpawner.GetLeftHandNode();
        ModelRightHandNode = mCurrentModelSpawner.GetRightHandNode();
        AnimationUtil = Model.GetComponent<AnimationUtil>();

        AnimationUtil.Init();

        mDefaultAnimSpeed = Main.Instance.Settings.GetFloat("default_player_anim_speed");
        AnimationUtil.TimeScale = mDefaultAnimSpeed.Value;
        // Removing before adding leaves exactly one subscription, even though this runs again on
        // every tag-in.
        mDefaultAnimSpeed.changedEvent -= OnAnimSpeedChange;
        mDefaultAnimSpeed.changedEvent += OnAnimSpeedChange;

        // Cleared first so that a hand without a spawner node gives null instead of keeping the
        // previous teammate's transform, which SetPlayerEffects relies on for its fallbacks.
        mLeftSparkSpawner = null;

        mRightSparkSpawner = null;

        mLeftParrySpawner = null;

        mRightParrySpawner = null;

        if (mCurrentModelSpawner.GetLeftHandNode("SparkSpawner") != null)
        {
            mLeftSparkSpawner = mCurrentModelSpawner.GetLeftHandNode("SparkSpawner").transform;
        }

        if (mCurrentModelSpawner.GetRightHandNode("SparkSpawner") != null)
        {
            mRightSparkSpawner = mCurrentModelSpawner.GetRightHandNode("SparkSpawner").transform;
        }

        if (mCurrentModelSpawner.GetLeftHandNode("ParrySpawner") != null)
        {
            mLeftParrySpawner = mCurrentModelSpawner.GetLeftHandNode("ParrySpawner").transform;
        }

        if (mCurrentModelSpawner.GetRightHandNode("ParrySpawner") != null)
        {
            mRightParrySpawner = mCurrentModelSpawner.GetRightHandNode("ParrySpawner").transform;
        }

        mLeftTrailEdge = mCurrentModelSpawner.GetLeftHandNode("WeaponTrailEdge");

        mLeftTrailBase = mCurrentModelSpawner.GetLeftHandNode("WeaponTrailBase");

        mRightTrailEdge = mCurrentModelSpawner.GetRightHandNode("WeaponTrailEdge");

        mRightTrailBase = mCurrentModelSpawner.GetRightHandNode("WeaponTrailBase");

        SetPlayerEffects();

        // These named nodes are dereferenced without a null check, so every player model must
        // contain them or this throws.
        _effectsController.PlayerBloodSpawner = mCurrentModelSpawner.GetNodeInModel("BloodSpawner").transform;

        Transform helmetNode = mCurrentModelSpawner.GetNodeInModel("pos_helmet").transform;

        Transform ankleNode = mCurrentModelSpawner.GetNodeInModel("EAnkle_R").transform;

        Transform rootNode = mCurrentModelSpawner.GetNodeInModel("ERoot_M").transform;

        _effectsController.ReviveSpawn = rootNode;

        _effectsController.PowerupSpawnUp = helmetNode;

        _effectsController.PowerupSpawnDown = ankleNode;

        // Weapon type and vorpal flag are taken from the equipped weapon each time a teammate
        // becomes active; they are used later by EnemyDied.
        ItemWeapon weaponData = _playerProfile.CurrentPlayer.GetItemEquipped(ItemEquippable.EquipType.Weapon).Data as ItemWeapon;

        _weaponType = weaponData.WeaponType;

        _vorpalWeapon = weaponData.Vorpal;

        // The enemy's fight style is refreshed and its index reset to 0 whenever the active
        // teammate changes.
        _currentEnemyFightStyle = CombatController.Instance.EnemyControllerWrapper.GetEnemyFightStyle();
        _currentEnemyFightStyleIndex = 0;
    }
    #endregion

    #region Misc Functions
    /// <summary>
    /// Always reports the active config's current and total stamina, whatever the given amount is;
    /// callers pass the signed change they just made.
    /// </summary>
    public void ExecuteStaminaChangeDelegates(float amountInFightStamina)
    {
        if (EventFightStaminaChangedHandler != null)
        {
            EventFightStaminaChangedHandler(_playerConfig.Stats.CurrentFightStamina, _playerConfig.Stats.TotalFightStamina, amountInFightStamina);
        }
    }

    /// <summary>
    /// Ends the player's reaction to an enemy combo. Pattern checking is switched off at once. A
    /// dead player gains nothing; otherwise stamina rises by ceil(base × safe factor), for example
    /// ceil(40 × 0.25) = 10. A living player returns to idle. If any teammate is alive, the
    /// cinematics GUI is closed, a deferred state such as a tag-out is applied, and the block
    /// button is hidden. Gestures are re-enabled in every case except the early return.
    /// </summary>
    public void EnemyFinishedCombo()
    {
        mGestureController.CheckForPatterns = false;
        if (_fsm.CurrentState == StateDead)
        {
            // DISABLE GAINING ENERGY WHEN PLAYER IS DEAD
            return;
        }

        float staminaToGive = Mathf.Ceil(CurrentHeroData.Stamina.GetBaseStamina() * CurrentHeroData.Stamina.GetSafeStaminaFactor());
        _playerConfig.Stats.CurrentFightStamina += staminaToGive;
        ExecuteStaminaChangeDelegates(staminaToGive);

        if (_playerConfig.Stats.CurrentHp >= 1.0f)
        {
            ForceIdle();
        }

        // Counts selected teammates below 1 HP; with three teammates and two of them down, 2 < 3
        // lets the pending state and GUI changes go ahead.
        int deadCount = 0;
        for (int i = 0; i < _playerProfile.PlayerManager.SelectedPlayerCount; i++)
        {
            PlayerConfig playerConfig = _playerProfile.PlayerManager.SelectedPlayers[i].Config;

            if (playerConfig.Stats.CurrentHp < 1.0f)
            {
                deadCount++;
            }
        }

        if (deadCount < _playerProfile.PlayerManager.SelectedPlayerCount)
        {
            CombatController.Instance.SetCinematicsGui(false, false, true, null);

            if (mPendingState != null)
            {
                _fsm.SetState(mPendingState);
                mPendingState = null;
            }

            SetBlockButtonState(false, false);
        }

        mGestureController.CheckForPatterns = false;
        CanHandleGesture = true;
    }

    /// <summary>
    /// Releases this controller's scene objects: the three trail objects, the animation-speed
    /// subscription and the active model's parenting. It then resets damage textures on every
    /// loaded teammate and resumes any paused animators so that models left in the scene are not
    /// frozen.
    /// </summary>
    public void ClearMemory()
    {
        if (mTrailObj != null)
            UnityEngine.Object.Destroy(mTrailObj);

        if (mLeftWeaponTrail != null)
            UnityEngine.Object.Destroy(mLeftWeaponTrail.gameObject);

        if (mRightWeaponTrail != null)
            UnityEngine.Object.Destroy(mRightWeaponTrail.gameObject);

        if (mDefaultAnimSpeed != null)
            mDefaultAnimSpeed.changedEvent -= OnAnimSpeedChange;

        if (null != mCurrentModelSpawner)
        {
            mCurrentModelSpawner.SetParent(null);
            mCurrentModelSpawner.SetActive(false);
        }

        mCurrentModelSpawner = null;

        ClearDamageTexture();

        if (StateAttack != null)
        {
            StateAttack.ClearDamageTexture();
        }

        foreach (PlayerInfoData players in _playerProfile.SelectedPlayers)
        {
            if (players.Model.AnimationUtil != null)
            {
                players.Model.AnimationUtil.Resume();
            }
        }
    }

    #endregion

    #region Setting Player States
    /// <summary>
    /// Safe to call before InitStateMachine, unlike most transitions here.
    /// </summary>
    public void SetBlankState()
    {
        if (_fsm != null)
        {
            _fsm.SetState(StateBlank);
        }
    }

    /// <summary>
    /// Returns the controller to its starting pose and flags through Setup, stops the current
    /// animation and refills every teammate through ResetStatsToFight. It then reports HP with a
    /// zero change and no attack so the HP display resets.
    /// </summary>
    public void Restart()
    {
        mGameObject.transform.localPosition = new Vector3(0, 0, 0);
        mGameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
        Setup();

        AnimationUtil.Stop();
        ResetStatsToFight(true);
        mGestureController.CheckForPatterns = false;

        if (EventHitPointsChanged != null)
        {
            EventHitPointsChanged(_playerConfig.Stats.CurrentHp, 0.0f, _playerConfig.Stats.TotalHp, null);
        }
    }

    /// <summary>
    /// An out-of-range index falls back to 0; with three teammates, index 3 becomes 0.
    /// CanChangePlayer rejects the current teammate, a teammate below 1 HP and any change while
    /// tagging. Unless forced, a running cooldown, the vulnerable state or an open player combo
    /// also refuse it. The result is true once SetCurrentPlayer succeeds, even if TagOut then
    /// defers the transition.
    /// </summary>
    public bool ChangePlayer(int curIndex, bool force)
    {
        PlayerClientProfile playerProfile = Main.Instance.playerProfile;

        if (curIndex < 0 || curIndex >= playerProfile.PlayerManager.SelectedPlayerCount)
            curIndex = 0;

        if (!CanChangePlayer(curIndex))
            return false;

        if (!force)
        {
            if (mPlayerChangeTimer > 0.0f)
                return false;

            if (_fsm.CurrentState == this.StateVulnerable
                || this.EnemyController.IsOpenForPlayerCombo)
            {
                return false;
            }
        }

        //otherwise lets change the player
        if (playerProfile.SetCurrentPlayer(curIndex))
        {
            CombatController.Instance.CombatStats.UpdateMissionStat(CombatStatTracker.StatType.Tagging, 1);
            TagOut();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Starts the teammate-change cooldown from the "player_change_timer" setting only when
    /// CombatController reports a queued tag.
    /// </summary>
    public void OnTaggedIn()
    {
        if (CombatController.Instance.IsTagQueued)
        {
            mPlayerChangeTimer = Main.Instance.Settings.GetFloat("player_change_timer").Value;
        }
        ResetLastStaminaUsingAction();
    }
    #endregion

    /// <summary>
    /// Gives an empty string before InitStateMachine or when there is no current state.
    /// </summary>
    public string CurrentStateName
    {
        get
        {
            if (_fsm != null && _fsm.CurrentState != null)
            {
                return _fsm.CurrentState.ToString();
            }

            return string.Empty;
        }
    }

    public void ResetLastStaminaUsingAction()
    {
    }

    /// <summary>
    /// The state machine, stamina regeneration, queued-swipe replay and violence check run only
    /// while _canUpdate is true. Victory release, queued cinematics, the tag cooldown, waiting
    /// teammate changes and incomplete-gesture detection run on every frame regardless.
    /// </summary>
    public void Update()
    {
        if (_canUpdate)
        {
            _fsm.Update();
            StaminaRegen();

            // Checked after the state machine has updated, so a state that became interruptible
            // this frame takes the queued swipe; the slot is cleared even if HandleGesture then
            // rejects it.
            if (_nextAttack.direction != CombatEnums.Direction.None && CanAttack())
            {
                HandleGesture(_nextAttack);
                _nextAttack.direction = CombatEnums.Direction.None;
            }

            UpdateViolenceCfg();
        }

        // IsAble stays false while _isVictorious is set; clearing it only once the state is idle
        // keeps input locked until the victory flow has returned the machine to idle.
        if (_isVictorious && CanVictory())
        {
            _isVictorious = false;
        }

        if (_queueCinematics && CanPerformCinematics())
        {
            _queueCinematics = false;
            _fsm.SetState(this.StateCinematics);
        }

        // The cooldown counts down in scaled Time.deltaTime, not combat time; once it reaches zero
        // or below, a waiting teammate change is retried every frame.
        if (mPlayerChangeTimer > 0.0f)
            mPlayerChangeTimer -= Time.deltaTime;

        if (mPlayerChangeTimer <= 0.0f)
            ChangePlayerIfWating();

        // All fingers lifted while a combo pattern was being drawn counts as a missed combo,
        // except during the tutorial's "ComboAttack" step; gestures are re-enabled either way.
        if (EnemyController.IsOpenForPlayerCombo && mStartedGesturing && Input.touchCount == 0)
        {
            mStartedGesturing = false;

            CanHandleGesture = true;

            Debug.Log(" COMBO -- Incomplete Gesture ");

            if (!(Singleton<TutorialManager>.Instance.IsEnabled && Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.Name == "ComboAttack"))
                EnemyController.PlayerMissedCombatCombo();
        }
    }

    /// <summary>
    /// Clears the request when the waiting teammate is already active. Otherwise it tries a
    /// non-forced change and keeps the request for the next frame if that fails.
    /// </summary>
    public void ChangePlayerIfWating()
    {
        if (mWaitingPlayerIndex != -1)
        {
            if (Main.Instance.playerProfile.PlayerManager.CurrentPlayerIndex == mWaitingPlayerIndex)
            {
                mWaitingPlayerIndex = -1;
                return;
            }

            if (CombatController.Instance.TryChangingPlayer(mWaitingPlayerIndex, false))
                mWaitingPlayerIndex = -1;
        }
    }

    private bool IsTagging()
    {
        return _fsm.CurrentState == StateTagIn || _fsm.CurrentState == StateTagOut;
    }

    /// <summary>
    /// A change is refused when the target is already active, when the target has less than 1 HP,
    /// or while either tag state is running.
    /// </summary>
    private bool CanChangePlayer(int curIndex)
    {
        PlayerClientProfile playerProfile = Main.Instance.playerProfile;

        int selectedIndex = playerProfile.PlayerManager.CurrentPlayerIndex;

        if (selectedIndex == curIndex)
            return false;

        PlayerConfig playerConfig = playerProfile.PlayerManager.SelectedPlayers[curIndex].Config;

        if (playerConfig.Stats.CurrentHp < 1.0f) 
            return false;

        if (IsTagging())
            return false;

        return true;
    }

    /// <summary>
    /// Seconds left before another non-forced teammate change is allowed; it counts down in Update.
    /// </summary>
    private float mPlayerChangeTimer = 0.0f;

    /// <summary>
    /// Settles one enemy attack. The dodge check runs first, and the block check then runs on its
    /// own against whatever state is current. The result stays Damage unless a dodge or a paid-for
    /// block succeeds, in which case Damage is never called. Stamina costs use the names as they
    /// stand: an avoided attack costs the enemy its "failed" amount, and an unavoidable one costs
    /// it the "successful" amount.
    /// </summary>
    public CombatEnums.AttackedResult Attacked(EnemyAttack enemyAttack)
    {
        CombatEnums.AttackedResult result = CombatEnums.AttackedResult.Damage;

        if (_fsm.CurrentState == this.StateDodge)
        {
            // The current dodge must cover this attack's direction; a dodge the wrong way raises
            // only the failure events and charges no stamina on either side.
            if (((PlayerController.State)_fsm.CurrentState).IsDodgeActive(enemyAttack.AttackDir))
            {
                if (enemyAttack.PlayerCanDodge)
                {
                    result = CombatEnums.AttackedResult.Dodge;

                    // A dodgeable attack that is dodged drains both sides. It then reports either
                    // a regular success or, when the enemy can become vulnerable,
                    // EventEnemyVulnerable instead.
                    float staminaForEnemy = CombatController.Instance.EnemyControllerWrapper.EnemyData.EnemyStats.StaminaData.GetFailedDodgeCost();
                    CombatController.Instance.EnemyControllerWrapper.ReduceStamina(staminaForEnemy, CombatEnums.VulnerableCause.Dodge);
                    float playerStaminaDrain = EnemyController.PlayerStaminaDrain;
                    ReduceStamina(playerStaminaDrain);

                    //dodge success
                    if (!this.EnemyController.CanEnemyGoVulnerable())
                    {
                        if (EventRegularDodgeSuccessful != null)
                        {
                            EventRegularDodgeSuccessful();
                        }
                    }
                    else
                    {
                        if (EventEnemyVulnerable != null)
                        {
                            EventEnemyVulnerable();
                        }
                    }
                }
                else
                {
                    // The attack cannot be dodged, so both sides still pay stamina, the failure
                    // events fire and the result stays Damage.
                    float staminaForEnemy = CombatController.Instance.EnemyControllerWrapper.EnemyData.EnemyStats.StaminaData.GetSuccessfulDodgeCost();
                    CombatController.Instance.EnemyControllerWrapper.ReduceStamina(staminaForEnemy, CombatEnums.VulnerableCause.Dodge);
                    float playerStaminaDrain = EnemyController.PlayerStaminaDrain;
                    ReduceStamina(playerStaminaDrain);

                    if (!this.EnemyController.CanEnemyGoVulnerable())
                    {
                        if (EventRegularDodgeFailed != null)
                        {
                            EventRegularDodgeFailed();
                        }
                    }
                    else
                    {
                        if (EventLastAttackDodgeFailed != null)
                        {
                            EventLastAttackDodgeFailed();
                        }
                    }
                }
            }
            else
            {
                if (!this.EnemyController.CanEnemyGoVulnerable())
                {
                    if (EventRegularDodgeFailed != null)
                    {
                        EventRegularDodgeFailed();
                    }
                }
                else
                {
                    if (EventLastAttackDodgeFailed != null)
                    {
                        EventLastAttackDodgeFailed();
                    }
                }
            }
        }

        // Counts a block attempt whenever the current state reports an active block, whether or
        // not the attack can be blocked.
        if (((PlayerController.State)_fsm.CurrentState).IsBlockActive())
        {
            CombatController.Instance.CombatStats.UpdateMissionStat(CombatStatTracker.StatType.BlockAttempts, 1);

            if (enemyAttack.PlayerCanBlock)
            {
                // The enemy pays its cost before the player's drain is checked, so the enemy loses
                // stamina even when the player's block then fails.
                float staminaDrain = EnemyController.PlayerStaminaDrain;
                float staminaForEnemy = CombatController.Instance.EnemyControllerWrapper.EnemyData.EnemyStats.StaminaData.GetFailedBlockCost();
                CombatController.Instance.EnemyControllerWrapper.ReduceStamina(staminaForEnemy, CombatEnums.VulnerableCause.Block);

                //deplete stamina
                if (ReduceStamina(staminaDrain))
                {
                    // ReduceStamina returned true, meaning the player had stamina left and did not
                    // go below zero. The block holds, the state gets its Damage hook and the combo
                    // meter gains the block percentage.
                    result = CombatEnums.AttackedResult.Block;
                    ((PlayerController.State)_fsm.CurrentState).Damage(enemyAttack);
                    CombatController.Instance.UpdateComboStats(CombatController.Instance.CurrentComboData.ComboGainPercentageBlock);

                    //block success
                    if (!this.EnemyController.CanEnemyGoVulnerable())
                    {
                        if (EventRegularBlockSuccessful != null)
                        {
                            EventRegularBlockSuccessful();
                        }
                    }
                    else
                    {
                        if (EventEnemyVulnerable != null)
                        {
                            EventEnemyVulnerable();
                        }
                    }

                    RaisePlayerBlockEvent();
                    CombatController.Instance.CombatStats.UpdateMissionStat(CombatStatTracker.StatType.BlockSuccess, 1);
                }

                else
                {
                    // Not enough stamina: the attack passes through weakened by the mitigation
                    // percentage. For example, power 100 with 0.3 mitigation leaves 70. The block
                    // state is interrupted, and the result stays Damage, so Damage below applies
                    // the reduced power.
                    float attackPowerMitigated = enemyAttack.AttackPower * _playerConfig.Stats.MitigationPercentage;
                    Debug.Log(string.Format("Damage cal: {0} - {1} = {2} ", enemyAttack.AttackPower, attackPowerMitigated, enemyAttack.AttackPower - attackPowerMitigated));
                    enemyAttack.AttackPower = enemyAttack.AttackPower - attackPowerMitigated;

                    ((PlayerController.State)_fsm.CurrentState).InterruptState();
                }

                // Low stamina after a block plays the stamina-out sound, shows out-of-stamina only
                // when the enemy cannot become vulnerable, and drops a block that is still held.
                if (IsLowOnStamina())
                {
                    _soundController.OnStaminaOut();

                    if (EventOutOfStamina != null && !EnemyController.CanEnemyGoVulnerable())
                    {
                        EventOutOfStamina(true);
                    }

                    if (_fsm.CurrentState == StateBlock)
                    {
                        ((PlayerController.State)_fsm.CurrentState).InterruptState();
                    }
                }
            }
            else
            {
                // An unblockable attack still drains the player and costs the enemy, then raises
                // the failure events; the full attack power goes through as damage.
                float staminaDrain = EnemyController.PlayerStaminaDrain;
                ReduceStamina(staminaDrain);
                float staminaForEnemy = CombatController.Instance.EnemyControllerWrapper.EnemyData.EnemyStats.StaminaData.GetSuccessfulBlockCost();
                CombatController.Instance.EnemyControllerWrapper.ReduceStamina(staminaForEnemy, CombatEnums.VulnerableCause.Block);

                if (!EnemyController.CanEnemyGoVulnerable())
                {
                    if (EventRegularBlockFailed != null)
                    {
                        EventRegularBlockFailed();
                    }
                }
                else
                {
                    if (EventLastAttackBlockFailed != null)
                    {
                        EventLastAttackBlockFailed();
                    }
                }
            }

            // Spark and block sound play for every blocked-stance hit, whatever the outcome.
            EffectsController.SparkOnPlayer(0.0f, enemyAttack.AttackDir);
            _soundController.OnBlock();
        }

        // Damage is applied only when neither a dodge nor a paid-for block succeeded.
        if (result == CombatEnums.AttackedResult.Damage)
        {
            Damage(enemyAttack);
            ResetLastStaminaUsingAction();
        }

        return result;
    }

    /// <summary>
    /// Ignored once the victory state is already current; otherwise the victory flag holds input
    /// until Update sees idle, and the weapon's vorpal setting goes to the enemy.
    /// </summary>
    public void EnemyDied()
    {
        if (_fsm.CurrentState != StateVictory)
        {
            _isVictorious = true;
            EnemyController.SetVorpalWeapon(_vorpalWeapon, _weaponType);
        }
    }

    /// <summary>
    /// A parry can begin only from the attack state, and only while IsAble holds.
    /// </summary>
    public void StartParry()
    {
        if (IsAble() && _fsm.CurrentState == StateAttack)
        {
            ((PlayerController.State)_fsm.CurrentState).StartParry();
        }
    }

    /// <summary>
    /// Both branches queue cinematics; when the player is able, a running block or dodge is
    /// interrupted first. The queue itself makes IsAble false at once, and Update enters the
    /// cinematics state once CanPerformCinematics allows.
    /// </summary>
    public void StartCinematics()
    {
        if (IsAble())
        {
            if (_fsm.CurrentState == StateBlock || _fsm.CurrentState == StateDodge)
            {
                ((PlayerController.State)_fsm.CurrentState).InterruptState();
            }

            _queueCinematics = true;
        }
        else
        {
            _queueCinematics = true;
        }
    }

    /// <summary>
    /// Clears any queued swipe and gives the animation name to the finishing-move state before
    /// switching to it.
    /// </summary>
    public void StartFinishingMove(string anim)
    {
        ResetAttackQueue();

        StateFinishingMove.SetAnim(anim);
        _fsm.SetState(StateFinishingMove);
    }

    /// <summary>
    /// Fraction of HP left, for example 45 / 150 = 0.3.
    /// </summary>
    public float GetHitPointsFactor()
    {
        return _playerConfig.Stats.CurrentHp / _playerConfig.Stats.TotalHp;
    }

    /// <summary>
    /// Each hand object is toggled only if it exists, so pole-arm models without a left-hand object
    /// are handled.
    /// </summary>
    public void SetDefaultWeaponVisibility(bool visible)
    {
        if (CurrentModelSpawner.ModelLeftHandInstance != null)
        {
            CurrentModelSpawner.ModelLeftHandInstance.SetActive(visible);
        }

        if (CurrentModelSpawner.ModelRightHandInstance != null)
        {
            CurrentModelSpawner.ModelRightHandInstance.SetActive(visible);
        }
    }

    /// <summary>
    /// Locks gestures and pattern checking, tells the enemy the combo landed and clears queued
    /// swipes. It adds the fighting-pit combo award when the current mission is a fighting pit,
    /// then reports completion to CombatController.
    /// </summary>
    public void PlayerComboSucceeded()
    {
        CanHandleGesture = false;
        mGestureController.CheckForPatterns = false;
        this.EnemyController.PlayerSuccededCombatCombo();
        ResetAttackQueue();

        if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
        {
            Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit()
                                                      .ScoreData.AddComboCompleteAward();

        }
        CombatController.Instance.SuccessfulComboCompletion();
        ResetLastStaminaUsingAction();
    }

    /// <summary>
    /// Locks gestures, tells the enemy about the miss and marks the swipe as wrong on the combo
    /// state so it can react.
    /// </summary>
    public void PlayerComboMissed()
    {
        CanHandleGesture = false;
        mGestureController.CheckForPatterns = false;
        this.EnemyController.PlayerMissedCombatCombo();
        mIsSwipeDoneCorrectly = false;
        StateComboAttack.DidWrongSwipe();
        ResetAttackQueue();
    }

    /// <summary>
    /// The flag makes ApplyDamage deal zero damage. OpenComboAttackOpportunity clears it, so it has
    /// effect only when set after the opportunity opens, and it lasts until CloseComboAttack.
    /// </summary>
    public void PlayAutoCombo()
    {
        mIsAutoCombo = true;
    }

    /// <summary>
    /// Passes the combo data to the combo state before entering it, turns pattern checking on and
    /// keeps gestures off until OnGestureShown. It also resets CombatController's combo statistics.
    /// </summary>
    public void OpenComboAttackOpportunity(ComboData comboData, ComboAnimData comboAnimData)
    {
        mIsAutoCombo = false;
        StateComboAttack.SetInitialData(comboData, comboAnimData);
        mGestureController.CheckForPatterns = true;

        CanHandleGesture = false;
        _fsm.SetState(StateComboAttack);
        CombatController.Instance.ResetComboStats();
    }

    /// <summary>
    /// During an enemy combo, patterns are checked but gestures stay off until OnGestureShown
    /// enables them.
    /// </summary>
    public void OnEnemyComboStarted()
    {
        mGestureController.CheckForPatterns = true;
        CanHandleGesture = false;
    }

    public void StartNextComboDefense(EnemyComboAnimData.AnimData animData)
    {
        mIsSwipeDoneCorrectly = false;
        StateVulnerable.StartNextComboDefense(animData);
    }

    /// <summary>
    /// Handled by whichever state is current, not necessarily the combo state; then pattern
    /// checking stops, gestures come back and auto combo ends.
    /// </summary>
    public void CloseComboAttack(bool isEnemyDead)
    {
        ((PlayerController.State)_fsm.CurrentState).CloseComboAttack(isEnemyDead);
        mGestureController.CheckForPatterns = false;
        CanHandleGesture = true;
        mIsAutoCombo = false;
    }

    /// <summary>
    /// Gestures are re-enabled on every call; only an open player combo also shows the gesture and
    /// informs the combo state.
    /// </summary>
    public void OnGestureShown()
    {
        if (EnemyController.IsOpenForPlayerCombo)
        {
            EnemyController.ShowComboGesture();
            StateComboAttack.OnGestureShown();
        }
        else if (EnemyController.IsExecutingEnemyCombo)
        {

        }
        
        CanHandleGesture = true;
    }

    public void StartComboAnim()
    {
        StateComboAttack.StartComboAnim();
        CanHandleGesture = false;
    }

    public void StartComboPreparation(ComboAnimData.AnimData animData)
    {
        StateComboAttack.StartNextComboAttack(animData);
        CanHandleGesture = false;
    }
    #endregion

    /// <summary>
    /// Releasing the button re-arms the stamina-out click sound, so it plays at most once per
    /// press.
    /// </summary>
    public void HandleBlock(bool pressed)
    {

        if (!pressed)
        {
            _shouldPlayStaminaOutClickSound = true;
        }

        
            // Nothing happens unless blocking is enabled and IsAble holds. Pressing while a
            // non-block state is blockable interrupts that state first. The press then enters the
            // block state if CanBlock passes, and the pressed or released value goes to the GUI
            // and the block state. If blocking is refused while stamina is depleted, one click
            // sound plays.
            if (_canHandleBlock && IsAble())
            {
                if (_fsm.CurrentState != StateBlock && pressed && ((PlayerController.State)_fsm.CurrentState).IsBlockable())
                {
                    ((PlayerController.State)_fsm.CurrentState).InterruptState();
                }

                if (CanBlock())
                {
                    if (_fsm.CurrentState != StateBlock && pressed)
                    {
                        _fsm.SetState(StateBlock);
                    }

                    if (_fsm.CurrentState == StateBlock)
                    {
                        if (EventHandleBlock != null)
                        {
                            EventHandleBlock(pressed);
                        }

                        ((PlayerController.State)_fsm.CurrentState).Block(pressed);
                    }
                }
                else if (_staminaDepleted && _shouldPlayStaminaOutClickSound)
                {
                    _soundController.OnStaminaOutClick();
                    _shouldPlayStaminaOutClickSound = false;
                }
            }
        
    }

    /// <summary>
    /// Requires dodging to be enabled, the direction to pass the filter and IsAble to hold. Any
    /// fresh press outside the dodge state discards the queued swipe, even if CanDodge then
    /// refuses. The press enters the dodge state, and the pressed or released value goes to the GUI
    /// and the dodge state. isTap is not read.
    /// </summary>
    public void HandleDodge(CombatEnums.DodgeDirection dodgeDirection, bool pressed, bool isTap)
    {
        if (_canHandleDodge)
        {
            if (_dodgeDirectionFilter == CombatEnums.DodgeDirection.None || _dodgeDirectionFilter == dodgeDirection)
            {
                if (IsAble())
                {
                    if (_fsm.CurrentState != StateDodge && pressed)
                    {
                        _nextAttack.direction = CombatEnums.Direction.None;
                    }

                    if (CanDodge())
                    {
                        if (_fsm.CurrentState != StateDodge && pressed)
                        {
                            _fsm.SetState(StateDodge);
                        }

                        if (_fsm.CurrentState == StateDodge)
                        {
                            if (EventHandleDodge != null)
                            {
                                EventHandleDodge(dodgeDirection, pressed);
                            }

                            ((PlayerController.State)_fsm.CurrentState).Dodge(dodgeDirection, pressed);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Judges drawn patterns only while a player combo is open or an enemy combo is running. This
    /// is allowed even when not able, as long as the character controllers are paused, for example
    /// by the tutorial. A correct complete pattern records a valid swipe, finishes the pattern and
    /// locks gestures. A correct but incomplete pattern changes nothing. A wrong pattern is ignored
    /// during the tutorial "ComboAttack" step; otherwise it finishes the pattern, counts as a miss
    /// only in a player combo, and locks gestures.
    /// </summary>
    public void HandleGesturePattern(GesturePattern pattern)
    {
        if (CanHandleGesture && _attackDirectionFilter == CombatEnums.Direction.None)
        {
            if (IsAble() || CombatController.Instance.CharacterControllersPaused)
            {
                if (EnemyController.IsOpenForPlayerCombo || EnemyController.IsExecutingEnemyCombo)
                {
                    mStartedGesturing = true;
                    bool isSuccess = false;

                    // CurrentPatternIndex must be a valid index into ComboGesturePatterns.
                    CombatEnums.Direction[] requiredDirections = EnemyController.ComboGesturePatterns[EnemyController.CurrentPatternIndex].Directions;

                    if (IsValidComboPattern(pattern, requiredDirections, out isSuccess))
                    {
                        if (isSuccess)
                        {
                            // In the tutorial combo step with controllers paused, a correct
                            // pattern resumes the player and enemy controllers before the swipe is
                            // recorded.
                            if (Singleton<TutorialManager>.Instance.IsEnabled && Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.Name == "ComboAttack"
                                && CombatController.Instance.CharacterControllersPaused)
                            {
                                CombatController.Instance.ResumePlayerEnemyControllers();
                            }
                            for (int i = 0; i < pattern.Directions.Length; i++)
                            {
                                Debug.Log(string.Format("{0} : {1} ", i, pattern.Directions[i]));
                            }

                            Debug.Log(" Combo: Correct Gesture " + pattern.Directions.ToString());
                            mIsSwipeDoneCorrectly = true;
                            StateComboAttack.DidValidSwipe();
                            pattern.Finish();
                            mStartedGesturing = false;
                            CanHandleGesture = false;
                        }
                        else if (Singleton<TutorialManager>.Instance.IsEnabled && Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.Name == "ComboAttack")
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (Singleton<TutorialManager>.Instance.IsEnabled && Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.Name == "ComboAttack")
                        {
                            return;
                        }

                        for (int i = 0; i < pattern.Directions.Length; i++)
                        {
                            Debug.Log(string.Format("{0} : {1} ", i, pattern.Directions[i]));
                        }
                        Debug.Log(" Combo: Wrong Gesture ");
                        pattern.Finish();
                        mStartedGesturing = false;

                        if (EnemyController.IsOpenForPlayerCombo)
                        {
                            PlayerComboMissed();
                        }

                        CanHandleGesture = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The tutorial sees every swipe first and can swallow it by returning false from OnUserAction.
    /// Otherwise, a swipe that passes the gesture gate, the direction filter and IsAble either
    /// starts or continues an attack, if CanAttack allows, or is queued. Queueing needs queueing
    /// enabled, no open player combo and the current state's consent.
    /// </summary>
    public void HandleGesture(Gesture.GestureData data)
    {
        if (Singleton<TutorialManager>.Instance.IsEnabled 
            && !Singleton<TutorialManager>.Instance.CurrentTutorial.OnUserAction(TutorialData.eCondition.Scratch, data.direction.ToString()))
        {
            return;
        }

        if (CanHandleGesture)
        {
            if (_attackDirectionFilter == CombatEnums.Direction.None || _attackDirectionFilter == data.direction)
            {
                if (IsAble())
                {
                    if (CanAttack())
                    {
                        if (_fsm.CurrentState != StateAttack)
                        {
                            _fsm.SetState(StateAttack);
                        }

                        if (EventHandleGesture != null)
                        {
                            EventHandleGesture(data.direction);
                        }

                        ((PlayerController.State)_fsm.CurrentState).Attack(ref data);
                    }
                    else if (_canQueueAttack && !EnemyController.IsOpenForPlayerCombo && ((PlayerController.State)_fsm.CurrentState).CanQueueAttack())
                    {
                        // GestureData is a struct passed by value, so this stores a copy; a later
                        // swipe replaces it.
                        _nextAttack = data;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A combo starts only when IsAble holds, CombatTimer is at least 1.0, the combo state is not
    /// current, no player combo is open, the combo meter is full and the enemy is alive.
    /// </summary>
    public void HandleCombo(bool pressed)
    {
        if (!pressed)
        {
            Debug.Log(" why it got triggered : Handle Combo");
        }

        if (IsAble()
                && CombatController.Instance.CombatTimer >= 1.0f
                && _fsm.CurrentState != StateComboAttack
                && !EnemyController.IsOpenForPlayerCombo
                && CombatController.Instance.IsComboFull()
                && EnemyController.IsEnemyAlive())
        {
            EnemyController.StartPlayerCombo();
        }
    }

    /// <summary>
    /// Both direction and angle are cleared, so a replayed swipe never carries a stale angle.
    /// </summary>
    public void ResetAttackQueue()
    {
        _nextAttack.direction = CombatEnums.Direction.None;
        _nextAttack.angle = 0.0f;
    }

    /// <summary>
    /// Deals damage only during an enemy combo, and each call raises the damage step. With power 20
    /// and increment 0.1, the first call makes the count 1 and adds 20 × 1 × 0.1 = 2, giving 22.
    /// The second gives 20 + 4 = 24. Auto combo turns the result to 0 before the multiplier
    /// applies. Blast effects are requested on every pattern except the last; with three patterns,
    /// index 2 gives false.
    /// </summary>
    public void ApplyDamage(float damageMultiplier, bool effects)
    {
        if (EnemyController.IsExecutingEnemyCombo)
        {
            Debug.Log(" Apply damage to player in Combo " + damageMultiplier.ToString());

            EnemyAttack aStruct = EnemyController.GetEnemyComboAttackData();
            float power = aStruct.AttackPower;
            StateVulnerable.AttackCountMultiplier++;
            float attackIncrement = (Main.Instance.playerProfile.LabourManager.CurrentBattleData.EnemyComboDamageMultiplierInc);
            float addingAmountDamage = (float)power * ((float)StateVulnerable.AttackCountMultiplier * (attackIncrement));
            Debug.Log(string.Format("attackpower:{0}  increment:{1} , multiplier:{2} ,  comboIndex:{3}", power, addingAmountDamage, attackIncrement, StateVulnerable.AttackCountMultiplier));
            power += addingAmountDamage;

            if (IsAutoCombo)
            {
                power = 0;
            }

            power = power * damageMultiplier;
            ReduceHp(power, aStruct);

            if (effects)
            {
                SpawnHitEffectsForCombo(EnemyController.CurrentPatternIndex < EnemyController.ComboGesturePatterns.Length - 1);
            }
        }
    }

    #region Movement Animations

    /// <summary>
    /// Without an attack no damage sound is chosen; the HP and death handling are the same.
    /// </summary>
    private bool ReduceHp(float damage)
    {
        return ReduceHp(damage, null);
    }

    /// <summary>
    /// Damage is cut to zero in god mode, or before the tutorial is complete while HP is under 10.
    /// Nothing is subtracted when HP is already negative, and the result is then false. Otherwise
    /// HP drops, sounds play when an attack is given, and falling below 1 HP first tries a forced
    /// tag to the next teammate and then EventResurrect. A successful tag or a resurrection returns
    /// true without raising EventHitPointsChanged. Only an unsaved death sets HP to zero, enters
    /// the dead state and returns false.
    /// </summary>
    private bool ReduceHp(float damage, EnemyAttack enemyAttack)
    {
        if (mPlayerGodMode.Value || (!Singleton<TutorialManager>.Instance.IsCompleted && _playerConfig.Stats.CurrentHp < 10))
        {
            damage = 0.0f;
        }

        // Raised before the subtraction, with the damage as possibly cut to zero above.
        RaiseEventReduceHitPoints(damage);

        if (_playerConfig.Stats.CurrentHp >= 0.0f)
        {
            _playerConfig.Stats.CurrentHp -= damage;

            if (enemyAttack != null)
            {
                // In the vulnerable state the sound depends on the enemy's combo attack type.
                // Types without their own sound fall back to a strong or weak impact chosen by the
                // attack type. The enemy's trait then adds a second sound.
                if (_fsm.CurrentState == StateVulnerable)
                {
                    bool playSwung = false;
                    switch (EnemyController.EnemyDataWrapper.ComboAttackType)
                    {
                        case CombatEnums.ComboAttackType.Sword:
                            playSwung = true;
                            break;
                        case CombatEnums.ComboAttackType.Club:
                            SoundController.OnClubDamage(CurrentHeroData.IsMale);
                            break;
                        case CombatEnums.ComboAttackType.DualAxe:
                            playSwung = true;
                            break;
                        case CombatEnums.ComboAttackType.Bow:
                            SoundController.OnDamageByRange(CurrentHeroData.IsMale);
                            break;
                        case CombatEnums.ComboAttackType.Knife:
                            SoundController.OnKnifeDamage(true);
                            break;
                        case CombatEnums.ComboAttackType.KnifeFemale:
                            SoundController.OnKnifeDamage(false);
                            break;
                        case CombatEnums.ComboAttackType.Magic:
                            SoundController.OnDamageByMagic(true);
                            break;
                        case CombatEnums.ComboAttackType.MagicFemale:
                            SoundController.OnDamageByMagic(false);
                            break;
                        case CombatEnums.ComboAttackType.DualSword:
                            playSwung = true;
                            break;
                        case CombatEnums.ComboAttackType.PoleArm:
                            playSwung = true;
                            break;
                        default:
                            playSwung = true;
                            break;
                    }

                    if (playSwung)
                    {
                        if (enemyAttack != null)
                        {
                            if (enemyAttack.AttackType == CombatEnums.AttackType.Strong)
                                SoundController.OnDamageStrong();
                            else
                                SoundController.OnDamageWeak();
                        }
                        else
                        {
                            SoundController.OnDamageStrong();
                        }
                    }

                    // Plays in addition to the combo-type sound, so one vulnerable hit can trigger
                    // two damage sounds.
                    if (EnemyController.EnemyDataWrapper.Trait == CombatEnums.Trait.Melee)
                    {
                        if (enemyAttack.AttackType == CombatEnums.AttackType.Strong)
                            _soundController.OnDamageStrong();
                        else
                            _soundController.OnDamageWeak();

                    }
                    else if (EnemyController.EnemyDataWrapper.Trait == CombatEnums.Trait.Magic)
                    {
                        _soundController.OnDamageByMagic(CurrentHeroData.IsMale);
                    }
                    else if (EnemyController.EnemyDataWrapper.Trait == CombatEnums.Trait.Range)
                    {
                        _soundController.OnDamageByRange(CurrentHeroData.IsMale);
                    }
                }
                else
                {
                    // Outside the vulnerable state, only the attack's strength picks the sound.
                    if (enemyAttack.AttackType == CombatEnums.AttackType.Strong)
                    {
                        _soundController.OnDamageStrong();
                    }
                    else
                    {
                        _soundController.OnDamageWeak();
                    }
                }
            }

            // The death threshold is 1 HP, not 0; for example HP 12 hit for 11.5 leaves 0.5 and
            // takes this path.
            if (_playerConfig.Stats.CurrentHp < 1.0f)
            {
                if (EnemyController.IsExecutingEnemyCombo)
                {
                    EnemyController.OnPlayerDieInCombo();
                }

                // Tries a forced switch to the next teammate index; a successful switch returns
                // true, so Damage can still move the machine into the damage state.
                if (CombatController.Instance.TryChangingPlayer(Main.Instance.playerProfile.PlayerManager.CurrentPlayerIndex + 1, true))
                {
                    return true;
                }

                bool success = false;
                if (EventResurrect != null)
                    success = EventResurrect();

                // Death sequence: HP is set to exactly 0 and reported, the damage texture is
                // applied and the machine enters the dead state before the listeners and the enemy
                // are told.
                if (!success)
                {
                    _playerConfig.Stats.CurrentHp = 0.0f;

                    if (EventHitPointsChanged != null)
                    {
                        EventHitPointsChanged(_playerConfig.Stats.CurrentHp, -1.0f * damage, _playerConfig.Stats.TotalHp, enemyAttack);
                    }

                    StateDamage.SetDamageTexture();
                    _fsm.SetState(StateDead);

                    if (EventPlayerDied != null)
                    {
                        EventPlayerDied();
                    }

                    EnemyController.PlayerDied();
                    return false;
                }
            }
            else
            {
                if (EventHitPointsChanged != null)
                {
                    EventHitPointsChanged(_playerConfig.Stats.CurrentHp, -1.0f * damage, _playerConfig.Stats.TotalHp, enemyAttack);
                }
            }

            return true;
        }

        return false;
    }
    #endregion

    /// <summary>
    /// Raises every selected teammate to at least "min_player_health". It counts teammates whose HP
    /// equals their fight-start HP after that raise and reports a no-damage victory only when all
    /// of them do. For example, two of three untouched is not enough.
    /// </summary>
    public void OnVictory()
    {
        List<string> names = new List<string>();
        int noDamagePlayers = 0;
        foreach (PlayerInfoData player in _playerProfile.SelectedPlayers)
        {
            float minHp = Main.Instance.Settings.GetFloat("min_player_health").Value;
            if (player.Config.Stats.CurrentHp < minHp)
            {
                player.Config.Stats.CurrentHp = minHp;
            }

            names.Add(player.DisplayName);

            if (player.Config.Stats.CurrentHp == player.Config.Stats.FightStartHp)
            {
                noDamagePlayers++;
            }
        }

        HdChallengeSystem.VictoryDataUpdate(names, (noDamagePlayers == names.Count));
    }

    /// <summary>
    /// Refills HP and stamina and sets fight-start HP for every selected teammate. When asked, it
    /// also clears each teammate's damage levels and textures using the combat data for that
    /// teammate's fight style. The stamina event fires once per teammate but always reports
    /// _playerConfig, the active teammate's config.
    /// </summary>
    public void ResetStatsToFight(bool clearDamageTexture = false)
    {
        PlayerInfoData[] players = Main.Instance.playerProfile.SelectedPlayers;

        foreach (PlayerInfoData player in players)
        {
            player.Config.Stats.CurrentHp = player.Config.Stats.TotalHp;
            player.Config.Stats.FightStartHp = player.Config.Stats.TotalHp;

            if (clearDamageTexture && player.Model != null)
            {
                PlayerCombatData playerCombatData = Main.Instance.playerProfile.PlayerManager.GetPlayerCombatDataById(player.HeroData.FightStyle);
                playerCombatData.ClearDamageLevels();
                player.Model.ClearAllDamageTexture(playerCombatData.Attack);
            }

            player.Config.Stats.CurrentFightStamina = player.Config.Stats.TotalFightStamina;

            if (EventFightStaminaChangedHandler != null)
            {
                EventFightStaminaChangedHandler(_playerConfig.Stats.CurrentFightStamina, _playerConfig.Stats.TotalFightStamina, 0.0f);
            }
        }

        ResetLastStaminaUsingAction();
    }

    /// <summary>
    /// Does nothing and returns false when stamina is already zero or below. Otherwise it subtracts
    /// the drain, sets stamina to 0 and marks it depleted when it falls under the low limit, and
    /// reports the change. It returns false only if the raw result went negative. With total 100
    /// and limit 15: 40 − 30 = 10 sets stamina to 0 yet returns true, while 20 − 30 = −10 returns
    /// false.
    /// </summary>
    public bool ReduceStamina(float staminaDrain)
    {
        if (_playerConfig.Stats.CurrentFightStamina > 0.0f)
        {
            float temp = _playerConfig.Stats.CurrentFightStamina - staminaDrain;
            _playerConfig.Stats.CurrentFightStamina = temp;

            if (IsLowOnStamina())
            {

                _playerConfig.Stats.CurrentFightStamina = 0.0f;
                _staminaDepleted = true;
                _soundController.OnStaminaOut();
            }

            if (EventFightStaminaChangedHandler != null)
            {
                EventFightStaminaChangedHandler(_playerConfig.Stats.CurrentFightStamina, _playerConfig.Stats.TotalFightStamina, -1.0f * staminaDrain);
            }

            if (temp < 0.0f)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    public void CheckForVulnerable()
    {
    }

    /// <summary>
    /// Runs only while IsAble holds. If ReduceHp reports that the player is still in play, a living
    /// player outside the damage and vulnerable states enters the damage state. Whichever state is
    /// then current gets its Damage hook. Hit effects play even when ReduceHp returned false.
    /// </summary>
    private void Damage(EnemyAttack enemyAttack)
    {
        if (IsAble())
        {
            if (ReduceHp(enemyAttack.AttackPower, enemyAttack))
            {
                if (_playerConfig.Stats.CurrentHp >= 1.0f && _fsm.CurrentState != StateDamage && _fsm.CurrentState != StateVulnerable)
                {
                    _fsm.SetState(StateDamage);
                }

                ((PlayerController.State)_fsm.CurrentState).Damage(enemyAttack);
            }

            EffectsController.Damage(enemyAttack.AttackDir);
        }
    }

    /// <summary>
    /// Stamina lost per second at the hero's rate, for example 100 × 0.05 = 5.
    /// </summary>
    public float GetStaminaDepletionRate()
    {
        PlayerConfig.PlayerStats playerStats = _playerProfile.SelectedPlayers[_playerProfile.PlayerManager.CurrentPlayerIndex].Config.Stats;

        return playerStats.TotalFightStamina * CurrentHeroData.Stamina.GetStaminaDepletionRate();
    }

    /// <summary>
    /// Drains the active teammate by total × rate × RealDeltaTime each call, so a frame can leave
    /// stamina slightly negative. The next call then sets it to 0 and marks it depleted. For
    /// example, 100 × 0.05 × 0.02 removes 0.1.
    /// </summary>
    public void StaminaDepletion()
    {
        PlayerConfig.PlayerStats playerStats = _playerProfile.SelectedPlayers[_playerProfile.PlayerManager.CurrentPlayerIndex].Config.Stats;

        if (playerStats.CurrentFightStamina > 0.0f)
        {
            float deltaAmount = 0.0f;

            float depletionRate = CurrentHeroData.Stamina.GetStaminaDepletionRate();

            deltaAmount = playerStats.TotalFightStamina * depletionRate * CombatTimeWrapper.RealDeltaTime;
            playerStats.CurrentFightStamina -= deltaAmount;

            ExecuteStaminaChangeDelegates(-1.0f * deltaAmount);
        }
        else
        {
            playerStats.CurrentFightStamina = 0.0f;
            _staminaDepleted = true;
        }
    }

    /// <summary>
    /// Runs only during combat and skips teammates with no HP or full stamina. The active teammate
    /// regains stamina only while able and not blocking or in cinematics, with the safe rate while
    /// vulnerable. Others regain at the inactive rate taken from the active hero's data, without an
    /// event.
    /// </summary>
    private void StaminaRegen()
    {
        if (!CombatController.Instance.IsCombatInProgress())
            return;

        PlayerInfoData[] players = _playerProfile.SelectedPlayers;

        for (int i = 0; i < players.Length; i++)
        {
            PlayerConfig.PlayerStats playerStats = players[i].Config.Stats;

            if (playerStats.CurrentHp > 0.0f)
            {
                if (playerStats.CurrentFightStamina < playerStats.TotalFightStamina)
                {
                    if (i == _playerProfile.PlayerManager.CurrentPlayerIndex)
                    {
                        if (IsAble() && _fsm.CurrentState != StateBlock && _fsm.CurrentState != StateCinematics)
                        {
                            float staminaRegenFactor = 1.0f;
                            float deltaAmount = 0.0f;

                            if (_fsm.CurrentState == StateVulnerable)
                            {
                                staminaRegenFactor = CurrentHeroData.Stamina.GetSafeStaminaRegenFactor();
                            }
                            else
                            {
                                staminaRegenFactor = CurrentHeroData.Stamina.GetStaminaRegenFactor();
                            }

                            // Gain is total × factor × RealDeltaTime. When it would overshoot, the
                            // reported amount is trimmed to what was actually added; for example,
                            // 100 × 0.1 × 0.02 = 0.2 at 99.9 reports 0.1.
                            deltaAmount = playerStats.TotalFightStamina * staminaRegenFactor * CombatTimeWrapper.RealDeltaTime;
                            playerStats.CurrentFightStamina += deltaAmount;

                            if (playerStats.CurrentFightStamina > playerStats.TotalFightStamina)
                            {
                                deltaAmount -= playerStats.CurrentFightStamina - playerStats.TotalFightStamina;
                                playerStats.CurrentFightStamina = playerStats.TotalFightStamina;
                            }

                            ExecuteStaminaChangeDelegates(deltaAmount);
                        }
                    }
                    else
                    {
                        playerStats.CurrentFightStamina += playerStats.TotalFightStamina * CurrentHeroData.Stamina.GetInactiveStaminaRegenFactor()
                                                        * CombatTimeWrapper.RealDeltaTime;

                        if (playerStats.CurrentFightStamina > playerStats.TotalFightStamina)
                        {
                            playerStats.CurrentFightStamina = playerStats.TotalFightStamina;
                        }
                    }
                }
            }
        }

        // Depletion ends only once stamina is back above the same low limit IsLowOnStamina uses,
        // and listeners are told with false.
        if (_staminaDepleted && !IsLowOnStamina())
        {
            _staminaDepleted = false;
            if (EventOutOfStamina != null)
            {
                EventOutOfStamina(false);
            }
        }
    }

    /// <summary>
    /// If the ViolenceEnabled flag differs from its old value,
    /// clears or re-evaluates the damage textures of the attack and damage states.
    /// </summary>
    private bool _oldViolenceCfg = false;
    /// <summary>
    /// Called from Update on every frame in which updates are allowed, and compares the platform
    /// setting with the value recorded in Setup.
    /// </summary>
    private void UpdateViolenceCfg()
    {
        if (Singleton<HdPlatform>.Instance.ViolenceEnabled == false)
        {
            if (Singleton<HdPlatform>.Instance.ViolenceEnabled != _oldViolenceCfg)
            {
                StateAttack.ClearDamageTexture();
                StateDamage.ClearDamageTexture();
            }
        }
        else
        {
            if (Singleton<HdPlatform>.Instance.ViolenceEnabled != _oldViolenceCfg)
            {
                StateAttack.ReEvalDamageTexture();
                StateDamage.ReEvalDamageTexture();
            }
        }

    }

    #region ComboEffect
    /// <summary>
    /// The particle comes from the equipped armor's combo effects, so the armor must be an
    /// ItemArmor with ComboEffects.
    /// </summary>
    public void SpawnEffectsForCombo()
    {
        ItemArmor equippedArmor = Main.Instance.playerProfile.PlayerManager.CurrentPlayer.Equipment.Armor.Data
                                                  as ItemArmor;

        _effectsController.SpawnEffectsForCombo(true, CurrentHeroData.ComboAttackType,
            equippedArmor.ComboEffects.SpawnParticle);
    }

    /// <summary>
    /// Pole arms throw a projectile. Combo types whose name contains "Magic", such as Magic and
    /// MagicFemale, throw flames. Every other type spawns nothing.
    /// </summary>
    public void SpawnThrowEffectsForCombo(float duration, string hand)
    {
        ItemArmor equippedArmor = Main.Instance.playerProfile.PlayerManager.CurrentPlayer.Equipment.Armor.Data
                                                  as ItemArmor;
        if (CurrentHeroData.ComboAttackType == CombatEnums.ComboAttackType.PoleArm)
        {
            _effectsController.ThrowProjectile(true, equippedArmor.ComboEffects.ExecParticle, duration, hand);
        }
        else if (CurrentHeroData.ComboAttackType.ToString().Contains("Magic"))
        {
            _effectsController.ThrowFireFlames(true, equippedArmor.ComboEffects.ExecParticle, duration, hand);
        }
    }

    /// <summary>
    /// Only pole-arm heroes get a trail, attached at the weapon node named "WeaponTrailEdge".
    /// </summary>
    public void SpawnTrailEffectsForCombo()
    {
        ItemArmor equippedArmor = Main.Instance.playerProfile.PlayerManager.CurrentPlayer.Equipment.Armor.Data
                                                  as ItemArmor;
        if (CurrentHeroData.ComboAttackType == CombatEnums.ComboAttackType.PoleArm)
        {
            _effectsController.ShowTrailEffect(true, equippedArmor.ComboEffects.ExecParticle, "WeaponTrailEdge");
        }
    }

    /// <summary>
    /// Spawns only for pole-arm heroes whose armor has combo effects with hit particles; the blast
    /// uses the armor's blast particles at "WeaponEnd".
    /// </summary>
    public void SpawnBlastEffects()
    {
        ItemArmor equippedArmor = Main.Instance.playerProfile.PlayerManager.CurrentPlayer.Equipment.Armor.Data 
                                                  as ItemArmor;

        if (equippedArmor.ComboEffects != null && equippedArmor.ComboEffects.HitParticles != null
            && CurrentHeroData.ComboAttackType == CombatEnums.ComboAttackType.PoleArm)
        {
            _effectsController.SpawnBlastEffects(true, equippedArmor.ComboEffects.BlastParticles, "WeaponEnd");
        }
    }

    /// <summary>
    /// Ground-fall particles are spawned on the active model at its "EChest_M" node when the armor
    /// has hit particles.
    /// </summary>
    public void SpawnGroundDustEffects()
    {
        ItemArmor equippedArmor = Main.Instance.playerProfile.PlayerManager.CurrentPlayer.Equipment.Armor.Data
                                                  as ItemArmor;

        if (equippedArmor.ComboEffects != null && equippedArmor.ComboEffects.HitParticles != null)
        {
            _effectsController.SpawnGroundFallEffects(mCurrentModelSpawner.ModelInstance, equippedArmor.ComboEffects.GroundFallParticles, "EChest_M");
        }
    }

    /// <summary>
    /// The effect style follows the enemy's combo attack type, not the hero's. isblast comes from
    /// ApplyDamage, where it is true for every pattern but the last.
    /// </summary>
    public void SpawnHitEffectsForCombo(bool isblast)
    {
        ItemArmor equippedArmor = Main.Instance.playerProfile.PlayerManager.CurrentPlayer.Equipment.Armor.Data
                                                  as ItemArmor;

        if (equippedArmor.ComboEffects != null && equippedArmor.ComboEffects.HitParticles != null)
        {
            _effectsController.GenerateComboHitEffects(EnemyController.EnemyDataWrapper.ComboAttackType, true, isblast,
                    equippedArmor.ComboEffects.HitParticles);
        }
    }
    #endregion

    #region States
    public bool IsBlocking()
    {
        return _fsm.CurrentState == StateBlock;
    }

    /// <summary>
    /// Does nothing when already idle. Otherwise it drops any queued cinematics, enters idle and
    /// lets the idle state force its animation.
    /// </summary>
    public void ForceIdle()
    {
        if (_fsm.CurrentState != StateIdle)
        {
            _queueCinematics = false;
            _fsm.SetState(StateIdle);
            ((PlayerController.State)_fsm.CurrentState).ForceIdleAnim();
        }
    }

    /// <summary>
    /// Drops any queued cinematics so that Update does not pull the player out of recovery into
    /// cinematics.
    /// </summary>
    public void RecoverFromDeath()
    {
        if (_fsm.CurrentState != StateRecoverFromDead)
        {
            _queueCinematics = false;
            _fsm.SetState(StateRecoverFromDead);
        }
    }

    public void PlayFinalDeathAnim()
    {
        _stateDead.PlayFinalDeathAnim();
    }
    #endregion

    /// <summary>
    /// Queued cinematics wait while the player is attacking, taking damage, tagging, vulnerable, in
    /// a combo or recovering; every other listed state lets them start.
    /// </summary>
    private bool CanPerformCinematics()
    {
        if (_fsm.CurrentState == StateIdle
                || _fsm.CurrentState == StateBlock
                || _fsm.CurrentState == StateDodge
                || _fsm.CurrentState == StateCinematics
                || _fsm.CurrentState == StateBlank
                || _fsm.CurrentState == StateDead
                || _fsm.CurrentState == StateVictory
                || _fsm.CurrentState == StateFinishingMove)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Victory is released only from idle, which keeps the _isVictorious input lock on until the
    /// player has settled.
    /// </summary>
    private bool CanVictory()
    {
        if (_fsm.CurrentState == StateIdle)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Blocking can start or continue only from idle or block, and never while cinematics are
    /// queued.
    /// </summary>
    private bool CanBlock()
    {
        if (_fsm.CurrentState == StateIdle || _fsm.CurrentState == StateBlock)
        {
            if (!_queueCinematics)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same rule as CanBlock, applied to the dodge state.
    /// </summary>
    private bool CanDodge()
    {
        if (_fsm.CurrentState == StateIdle || _fsm.CurrentState == StateDodge)
        {
            if (!_queueCinematics)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Attacks are allowed from idle, from block, or from attack when that state can be overridden,
    /// and never while cinematics are queued. From an overridable dodge this interrupts the dodge
    /// as a side effect but still returns false, so a later check, such as Update's queued-swipe
    /// replay, can succeed.
    /// </summary>
    private bool CanAttack()
    {
        if (_fsm.CurrentState == StateIdle || _fsm.CurrentState == StateAttack || _fsm.CurrentState == StateBlock)
        {
            if (!_queueCinematics)
            {
                if (_fsm.CurrentState == StateAttack)
                {
                    return ((PlayerController.State)_fsm.CurrentState).CanOverride();
                }

                return true;
            }
        }

        if (_fsm.CurrentState == StateDodge && ((PlayerController.State)_fsm.CurrentState).CanOverride())
        {
            ((PlayerController.State)_fsm.CurrentState).InterruptState();
        }

        return false;
    }

    /// <summary>
    /// False in the dead, cinematics, tag-in, tag-out, victory and recover states. It is also false
    /// while victory is pending, while paused, or while cinematics are queued. Every input handler
    /// and most damage paths check it.
    /// </summary>
    private bool IsAble()
    {
        if (_fsm.CurrentState == StateDead
                || _fsm.CurrentState == StateCinematics
                || _fsm.CurrentState == StateTagIn
                || _fsm.CurrentState == StateTagOut
                || _fsm.CurrentState == StateVictory
                || _fsm.CurrentState == StateVictory
                || _fsm.CurrentState == StateRecoverFromDead
                || _isVictorious
                || _isPaused
                || _queueCinematics)
        {
            return false;
        }

        return true;
    }

    //***********************************
    public void FinishCinematics(bool intro, bool skiped, bool cinematicsAvailable)
    {
        if (intro)
        {
            if (cinematicsAvailable)
            {
                if (skiped)
                {
                    if (_fsm.CurrentState != null)
                    {
                        ((PlayerController.State)_fsm.CurrentState).FinishCinematics();
                    }
                }
            }
            else
            {
                _fsm.SetState(StateCinematics);

                if (_fsm.CurrentState != null)
                {
                    ((PlayerController.State)_fsm.CurrentState).FinishCinematics();
                }
            }
        }
        else
        {
            if (cinematicsAvailable)
            {
                if (skiped)
                {
                    ForceIdle();
                }
            }
            else
            {
                ForceIdle();
            }

            ResetAttackQueue();
            _fsm.SetNextState(StateIdle);
        }
    }

    /// <summary>
    /// Sets the flag before pausing so that IsAble and the CanAnimate setter see the pause at once.
    /// </summary>
    public void Pause()
    {
        _isPaused = true;
        AnimationUtil.Pause();
        _fsm.Pause();
    }

    //***********************************
    public void Resume()
    {
        _isPaused = false;
        if (_canAnimate)
        {
            AnimationUtil.Resume();
        }

        if (_fsm != null)
        {
            if (_fsm.CurrentState == StateBlock)
            {
                Debug.Log("from Resume ");
                HandleBlock(false);
            }

            _fsm.Resume();
        }
    }

    /// <summary>
    /// Release cases detach the weapon to the scene root. Attach cases parent it to the hand node
    /// and zero its local pose, so it sits exactly at the node. Unknown names are ignored.
    /// Attaching the left hand needs ModelShield, which only non-pole-arm heroes have.
    /// </summary>
    public void ChangeNode(string nodeToChange)
    {
        switch (nodeToChange)
        {
            case "ReleaseRightHand":
                ModelSword.parent = null;
                break;

            case "ReleaseLeftHand":
                ModelShield.parent = null;
                break;

            case "AttachRightHand":
                ModelSword.parent = ModelRightHandNode.transform;
                ModelSword.localPosition = Vector3.zero;
                ModelSword.localRotation = Quaternion.identity;
                break;

            case "AttachLeftHand":
                ModelShield.parent = ModelLeftHandNode.transform;
                ModelShield.localPosition = Vector3.zero;
                ModelShield.localRotation = Quaternion.identity;
                break;

            default:
                break;
        }
    }
    /// <summary>
    /// Checks that the drawn directions match the start of the required ones, and sets success only
    /// when the last required step has been matched. With required Up, Right, Down: Up, Right is
    /// valid but not yet a success, and all three make a success. Input longer than required is
    /// invalid.
    /// </summary>
    private bool IsValidComboPattern(GesturePattern pattern, CombatEnums.Direction[] reqDirections, out bool success)
    {
        CombatEnums.Direction[] directions = pattern.Directions;
        int[] quadrants = pattern.Quadrants;

        success = false;
        if (reqDirections.Length < directions.Length)

            return false;
        bool correctCombo = true;
        for (int i = 0; i < directions.Length; i++)
        {
            // Patterns of more than two steps accept a diagonal through the quadrant rule, which
            // needs at least one quadrant per drawn direction; shorter patterns demand exact
            // directions.
            if (reqDirections.Length > 2)
            {
                if (!IsPatternDirectionOk(reqDirections[i], directions[i], quadrants[i]))
                {
                    correctCombo = false;
                    break;
                }
            }
            else
            {
                //Force 4 directional
                if (directions[i] != reqDirections[i])
                {
                    correctCombo = false;
                    break;
                }
            }
            // Reached only when every earlier step matched, because a mismatch breaks out of the
            // loop first.
            if (i == reqDirections.Length - 1)
            {
                success = true;
            }
        }
        return correctCombo;
    }

    /// <summary>
    /// Accepts an exact direction, or a quadrant value paired with a diagonal: 3 for DownLeft, 2
    /// for DownRight, 4 for UpLeft and 1 for UpRight.
    /// </summary>
    private bool IsPatternDirectionOk(CombatEnums.Direction requiredDirection, CombatEnums.Direction inputDirection, int quadrant)
    {
        if (inputDirection == requiredDirection)
        {
            return true;
        }

        if (requiredDirection == CombatEnums.Direction.DownLeft && quadrant == 3)
        {
            return true;
        }

        if (requiredDirection == CombatEnums.Direction.DownRight && quadrant == 2)
        {
            return true;
        }

        if (requiredDirection == CombatEnums.Direction.UpLeft && quadrant == 4)
        {
            return true;
        }

        if (requiredDirection == CombatEnums.Direction.UpRight && quadrant == 1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the same under-1-HP death threshold as ReduceHp; for example, 10 HP hit for 9.5 leaves
    /// 0.5 and counts as dead. Nothing is changed.
    /// </summary>
    public bool IsDeadByAttack(float damage)
    {
        float newHp = _playerConfig.Stats.CurrentHp - damage;
        if (newHp < 1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Replaces the enemy that all later checks and notifications use, and records that enemy's
    /// fight style.
    /// </summary>
    public void EnemyTagged(IEnemyController enemyController, CombatEnums.FightStyles fightStyle)
    {
        ChangeEnemyController(enemyController);
        ChangeCombatFightStyles(fightStyle);
    }

    #region TagFunctions

    private void ChangeEnemyController(IEnemyController enemyController)
    {
        EnemyController = enemyController;
    }

    private void ChangeCombatFightStyles(CombatEnums.FightStyles fightStyle)
    {
        CurrentEnemyFightStyle = fightStyle;
    }

    #endregion

    public bool IsDead()
    {
        return _fsm.CurrentState == StateDead;
    }

    public bool IsVulnerable()
    {
        return _fsm.CurrentState == StateVulnerable;
    }

    /// <summary>
    /// The limit is rounded up, for example ceil(100 × 0.12) = 12, so 11.9 stamina counts as low.
    /// ReduceStamina, Attacked and StaminaRegen all use this same limit.
    /// </summary>
    public bool IsLowOnStamina()
    {

        float goalLowStaminaLimit = Mathf.Ceil(PlayerConfig.Stats.TotalFightStamina * CurrentHeroData.Stamina.GetStaminaMinFactor());
        return _playerConfig.Stats.CurrentFightStamina < goalLowStaminaLimit;
    }

    /// <summary>
    /// Base for every player state. By default no block or dodge is active, nothing is blockable or
    /// overridable, and queueing swipes is allowed; every other hook does nothing. The controller
    /// casts the current state to this type before calling any hook.
    /// </summary>
    public class State : Fsm<PlayerController>.StateBase
    {
        public State() : base() { }

        public override void Init(PlayerController owner, Fsm<PlayerController> fsm)
        {
            base.Init(owner, fsm);
        }

        #region Virtual Functions
        /// <summary>
        /// Attacked consults this on whatever state is current, so only states that override it can
        /// ever block.
        /// </summary>
        public virtual bool IsBlockActive()
        {
            return false;
        }

        public virtual void Block(bool pressed)
        {

        }

        public virtual bool IsDodgeActive(CombatEnums.Direction attackDirection)
        {
            return false;
        }

        public virtual void Dodge(CombatEnums.DodgeDirection dodgeDirection, bool pressed)
        {

        }

        public virtual void InterruptState()
        {

        }

        public virtual bool IsBlockable()
        {
            return false;
        }

        public virtual void PerfectlyBreak(CombatEnums.Direction pbDirection)
        {
        }

        /// <summary>
        /// CanAttack uses this to let a running attack or dodge be cut short by a new swipe.
        /// </summary>
        public virtual bool CanOverride()
        {
            return false;
        }

        /// <summary>
        /// Returning true by default means any state that does not override this accepts a queued
        /// swipe when HandleGesture cannot attack at once.
        /// </summary>
        public virtual bool CanQueueAttack()
        {
            return true;
        }

        public virtual void Attack(ref Gesture.GestureData data)
        {

        }

        public virtual void StartParry()
        {

        }

        public virtual void Attacked()
        {

        }

        public virtual void Damage(EnemyAttack enemyAttack)
        {

        }

        public virtual void ForceIdleAnim()
        {

        }

        public virtual void FinishCinematics()
        {

        }

        public virtual void StartComboAttack(ComboData comboData)
        {

        }

        public virtual void CloseComboAttack(bool isEnemyDead)
        {

        }
        #endregion
    }
}
