/*
 * Runs one battle: it starts the asynchronous loads for gesture, combo and enemy data, builds the
 * HUD, the prepare screen and the weapon trails, and then drives combat every frame. Enemy loading
 * is a callback chain. Fight styles load first, OnFightStylesLoaded then requests each enemy's
 * data, and OnEnemyDataLoaded counts the arrivals before requesting minion and audio bundles. The
 * hero attack types gathered in the constructor decide which animation and audio bundle names are
 * built. Every bundle handle goes into mGamePlayBundles, and Destroy releases only the handles
 * found there.
 */
using System.Collections.Generic;
using System;
using System.Linq;

public class FightScene : GameMode
{
    /// <summary>
    /// Signature of the callback that LoadEnemiesForNextFightingPitStage stores and that
    /// OnEnemyDataLoaded invokes once every enemy has loaded.
    /// </summary>
    public delegate void OnEnemiesLoaded();

    private ComboDataManager mComboDataManager;
    private Hud mHud;
    private CombatPrepareUI mCombatPrepareUI;

    /// <summary>
    /// Indexed like the enemy id list built in OnFightStylesLoaded. A slot stays null until its
    /// enemy's data arrives.
    /// </summary>
    private EnemyData[] mEnemyDataList;
    private List<HdEnemyDataManager.Entry> mEnemies;
    /// <summary>
    /// Counts OnEnemyDataLoaded calls for the current load, and the completion test compares it
    /// with the array length.
    /// </summary>
    private int mLoadedEnemyCount;
    /// <summary>
    /// Null during the first load started by the constructor, so that load completes without a
    /// callback. Only LoadEnemiesForNextFightingPitStage sets it.
    /// </summary>
    private OnEnemiesLoaded mEnemiesLoadedCallback;
    private GestureController mGestureController;
    private InputController mInputController;
    private CombatController mCombatController;
    private EnemyWeaponTrail mLeftWeaponTrail;
    private EnemyWeaponTrail mRightWeaponTrail;
    private List<BundleHandle> mGamePlayBundles;
    /// <summary>
    /// The distinct combo and finishing-move types of the selected heroes. Every hero, camera,
    /// minion and hero weapon-audio bundle name is built from this list.
    /// </summary>
    private List<CombatEnums.ComboAttackType> mHeroComboAttackTypes;

    public FightScene() {
        mMode = eMode.FightScene;
        AllAssetLoaded = false;
        mCombatController = new CombatController();
        mInputController = new InputController();
        mGamePlayBundles = new List<BundleHandle>();
        // The gesture controller is built on the input controller, so the input controller has to
        // be created first.
        mGestureController = new GestureController(mInputController);
        BundleManager.Instance.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/GestureData.xml"),
            new BundleManager.LoadAssetCallback(mGestureController.OnDataLoaded), BundleJob.AssetType.Config);
        
        //Load init data.
        mLoadedEnemyCount = 0;
        // Starts the enemy chain, which OnFightStylesLoaded continues once the fight styles are
        // in.
        mEnemies = GetEnemiesForFight();
        EnemyFightStyleDataManager = new HdEnemyFightStyleDataManager();
        EnemyFightStyleDataManager.LoadFightStylesForEnemies(mEnemies, OnFightStylesLoaded);

        //create the playerInfoData
        var playerInfo = Main.Instance.playerProfile.PlayerManager.SelectedPlayers;
        Main.Instance.playerProfile.PlayerManager.CreatePlayersForFight();
        // This has to run before the animation loads below, which iterate the list it builds. The
        // later enemy callbacks read the same list to load minion and audio bundles.
        PopulateListOfComboAndFinishingAttackTypes(playerInfo);
        // All bundle loads are skipped when assets are not read from bundles.
        if (BundleManager.Instance.LoadAssetsFromBundles)
        {
            LoadVictoryAnimations();
            LoadComboAndFinishingMoveAnimations();
        }

        mComboDataManager = new ComboDataManager();
        BundleManager.Instance.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/ComboData.xml"),
            new BundleManager.LoadAssetCallback(mComboDataManager.OnDataLoaded), BundleJob.AssetType.Config);
        mHud = new Hud();
        mHud.Initialize();

        //create combat prepare ui
        mCombatPrepareUI = HdResources.InstantiateAndGetComponent<CombatPrepareUI>("Core/Prefabs/FightScene/CombatPrepareUI");
        var uiAnchorSide = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        // The UI is parented to the centre anchor, then its local position and scale are reset, so
        // it sits at the anchor's origin at unit scale.
        mCombatPrepareUI.gameObject.transform.parent = uiAnchorSide.transform;
        mCombatPrepareUI.gameObject.transform.localPosition = UnityEngine.Vector3.zero;
        mCombatPrepareUI.gameObject.transform.localScale = UnityEngine.Vector3.one;

        //create weapon trail
        mLeftWeaponTrail = HdResources.InstantiateAndGetComponent<EnemyWeaponTrail>("Core/Prefabs/FightScene/WeaponTrail");
        // The right trail is a clone of the left trail's instance, not a second load of the
        // prefab.
        mRightWeaponTrail = (UnityEngine.Object.Instantiate(mLeftWeaponTrail.gameObject) as UnityEngine.GameObject).GetComponent<EnemyWeaponTrail>();

        // Bloom is only ever switched on here, and only outside low-generation devices. A camera
        // without HdBloom is left as it is.
        if (!HdPlatform.Instance.IsLowGeneration()) {
            HdBloom bloom = Main.Instance.GetMainCamera().GetComponent<HdBloom>();
            if (bloom != null) { bloom.enabled = true; }
        }

        SoundManager.Instance.LoadPlayerSpecificSounds(Main.Instance.playerProfile.SelectedPlayers);
        // Boss sounds load only when the selected mission of the current labour is a boss battle.
        if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsBossBattle) {
            SoundManager.Instance.LoadBossSpecificSounds();
        }
    }

    /// <summary>
    /// Reloads enemies through the same chain the constructor uses. The callback runs once all of
    /// the new enemy data has loaded. The count is reset first because the completion test compares
    /// it against the new list.
    /// </summary>
    public void LoadEnemiesForNextFightingPitStage( OnEnemiesLoaded callback)
    {
        mLoadedEnemyCount = 0;
        mEnemies = GetEnemiesForFight();
        EnemyFightStyleDataManager.LoadFightStylesForEnemies(mEnemies, OnFightStylesLoaded);
        mEnemiesLoadedCallback = callback;
    }
    public override void OnAllAssetsLoaded()
    {
        // Sets AllAssetLoaded last, after combat, the HUD and the profile delegates are ready. The
        // HUD is built hidden, with the cinema-scope bars shown.
        mCombatController.Init(
            Main.Instance.playerProfile,
            Main.Instance.playerProfile.LabourManager.CurrentBattleData,
            false,
            false,
            false,
            false);

        mHud.CreateTagButtons();
        mHud.CreateHUD();
        mHud.RootHUDTransform.gameObject.SetActive(true);
        mHud.SetHUDVisibility(false);
        mHud.SetCinemaScopeVisibility(true, false, null);
        Main.Instance.playerProfile.AchievementManager.SetDelegate();
		Main.Instance.playerProfile.LeaderboardManager.SetDelegate();
        Main.Instance.playerProfile.ChallengeSystem.SetDelegate();
        AllAssetLoaded = true;
    }

    public override void Update(float deltaTime)
    {
        // The gesture and input controllers update before combat and the HUD, so those two run
        // after this frame's input has been processed.
        mGestureController.Update(deltaTime);
        mInputController.Update(deltaTime);
        UpdateDebugInputs();
        mCombatController.Update(deltaTime);
        mHud.Update(deltaTime);
    }
   
    public override void Destroy()
    {
        mHud.Destroy();
        if (mCombatController != null)
        {
            mCombatController.ClearMemory();
            mCombatController.Destroy();
        }

        if (mCombatPrepareUI != null)
        {
            mCombatPrepareUI.Destroy();
            UnityEngine.Object.Destroy(mCombatPrepareUI.gameObject);
        }

        mHud = null;
        mCombatPrepareUI = null;
        mCombatController = null;

        // Releases every bundle handle this fight created and skips null entries. The list itself
        // is then set to null.
        if (mGamePlayBundles != null)
        {
            foreach (var bundle in mGamePlayBundles)
            {
                if (bundle != null)
                {
                    bundle.Release();
                }
            }
        }
        Main.Instance.playerProfile.PlayerManager.DestroyPlayersLeavingOneInMemory();
        mGamePlayBundles = null;
        // base.Destroy runs last, after this mode's own objects are gone.
        base.Destroy();
    }

    public override void OnApplicationEnterBackgound()
    {
        // After Destroy the combat controller is null, so a background event then does nothing.
        if (mCombatController != null)
        {
            mCombatController.OnApplicationPause(true);
        }
    }

    public ComboDataManager ComboDataManager
    {
        get { return mComboDataManager; }
    }

    public Hud GameHud
    {
        get { return mHud; }
    }

    public CombatPrepareUI CombatPrepareUI
    {
        get { return mCombatPrepareUI; }
    }

    public EnemyData[] EnemyDataList
    {
        get { return mEnemyDataList; }
    }

    public InputController InputController
    {
        get { return mInputController; }
    }

    public GestureController GestureController
    {
        get { return mGestureController; }
    }

    public EnemyWeaponTrail LeftWeaponTrail
    {
        get { return mLeftWeaponTrail; }
    }

    public EnemyWeaponTrail RightWeaponTrail
    {
        get { return mRightWeaponTrail; }
    }

    public CombatController CombatController 
    {
        get { return mCombatController; }
    }

    private void UpdateDebugInputs()
    {
    }

    /// <summary>
    /// Builds the id list again from GetEnemiesForFight instead of reusing mEnemies. mEnemyDataList
    /// is sized to that list before the async loads start, so each callback finds its slot.
    /// </summary>
    private void OnFightStylesLoaded()
    {
        // load enemy data
        var enemyIds = GetEnemiesForFight().Select(x => x.Id).ToList();
        mEnemyDataList = new EnemyData[enemyIds.Count];
        Singleton<HdEnemyDataManager>.Instance.LoadEnemiesAsync(enemyIds, OnEnemyDataLoaded);
    }

    /// <summary>
    /// When no battle is current, one is first chosen from the loading scene name. Returns null for
    /// a multiplayer event, and otherwise a fresh list from the battle's CreateEnemyDataList.
    /// </summary>
    private List<HdEnemyDataManager.Entry> GetEnemiesForFight()
    {
        if (Main.Instance.playerProfile.LabourManager.CurrentBattleData == null)
        {
            Main.Instance.playerProfile.LabourManager.SetCurrentBattleAccordingToSceneName(Main.Instance.LoadingSceneName);
        }
        BattleData currentBattle = Main.Instance.playerProfile.LabourManager.CurrentBattleData;
        List<HdEnemyDataManager.Entry> enemies = null;
        if (!Main.Instance.playerProfile.LabourManager.IsMultiplayerEvent)
        {
            enemies = currentBattle.CreateEnemyDataList();
        }
        return enemies;
    }

    private void OnEnemyDataLoaded(EnemyData enemyData, object userData)
    {
        // userData carries the enemy's slot index, so the arrival order does not matter. With
        // three enemies arriving as 2, 0, 1, each lands in its own slot. The third arrival takes
        // the count to 3, which equals the length and triggers the follow-up loads.
        int index = (int)userData;
        mEnemyDataList[index] = enemyData;
        mLoadedEnemyCount++;

        // wait for other enemies to load
        if (mLoadedEnemyCount == mEnemyDataList.Length) {
            // Minion and audio bundles wait for every enemy because their names depend on each
            // enemy's gender, combo type and fight style.
            if (BundleManager.Instance.LoadAssetsFromBundles)
            {
                LoadMinionAnimationsForHeroAttackTypes();
                LoadAudioBundles();
            }


            if (mEnemiesLoadedCallback != null) {
                mEnemiesLoadedCallback();
            }
        }
    }

    private void PopulateListOfComboAndFinishingAttackTypes( PlayerInfoData[] players)
    {
        // Rebuilt on each call, and a type is added only once, whether it is a combo or a
        // finishing move. Heroes with DualSword/DualAxe and DualSword/DualSword give [DualSword,
        // DualAxe].
        mHeroComboAttackTypes = new List<CombatEnums.ComboAttackType>();

        foreach (var containerData in players)
        {
            var comboAttackType = (CombatEnums.ComboAttackType) containerData.HeroData.ComboAttackType;
            var finishingMoveType = (CombatEnums.ComboAttackType)containerData.HeroData.FinishingMoveType;
            if (!mHeroComboAttackTypes.Contains(comboAttackType))
            {
                mHeroComboAttackTypes.Add(comboAttackType);
            }
            if (!mHeroComboAttackTypes.Contains(finishingMoveType))
            {
                mHeroComboAttackTypes.Add(finishingMoveType);
            }
        }
    }

    private void LoadVictoryAnimations()
    {
        var bundleName = "animations_camera_victory";
        var bundle = new BundleHandle(bundleName);
        BundleManager.Instance.LoadBundleAsync(
            bundleName,
            OnBundleLoaded,
            bundle,
            BundleJob.AssetType.Anim);
        mGamePlayBundles.Add(bundle);
    }

    private void LoadComboAndFinishingMoveAnimations()
    {
        string bundleName = string.Empty;
        BundleHandle heroBundle = null;

        heroBundle = new BundleHandle(bundleName);
        BundleManager.Instance.LoadBundleAsync(
            "animations_camera_victory",
            OnBundleLoaded,
            heroBundle,
            BundleJob.AssetType.Anim);
        mGamePlayBundles.Add(heroBundle);

        // Requests four animation bundles per hero attack type, all named from the lowercased enum
        // name. DualSword, for example, gives animations_camera_combos_dualsword and its three
        // siblings, so three types mean twelve bundles.
        foreach (var attackType in mHeroComboAttackTypes)
        {
            // control animations
            string attackTypeString = attackType.ToString().ToLower();
            bundleName = string.Format("animations_camera_combos_{0}", attackTypeString);
            heroBundle = new BundleHandle(bundleName);
                BundleManager.Instance.LoadBundleAsync(
                    bundleName,
                    OnBundleLoaded,
                    heroBundle,
                    BundleJob.AssetType.Anim);
            mGamePlayBundles.Add(heroBundle);

            //// hero animations
            bundleName = string.Format("animations_hero_combos_{0}" , attackTypeString);
            heroBundle = new BundleHandle(bundleName);
                BundleManager.Instance.LoadBundleAsync(
                    bundleName,
                    OnBundleLoaded,
                    heroBundle,
                    BundleJob.AssetType.Anim);
            mGamePlayBundles.Add(heroBundle);

            // camera animations
            bundleName = string.Format("animations_camera_finishingmoves_{0}", attackTypeString);
            heroBundle = new BundleHandle(bundleName);
                BundleManager.Instance.LoadBundleAsync(
                    bundleName,
                    OnBundleLoaded,
                    heroBundle,
                    BundleJob.AssetType.Anim);
            mGamePlayBundles.Add(heroBundle);

            // finishing move animations
            bundleName = string.Format("animations_hero_finishingmoves_{0}", attackTypeString);
            heroBundle = new BundleHandle(bundleName);
                BundleManager.Instance.LoadBundleAsync(
                    bundleName,
                    OnBundleLoaded,
                    heroBundle,
                    BundleJob.AssetType.Anim);
            mGamePlayBundles.Add(heroBundle);
        }
    }

    private void LoadMinionAnimationsForHeroAttackTypes()
    {
        var allEnemyComboAttackTypes = new List<CombatEnums.ComboAttackType>();
        bool hasMaleEnemies = false;
        bool hasFemaleEnemies = false;
        // The two flags record whether any enemy is male and whether any is female. A mixed group
        // sets both.
        foreach (var enemyData in mEnemyDataList)
        {
            hasMaleEnemies |= enemyData.IsMale;
            hasFemaleEnemies |= !enemyData.IsMale;

            if (!allEnemyComboAttackTypes.Contains(enemyData.ComboAttackType))
            {
                allEnemyComboAttackTypes.Add(enemyData.ComboAttackType);
            }
        }

        // enemy warriors all have the same anim type for spawning
        string minionBundleName = string.Empty;
        BundleHandle minionBundle = null;
        // Minion bundles are named from the hero attack types, not the enemies' own. Each hero
        // type loads combos and finishing moves for each gender present, so two hero types against
        // an all-male group load four bundles.
        foreach (var attackType in mHeroComboAttackTypes)
        {
            string attackTypeString = attackType.ToString().ToLower();
            if (hasMaleEnemies)
            {
                minionBundleName = string.Format("animations_minion_combos_male_{0}", attackTypeString);
                minionBundle = new BundleHandle(minionBundleName);
               BundleManager.Instance.LoadBundleAsync(
                    minionBundleName,
                    OnBundleLoaded,
                    minionBundle,
                    BundleJob.AssetType.Anim);
                mGamePlayBundles.Add(minionBundle);

                minionBundleName = string.Format("animations_minion_finishingmoves_male_{0}", attackTypeString);
                minionBundle = new BundleHandle(minionBundleName);
               BundleManager.Instance.LoadBundleAsync(
                    minionBundleName,
                    OnBundleLoaded,
                    minionBundle,
                    BundleJob.AssetType.Anim);
                mGamePlayBundles.Add(minionBundle);
            }
            if (hasFemaleEnemies)
            {
                minionBundleName = string.Format("animations_minion_combos_female_{0}", attackTypeString);
                minionBundle = new BundleHandle(minionBundleName);
               BundleManager.Instance.LoadBundleAsync(
                    minionBundleName,
                    OnBundleLoaded,
                    minionBundle,
                    BundleJob.AssetType.Anim);
                mGamePlayBundles.Add(minionBundle);

                minionBundleName = string.Format("animations_minion_finishingmoves_female_{0}", attackTypeString);
                minionBundle = new BundleHandle(minionBundleName);
               BundleManager.Instance.LoadBundleAsync(
                    minionBundleName,
                    OnBundleLoaded,
                    minionBundle,
                    BundleJob.AssetType.Anim);
                mGamePlayBundles.Add(minionBundle);
            }
        }
    }

    private void LoadAudioBundles()
    {
        string bundleName = string.Empty;
        BundleHandle audioBundle = null;

        foreach (var attackType in mHeroComboAttackTypes)
        {
            // These four types never get a weapon-specific audio bundle.
            if (attackType == CombatEnums.ComboAttackType.Default || attackType == CombatEnums.ComboAttackType.DualSword
                || attackType == CombatEnums.ComboAttackType.DualAxe || attackType == CombatEnums.ComboAttackType.PoleArm)
            {
                continue;
            }
            string attackTypeString = attackType.ToString().ToLower();
            // Removing "female" from the lowercased name makes a type whose name contains it share
            // the bundle of the same name without it.
            attackTypeString = attackTypeString.Replace("female", string.Empty);
            bundleName = string.Format("audio_syncload_weaponspecific_{0}", attackTypeString);
            audioBundle = new BundleHandle(bundleName);
            BundleManager.Instance.LoadBundleAsync(
                bundleName,
                OnBundleLoaded,
                audioBundle,
                BundleJob.AssetType.Anim);
            mGamePlayBundles.Add(audioBundle);
        }

        // Each enemy requests its fight-style audio bundle with no check for repeats. Two enemies
        // with the same audio type therefore add two handles for one bundle name.
        foreach (var enemyData in mEnemyDataList)
        {
            //load enemy audio bundle
            string enemyAudioString = enemyData.EnemyFightStyle.AudioType.ToString().ToLower();
            bundleName = string.Format("audio_syncload_enemy_{0}", enemyAudioString);
            audioBundle = new BundleHandle(bundleName);
            BundleManager.Instance.LoadBundleAsync(
                bundleName,
                OnBundleLoaded,
                audioBundle,
                BundleJob.AssetType.Anim);
            mGamePlayBundles.Add(audioBundle);

            //load enemy weapon specific bundle if hero does not use that audio type
            if (mHeroComboAttackTypes.Contains(enemyData.ComboAttackType) || enemyData.ComboAttackType == CombatEnums.ComboAttackType.Default
                || enemyData.ComboAttackType == CombatEnums.ComboAttackType.DualSword || enemyData.ComboAttackType == CombatEnums.ComboAttackType.DualAxe
                || enemyData.ComboAttackType == CombatEnums.ComboAttackType.PoleArm)
            {
                continue;
            }

            string attackTypeString = enemyData.ComboAttackType.ToString().ToLower();
            attackTypeString = attackTypeString.Replace("female", string.Empty);
            bundleName = string.Format("audio_syncload_weaponspecific_{0}", attackTypeString);
            audioBundle = new BundleHandle(bundleName);
            BundleManager.Instance.LoadBundleAsync(
                bundleName,
                OnBundleLoaded,
                audioBundle,
                BundleJob.AssetType.Anim);
            mGamePlayBundles.Add(audioBundle);
        }
    }

    /// <summary>
    /// Passed to every bundle load in this class. It takes no action, so no code here waits for a
    /// bundle to finish.
    /// </summary>
    private void OnBundleLoaded(string bundleName)
    {
    }
}
