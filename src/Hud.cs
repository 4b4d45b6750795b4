/*
 * Builds and runs the combat heads-up display on a preloaded NGUI panel. Initialize must run
 * first: it caches the panel transform and subscribes handlers to CombatController. CreateHUD then
 * attaches the panel to the screen anchors and looks up every widget by path. CreateTagButtons
 * builds one tag per enemy and per selected player, and starts a coroutine that loads enemy head
 * textures one at a time. While the HUD is visible, Update lets the trailing bar sprites drain
 * toward the slider values, re-enables player tags and refreshes the timer and floating texts.
 * Destroy and DestroyTagButtons remove the subscriptions and objects created earlier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Hud
{
    /// <summary>
    /// Callback signature for the single notification sent when the top cinematic bar tween
    /// finishes.
    /// </summary>
    public delegate void CinematicsBarAnimFinished();

    /// <summary>
    /// Holds at most one pending callback. SetCinematicHUDVisibility replaces it on every call, and
    /// CinemaScopeAnimationComplete clears it after invoking it, so each callback fires once.
    /// </summary>
    private event CinematicsBarAnimFinished mCinematicBarAnimFinishedEvent;

    private InputController mInputController;
    /// <summary>
    /// Gate for per-frame work: Update and AddText return at once while this is false. It is
    /// written only through SetVisible.
    /// </summary>
    private bool mVisible = false;
    /// <summary>
    /// Countdown read by Update. It is reduced only while it is positive, and player tag buttons
    /// come back once it is at or below zero and mIsTagInActive is set.
    /// </summary>
    private float mTagTimer = 0f;

    /// <summary>
    /// Drain speeds in fill units per second. At 0.7 the trailing sprite crosses a full bar in
    /// about 1.43 seconds.
    /// </summary>
    private float mPlayerHealthAnimationAmount = 0.7f;
    private float mEnemyHealthAnimationAmount = 0.7f;
    /// <summary>
    /// Overwritten on every player stamina change so that the stamina trail always closes its gap
    /// in about 0.4 seconds of draining.
    /// </summary>
    private float mPlayerFightStmainaAmount = 0.1f;
    /// <summary>
    /// Seconds a trailing sprite must stay above its slider before it starts draining.
    /// </summary>
    private float mPauseTime = 0.6f;

    /// <summary>
    /// One slider per EnemyDataList entry, with the same index. Each slider's parent is that
    /// enemy's tag root, which other methods use for child lookups and destruction.
    /// </summary>
    private UISlider[] mEnemyHealthBars;
    /// <summary>
    /// Indexed like SelectedPlayers. A slot stays null when that player's IsSelected is false.
    /// </summary>
    private UIImageButton[] mPlayerButtons;
    private UISlider[] mPlayerBars;
    private UISysFontLabel mPlayerTagText;
    private UISprite mPlayerTagBorder;

    private GameObject mCombatHudPanelObject;
    private GameObject mBlockRoot;
    private UIImageButton mButtonBlock;
    private UIImageButton mButtonPause;
    private UIImageButton mButtonSkip;
    private UIImageButton mButtonDodgeLeft;
    private UIImageButton mButtonDodgeRight;
    private UISlider mPlayerHealthBar;
    private UISysFontLabel mPlayerHealthValue;
    private UISprite mPlayerHealthBarAnimatedSprite;
    /// <summary>
    /// Time the player health trail has spent above the slider. It is cleared when the trail
    /// catches up or when a reset is requested.
    /// </summary>
    private float mPauseForPlayerHealth = 0f; 
    private UISlider mEnemyHealthBar;
    private UISysFontLabel mEnemyHealthValue;
    private UISprite mEnemyHealthBarAnimatedSprite;
    private float mPauseForEnemyHealth = 0f;
    private UISlider mPlayerFightStaminaBar;
    private UISysFontLabel mPlayerFightStaminaRemainingValue;
    private UISprite mPlayerFightStaminaBarAnimatedSprite;
    private UISlider mEnemyFightStaminaBar;
    private float mPauseTimeForPlayerFightStmaina = 0f;
    private UISprite mCinemaScopeTop;
    private UISprite mCinemaScopeBottom;
    private UISysFontLabel mPlayerName;
    private UISysFontLabel mEnemyName;
    private UISysFontLabel mEnemyComboStarted;
    /// <summary>
    /// Set by OnPlayerChanged after it disables the player tags. Update clears it once it has
    /// re-enabled them.
    /// </summary>
    private bool mIsTagInActive = false;

    /// <summary>
    /// Floating labels made by AddText. UpdateText ages and moves them; they are destroyed when
    /// they fade or when the HUD is hidden.
    /// </summary>
    private List<FloatingText> mAllTexts;
    /// <summary>
    /// Inactive template that AddText clones for each floating label.
    /// </summary>
    private UISysFontLabel mHealthStaminaText;

    /// <summary>
    /// Anchor objects whose world positions are where floating damage texts appear for each bar.
    /// </summary>
    private GameObject mPlayerHealthBarDropPoint;
    private GameObject mEnemyHealthBarDropPoint;
    private GameObject mPlayerStaminaBarDropPoint;
    private GameObject mEnemyStaminaBarDropPoint;

    /// <summary>
    /// Combo gauge root; SetVisible toggles it and the tutorial registers it as the combo button.
    /// </summary>
    private GameObject mComboRoot;
    private UISlider mComboSlider;
    private UIImageButton mComboButton;
    private UISysFontLabel mComboText;

    private UISprite mComboBg;
    private UISprite mComboSword;

    /// <summary>
    /// Transform of the preloaded HUD, set in Initialize; CreateTagButtons searches it for the left
    /// and right anchors.
    /// </summary>
    private Transform mPreLoadedHUDTransform;

    /// <summary>
    /// Returns null until Initialize has run.
    /// </summary>
    public Transform RootHUDTransform
    {
        get
        {
            return mPreLoadedHUDTransform;
        }
    }

    /// <summary>
    /// Shared by every enemy head texture load and released in Destroy.
    /// </summary>
    private BundleHandle mBundleHandle;
    /// <summary>
    /// Handshake with OnAssetLoaded. The callback stores the texture and raises the flag, and the
    /// coroutine waits on the flag and then clears both, so only one load is in flight at a time.
    /// </summary>
    private Texture2D mEnemyHeadTexture;
    private bool mEnemyHeadTextureLoaded;

    private UISysFontLabel mTimerText;
    private int mTimerValue = 0;
    /// <summary>
    /// Colour the timer returns to whenever it shows ten or more seconds or the HUD visibility
    /// changes.
    /// </summary>
    private Color mTimerTextDefaultColor = new Color(1f, 0.804f, 0.141f);
    /// <summary>
    /// Scale tween on the timer text's parent. It pulses only while the countdown is under ten.
    /// </summary>
    private TweenScale mTimerAnim;

    /// <summary>
    /// Side anchors under the HUD panel. CreateHUD moves them to the screen UI anchors so that
    /// their children follow the screen edges.
    /// </summary>
    private GameObject mAnchorBottomObj;
    private GameObject mAnchorLeftObj;
    private GameObject mAnchorRightObj;
    private GameObject mAnchorTopObj;

    private bool mEnableDebugStats;

    /// <summary>
    /// The setter touches labels that CreateHUD looks up, so it must not run before CreateHUD.
    /// CreateHUD ends by setting it to false, so the numeric labels start hidden.
    /// </summary>
    public bool DisplayDebugStats
    {
        get
        {
            return mEnableDebugStats;
        }
        set
        {
            mEnableDebugStats = value;
            // Health and stamina handlers write these labels only while the flag is on, so
            // switching it on shows the last written value until the next change.
            mPlayerFightStaminaRemainingValue.gameObject.SetActive(mEnableDebugStats);
            mComboText.gameObject.SetActive(mEnableDebugStats);
            mEnemyHealthValue.gameObject.SetActive(mEnableDebugStats);
            mPlayerHealthValue.gameObject.SetActive(mEnableDebugStats);
        }
    }

    /// <summary>
    /// Only the text list is created here, so the list exists before CreateHUD runs and SetVisible
    /// can iterate it at any time.
    /// </summary>
    public Hud()
    {
        mAllTexts = new List<FloatingText>();
    }

    public void Initialize()
    {
        // The cached transform is needed by CreateTagButtons, so Initialize has to come first.
        mPreLoadedHUDTransform = Main.Instance.GetPreloadedHud().transform;
        
        // Combat Controller Delegates
        CombatController combatController = CombatController.Instance;
        // Every delegate added in this block is removed again in Destroy. The two health-changed
        // delegates are handled separately, by CreateTagButtons and DestroyTagButtons.
        combatController.AddPlayerHealthBarVisibleDelegate(OnPlayerHealthBarVisible);
        combatController.AddEnemyHealthBarVisibleDelegate(OnEnemyHealthBarVisible);
        combatController.AddHudVisibleDelegate(OnHudVisible);
        combatController.AddPlayerChangeStartDelegate(OnPlayerChangeStart);
        combatController.AddUpdateTagButtonDelegate(UpdateTagButtons);
        combatController.AddPlayerChangedDelegate(OnPlayerChanged);
        combatController.AddEnemyChangedDelegate(OnEnemyChanged);
        combatController.AddCinematicsHudVisibleDelegate(OnCinematicHUDVisible);
        combatController.AddStaminaAndHealthResetDelegateForPlayer(ResetAnimatedBarValuesForPlayer);
        combatController.AddStaminaAndHealthResetDelegateForEnemy(ResetAnimatedBarValuesForEnemy);
        combatController.AddPlayerFightStaminaChangedDelegate(OnPlayerFightStaminaChange);
        combatController.AddEnemyFightStaminaChangedDelegate(OnEnemyFightStaminaChange);
        combatController.AddEnemyComboActiveDelegate(SetEnemyComboText);
        combatController.AddDodgeButtonVisibleDelegate(OnDodgeButtonVisible);
        combatController.AddComboStatChangeDelegate(UpdateComboData);

        // Destroy checks the same mission flag before removing these two, so adding and removing
        // only pair up while the selected mission stays the same.
        if(Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
        {
            combatController.AddOnSuccessfulComboStageDelegate(OnSuccessfulComboStage);
            combatController.AddOnSuccessfulComboCompletionDelegate(OnSuccessfulComboCompletion);
        }

        // The handle is shared by all enemy head loads in CreateEnemyHeadIcons and released once
        // in Destroy.
        mBundleHandle = new BundleHandle("HUD_Enemy_HelmentTexture");
    }

    protected bool CheckFile(object asset, string filePath)
    {
        // Returns true only when the loaded asset is a Texture2D. The as cast gives null for any
        // other type.
        Texture2D texture = asset as Texture2D;
        if (asset == null || texture == null)
            return false;
        return true;
    }

    /// <summary>
    /// Load callback for the head icon coroutine. The loaded flag is raised even when the asset is
    /// not a texture, so the waiting coroutine always resumes; in that case mEnemyHeadTexture stays
    /// null and the icon keeps its prefab look.
    /// </summary>
    protected void OnAssetLoaded(object asset, string filePath, string assetID)
    {
        if (CheckFile(asset, filePath))
        {
            Texture2D texture = asset as Texture2D;
            if (texture != null)
            {
                mEnemyHeadTexture = texture;
            }
        }
        mEnemyHeadTextureLoaded = true;
    }

    /// <summary>
    /// Runs as a coroutine started at the end of CreateTagButtons, after mEnemyHealthBars is
    /// filled. Enemies are handled in list order, one load at a time. An enemy is skipped if its
    /// tag has no HeadIcon child, and skipped with a log line if its image path is empty.
    /// </summary>
    private IEnumerator CreateEnemyHeadIcons()
    {
        FightScene scene = Main.Instance.CurrentGameMode as FightScene;
        EnemyData[] enemyDataList = scene.EnemyDataList;

        for (int i = 0; i < enemyDataList.Length; i++)
        {
            // Get the enemy head icon
            GameObject headIcon = GameObjectUtils.FindChild(mEnemyHealthBars[i].transform.parent.gameObject, "HeadIcon");
            if(headIcon != null)
            {
                // Get the enemy head image path from the hdsettings
                string imagePath = Singleton<HdEnemyDataManager>.Instance.GetEntry(enemyDataList[i].Id).ImagePath;

                if(!string.IsNullOrEmpty(imagePath))
                {
                    // Starts the asynchronous load. The loop below then yields one frame at a time
                    // until OnAssetLoaded raises the flag.
                    BundleManager.Instance.LoadAssetAsync(imagePath, OnAssetLoaded, mBundleHandle, BundleJob.AssetType.Image, null);

                    while(!mEnemyHeadTextureLoaded)
                    {
                        yield return null;
                    }

                    UITexture imageSprite = headIcon.GetComponent<UITexture>(); 
                    if(imageSprite != null && mEnemyHeadTexture != null)
                    {
                        imageSprite.enabled = false;
                        // Object.Instantiate copies the "Material/Image" resource, so each icon
                        // gets its own material, and setting its mainTexture does not change other
                        // icons.
                        imageSprite.material = Object.Instantiate(Resources.Load("Material/Image", typeof(Material))) as Material;
                        imageSprite.material.mainTexture = mEnemyHeadTexture;
                        imageSprite.enabled = true;
                    }

                    // Clears the handshake so the next enemy waits for its own callback and does
                    // not reuse this texture.
                    mEnemyHeadTexture = null;
                    mEnemyHeadTextureLoaded = false;
                }
                else
                {
                    HdDebug.Log(" Hero image path missing");
                }
            }
        }
    }

    // Tags
    public void CreateTagButtons()
    {
        // Layout in anchor-local units. Tag i sits at y = 170 - 120 * i, so the third tag (i = 2)
        // lands at y = -70. Player tags sit at x = 25.
        float TagWidth = 25.0f; //width of the tag buttons
        float TagTop = 170.0f;    //distance between the top and the first tag button
        float TagSpacing = 120.0f; //vertical spacing between tag buttons

        // These lookups use mPreLoadedHUDTransform, which only Initialize sets.
        Transform anchorRight = mPreLoadedHUDTransform.FindChild("AnchorRight");
        Transform anchorLeft = mPreLoadedHUDTransform.FindChild("AnchorLeft");

        CombatController combatController = CombatController.Instance;

        // The cast gives null unless the current game mode is a FightScene, and the next line
        // dereferences it.
        FightScene CurrentFightScene = Main.Instance.CurrentGameMode as FightScene;

        EnemyData[] enemies = CurrentFightScene.EnemyDataList;
        // Enemy Tags
        mEnemyHealthBars = new UISlider[enemies.Length];
        for (int i = 0; i < enemies.Length; i++)
        {
            //copy the enemy tag prefab, and parent it to anchorRight.
            var enemyButton = Object.Instantiate(HdResources.Load("Core/Prefabs/FightScene/EnemyButton", null)) as GameObject;
            // Found before positioning because its local x scale pushes the tag further left. With
            // a scale of 40 the tag goes to x = -40 - 25 = -65.
            GameObject traitIcon = GameObjectUtils.FindChild(enemyButton.gameObject, "TraitIcon");
            Utils.SetParent(enemyButton.transform, anchorRight);

            //add the tag padding and set the position
            enemyButton.transform.localPosition = new Vector3(-traitIcon.transform.localScale.x - TagWidth, TagTop + i * -TagSpacing, 0f);
            enemyButton.transform.localScale = Vector3.one;

            GameObject healthBar = GameObjectUtils.FindChild(enemyButton, "HealthBar");
            if (healthBar != null)
            {
                mEnemyHealthBars[i] = healthBar.GetComponent<UISlider>();
                // Turning input off makes the slider display-only, so touches cannot drag the
                // health value.
                mEnemyHealthBars[i].EnableInput = false;
            }

            if (traitIcon != null)
            {
                // Traits other than these three leave the prefab's own trait sprite in place.
                switch (enemies[i].Trait)
                {
                    case CombatEnums.Trait.Melee:
                        traitIcon.GetComponent<UISprite>().spriteName = "R_placeholder@Low";
                        break;
                    case CombatEnums.Trait.Range:
                        traitIcon.GetComponent<UISprite>().spriteName = "g_placeholder@Low";
                        break;
                    case CombatEnums.Trait.Magic:
                        traitIcon.GetComponent<UISprite>().spriteName = "p_placeholder@Low";
                        break;
                }
            }
        }

        // Get the enemy head icons
        Main.Instance.StartCoroutine(CreateEnemyHeadIcons());

        // Subscribed only after every enemy slider exists, because the handler indexes
        // mEnemyHealthBars. DestroyTagButtons removes it.
        combatController.AddEnemyHealthChangedDelegate(OnEnemyHealthChanged);

        // Player Tags
        PlayerInfoData[] players = Main.Instance.playerProfile.SelectedPlayers;
        // Both arrays match SelectedPlayers in length. Position and button data use the slot index
        // i, not a count of selected players, so an unselected slot leaves a 120-unit gap and a
        // null entry.
        mPlayerButtons = new UIImageButton[players.Length];
        mPlayerBars = new UISlider[players.Length];
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].IsSelected)
            {
                var playerButton = Object.Instantiate(HdResources.Load("Core/Prefabs/FightScene/PlayerButton", null)) as GameObject;
                playerButton.name = players[i].HeroData.ObjectId + "_button";
                Utils.SetParent(playerButton.transform, anchorLeft);
                playerButton.transform.localPosition = new Vector3(TagWidth, TagTop + i * -TagSpacing, 0f);
                playerButton.transform.localScale = Vector3.one;

                mPlayerButtons[i] = playerButton.GetComponent<UIImageButton>();
                // The slot index travels as a string, so the controller learns which player was
                // tapped.
                mPlayerButtons[i].SetOnReleased(combatController.OnPlayerButtonPressed, i.ToString());

                GameObject healthBar = GameObjectUtils.FindChild(playerButton, "HealthBar");
                if (healthBar != null)
                {
                    mPlayerBars[i] = healthBar.GetComponent<UISlider>();
                    mPlayerBars[i].EnableInput = false;
                }

                GameObject head = GameObjectUtils.FindChild(playerButton.gameObject, "HeadIcon");
                string headTexturePath = players[i].HeroData.ImagePath;
                if (!string.IsNullOrEmpty(headTexturePath))
                {
                    UISprite imageSprite = head.GetComponent<UISprite>();
                    // Player heads use HeroData.ImagePath as an atlas sprite name. Enemy heads
                    // instead load a texture from a bundle in CreateEnemyHeadIcons.
                    imageSprite.spriteName = headTexturePath;
                }
            }
        }
        
        // Subscribed after the player sliders exist, because OnPlayerHealthChanged indexes
        // mPlayerBars.
        combatController.AddPlayerHealthChangedDelegate(OnPlayerHealthChanged);

        // Tag Text
        var tagText = Object.Instantiate(HdResources.Load("Core/Prefabs/FightScene/TagText", null)) as GameObject;
        Utils.SetParent(tagText.transform, anchorLeft);
        tagText.transform.localPosition = new Vector3(75f, 234f, 0f);
        GameObject border = GameObjectUtils.FindChild(tagText, "Border");
        GameObject tagTextGameObject = GameObjectUtils.FindChild(tagText, "TagText");

        if (border != null)
        {
            // Transform.FindChild only searches direct children of the tag text object.
            Transform borderTransform = tagText.transform.FindChild("Border");
            if (borderTransform != null)
            {
                mPlayerTagBorder = borderTransform.GetComponent<UISprite>();
                mPlayerTagBorder.color = Color.white;
                mPlayerTagBorder.enabled = false;
            }
        }

        if (tagTextGameObject != null)
        {
            Transform playerTextTransform = tagText.transform.FindChild("TagText");
            if (playerTextTransform != null)
            {
                mPlayerTagText = playerTextTransform.GetComponent<UISysFontLabel>();
                mPlayerTagText.color = Color.white;
                mPlayerTagText.enabled = false;
            }
        }

        // Tags stay hidden until SetVisible shows them, which it only does once combat has
        // started.
        SetEnemyTagButtonsVisible(false);
        SetPlayerTagButtonsVisible(false);
    }

    public void CreateHUD()
    {
        // The preloaded panel is placed under the centre UI anchor with unit scale and zero
        // offset, so its local layout matches the prefab.
        mCombatHudPanelObject = Main.Instance.GetPreloadedHud();
        UIAnchor uiCenterAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        mCombatHudPanelObject.transform.parent = uiCenterAnchor.transform;
        mCombatHudPanelObject.transform.localScale = new Vector3(1f, 1f, 1f);
        mCombatHudPanelObject.transform.localPosition = new Vector3(0f, 0f, 0f);

        // Anchor objects
        mAnchorBottomObj = mCombatHudPanelObject.transform.Find("AnchorBottom").gameObject;
        mAnchorLeftObj = mCombatHudPanelObject.transform.Find("AnchorLeft").gameObject;
        mAnchorRightObj = mCombatHudPanelObject.transform.Find("AnchorRight").gameObject;
        mAnchorTopObj = mCombatHudPanelObject.transform.Find("AnchorTop").gameObject;

        // Reposition anchors to camera ratio height minus predefined offsets
        mAnchorBottomObj.transform.position = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom).transform.position;
        mAnchorLeftObj.transform.position = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Left).transform.position;
        mAnchorRightObj.transform.position = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Right).transform.position;
        mAnchorTopObj.transform.position = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Top).transform.position;

        // Reposition children to their correct anchor
        GameObject anchorBottomLeftChild = mCombatHudPanelObject.transform.Find("AnchorBottomLeft").gameObject;
        GameObject anchorBottomRightChild = mCombatHudPanelObject.transform.Find("AnchorBottomRight").gameObject;
        anchorBottomLeftChild.transform.position = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomLeft).transform.position;
        anchorBottomRightChild.transform.position = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomRight).transform.position;

        //InputController Initialization
        mInputController = CombatController.Instance.InputControllerWrapper;

        if (mCombatHudPanelObject != null)
        {
            //Panels
            mBlockRoot = mCombatHudPanelObject.transform.Find("AnchorBottomLeft/Block").gameObject;
            mButtonBlock = mCombatHudPanelObject.transform.Find("AnchorBottomLeft/Block/BlockButton").GetComponent<UIImageButton>();
            mButtonPause = mCombatHudPanelObject.transform.Find("AnchorTop/PauseButton").GetComponent<UIImageButton>();
            mButtonSkip = mCombatHudPanelObject.transform.Find("AnchorBottom/SkipButton").GetComponent<UIImageButton>();

            //Combo
            mComboRoot = mCombatHudPanelObject.transform.Find("AnchorBottomRight/ComboButton").gameObject;
            mComboSlider = mCombatHudPanelObject.transform.Find("AnchorBottomRight/ComboButton/Slider").GetComponent<UISlider>();
            mComboButton = mCombatHudPanelObject.transform.Find("AnchorBottomRight/ComboButton/ComboButton").GetComponent<UIImageButton>();
            mButtonDodgeLeft = mCombatHudPanelObject.transform.Find("AnchorBottomLeft/DodgeButtonLeft").GetComponent<UIImageButton>();
            mButtonDodgeRight = mCombatHudPanelObject.transform.Find("AnchorBottomRight/DodgeButtonRight").GetComponent<UIImageButton>();
            mComboText = mCombatHudPanelObject.transform.Find("AnchorBottomRight/ComboButton/Text").GetComponent<UISysFontLabel>();
            mComboBg = mCombatHudPanelObject.transform.Find("AnchorBottomRight/ComboButton/Background").GetComponent<UISprite>();
            mComboSword = mCombatHudPanelObject.transform.Find("AnchorBottomRight/ComboButton/Sword").GetComponent<UISprite>();

            mTimerText = mCombatHudPanelObject.transform.Find("AnchorTop/Timer/TimeTextAnim/TimeText").GetComponent<UISysFontLabel>();
            mTimerAnim = mTimerText.transform.parent.GetComponent<TweenScale>();
            // Kept off until UpdateTimerText sees fewer than ten seconds left.
            mTimerAnim.enabled = false;

            mPlayerHealthBar = mCombatHudPanelObject.transform.Find("AnchorTop/PlayerHealthBar").GetComponent<UISlider>();
            mPlayerHealthValue = mCombatHudPanelObject.transform.Find("AnchorTop/PlayerHealthBar/PlayerHealth").GetComponent<UISysFontLabel>();
            mPlayerHealthBarAnimatedSprite = mCombatHudPanelObject.transform.Find("AnchorTop/PlayerHealthBar/PlayerHealthAnimatedSprite").GetComponent<UISprite>();
            mPlayerHealthBarDropPoint = mCombatHudPanelObject.transform.Find("AnchorTop/PlayerHealthBar/DropPoint").gameObject;

            mEnemyHealthBar = mCombatHudPanelObject.transform.Find("AnchorTop/EnemyHealthBar").GetComponent<UISlider>();
            mEnemyHealthValue = mCombatHudPanelObject.transform.Find("AnchorTop/EnemyHealthBar/EnemyHealth").GetComponent<UISysFontLabel>();
            mEnemyHealthBarAnimatedSprite = mCombatHudPanelObject.transform.Find("AnchorTop/EnemyHealthBar/EnemyHealthAnimatedSprite").GetComponent<UISprite>();
            mEnemyHealthBarDropPoint = mCombatHudPanelObject.transform.Find("AnchorTop/EnemyHealthBar/DropPoint").gameObject;

            mPlayerFightStaminaBar = mCombatHudPanelObject.transform.Find("AnchorBottomLeft/Block/PlayerFightStamina").GetComponent<UISlider>();
            mPlayerFightStaminaRemainingValue = mCombatHudPanelObject.transform.Find("AnchorBottomLeft/Block/PlayerFightStamina/StaminaAmount").GetComponent<UISysFontLabel>();
            mPlayerFightStaminaBarAnimatedSprite = mCombatHudPanelObject.transform.Find("AnchorBottomLeft/Block/PlayerFightStamina/AnimatedForeground").GetComponent<UISprite>();
            mPlayerStaminaBarDropPoint = mCombatHudPanelObject.transform.Find("AnchorBottomLeft/Block/PlayerFightStamina/DropPoint").gameObject;

            mEnemyFightStaminaBar = mCombatHudPanelObject.transform.Find("AnchorTop/EnemyFightStamina").GetComponent<UISlider>();

            // The enemy stamina bar is looked up but kept inactive.
            NGUITools.SetActive(mEnemyFightStaminaBar.gameObject, false);

            mCinemaScopeTop = mCombatHudPanelObject.transform.Find("AnchorTop/HUDCinematicsStripTop").GetComponent<UISprite>();
            mCinemaScopeBottom = mCombatHudPanelObject.transform.Find("AnchorBottom/HUDCinematicsStripBottom").GetComponent<UISprite>();
            mPlayerName = mCombatHudPanelObject.transform.Find("AnchorTop/PlayerName").GetComponent<UISysFontLabel>();
            mEnemyName = mCombatHudPanelObject.transform.Find("AnchorTop/EnemyName").GetComponent<UISysFontLabel>();

            mEnemyComboStarted = mCombatHudPanelObject.transform.Find("AnchorTop/EnemyComboText").GetComponent<UISysFontLabel>();

            mHealthStaminaText = mCombatHudPanelObject.transform.Find("HealthStaminaText").GetComponent<UISysFontLabel>();
            // The template stays inactive; AddText activates each clone.
            mHealthStaminaText.gameObject.SetActive(false);

            // Drops references to floating texts left from an earlier HUD.
            mAllTexts.Clear();

            mInputController.SetupHudInput(mButtonDodgeLeft, mButtonDodgeRight, mButtonBlock, mButtonPause, mButtonSkip, mComboButton);

            mEnemyComboStarted.gameObject.SetActive(false);

            // Starts the combo gauge empty, with the sword hidden and the combo button's collider
            // off.
            UpdateComboData(0);
        }

        UpdatePlayerName();

        //Tutorial
        if(Singleton<TutorialManager>.Instance.IsEnabled)
        {
            // Registers HUD objects with the active tutorial. Player buttons are registered
            // through the parent of the first button, and only if CreateTagButtons has already
            // filled the array.
            Singleton<TutorialManager>.Instance.CurrentTutorial.AddUIButton(TutorialData.UIButtons.Pause, mButtonPause.gameObject);
            Singleton<TutorialManager>.Instance.CurrentTutorial.AddUIButton(TutorialData.UIButtons.Block, mBlockRoot);
            Singleton<TutorialManager>.Instance.CurrentTutorial.AddUIButton(TutorialData.UIButtons.Combo, mComboRoot);
            if (mPlayerButtons != null && mPlayerButtons.Length > 0)
            {
                Singleton<TutorialManager>.Instance.CurrentTutorial.AddUIButton(TutorialData.UIButtons.PlayerButtons, mPlayerButtons[0].transform.parent.gameObject);
            }
        }

        // Update the variables for the debug stats 
        DisplayDebugStats = false;
    }

    /// <summary>
    /// Spawns a floating label only when the HUD is visible and debug stats are on. It is parented
    /// to the top anchor at the given world position, and its colour matches the bar it refers to.
    /// </summary>
    public void AddText(string text, Vector3 position, Color colorTint)
    {
        if (!mVisible)
        {
            return;
        }

        if (!mEnableDebugStats)
        {
            return;
        }

        // Copy the prefab and parent it to panel.
        GameObject textGameObject = Object.Instantiate(mHealthStaminaText.gameObject) as GameObject;
        textGameObject.transform.parent = mAnchorTopObj.transform;
        textGameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        // This local position is overwritten further down by the world position taken from the
        // drop point.
        textGameObject.transform.localPosition = new Vector3(1f, 1f, 1f);
        textGameObject.SetActive(true);

        // Set the text color.
        UISysFontLabel label = textGameObject.GetComponent<UISysFontLabel>();
        
        if (label != null)
        {
            FloatingText floatingText = new FloatingText();
            label.Text = text;
            floatingText.Label = label;
            floatingText.Label.color = colorTint;
            floatingText.ElapsedTime = 0f;
            floatingText.Label.gameObject.transform.position = position;
            floatingText.Label.gameObject.SetActive(mVisible);
            mAllTexts.Add(floatingText);
        }
    }

    /// <summary>
    /// Ages each label at twice the frame time and moves it vertically by -2 * sin(ElapsedTime) per
    /// frame. Fading starts when ElapsedTime passes 1.5, about 0.75 seconds of frame time. Alpha
    /// then falls by one per second, so a label that starts at alpha 1 reaches the 0.2 removal
    /// threshold about 0.8 seconds later, roughly 1.55 seconds after it was created.
    /// </summary>
    public void UpdateText()
    {
        for (int i = 0; i < mAllTexts.Count; i++)
        {
            // Move it upwards and hide it after a lifetime.
            mAllTexts[i].ElapsedTime += (Time.deltaTime * 2.0f);

            // Due to the prefab having a parent the prefab self, we have to randamly update this.
            mAllTexts[i].Label.gameObject.SetActive(mVisible);

            // Shake up and down.
            Vector3 localPosition = mAllTexts[i].Label.gameObject.transform.localPosition;
            localPosition.y = localPosition.y - (2.0f * Mathf.Sin(mAllTexts[i].ElapsedTime));
            mAllTexts[i].Label.gameObject.transform.localPosition = localPosition;

            // Fading out
            if (mAllTexts[i].ElapsedTime > 1.5f)
            {
                Color currentColor = mAllTexts[i].Label.color;
                currentColor.a -= Time.deltaTime / 1.0f;
                mAllTexts[i].Label.color = currentColor;
            }
        }
        // Iterates backwards so RemoveAt does not shift an entry that has not been checked yet.
        for (int i = mAllTexts.Count - 1; i >= 0; --i)
        {
            if (mAllTexts[i].Label.color.a <= 0.2f)
            {
                Object.Destroy(mAllTexts[i].Label.gameObject);
                mAllTexts.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Destroys enemy tags through each slider's parent, the tag root, and player tags through each
    /// button's own object. It also nulls the arrays, so the Set...TagButtonsVisible methods do
    /// nothing afterwards, and removes both health-changed handlers.
    /// </summary>
    public void DestroyTagButtons()
    {
        if (mEnemyHealthBars != null)
        {
            for (int i = 0; i < mEnemyHealthBars.Length; ++i)
            {
                if (mEnemyHealthBars[i] != null)
                {
                    Utils.SafeDestroy(mEnemyHealthBars[i].transform.parent.gameObject);
                    mEnemyHealthBars[i] = null;
                }
            }
        }

        mEnemyHealthBars = null;

        if (mPlayerButtons != null)
        {
            foreach (UIImageButton button in mPlayerButtons)
            {
                if (button != null)
                {
                    Object.Destroy(button.gameObject);
                }
            }
        }

        mPlayerButtons = null;
        mPlayerBars = null;

        CombatController.Instance.RemovePlayerHealthChangedDelegate(OnPlayerHealthChanged);
        CombatController.Instance.RemoveEnemyHealthChangedDelegate(OnEnemyHealthChanged);
    }

    /// <summary>
    /// Snaps the player trails to their sliders and clears their pause counters, so no drain left
    /// over from before the reset is played.
    /// </summary>
    public void ResetAnimatedBarValuesForPlayer()
    {
        mPauseTimeForPlayerFightStmaina = 0f; 
        mPauseForPlayerHealth = 0f;  
        mPlayerFightStaminaBarAnimatedSprite.fillAmount = mPlayerFightStaminaBar.sliderValue;
        mPlayerHealthBarAnimatedSprite.fillAmount  = mPlayerHealthBar.sliderValue;
    }

    /// <summary>
    /// Snaps the enemy health trail to its slider and clears its pause counter.
    /// </summary>
    public void ResetAnimatedBarValuesForEnemy()
    {
        mPauseForEnemyHealth = 0f; 
        mEnemyHealthBarAnimatedSprite.fillAmount = mEnemyHealthBar.sliderValue; 
    }

    /// <summary>
    /// Runs only while the HUD is visible. In order, it counts down the tag timer and restores
    /// player tags, adds pause time to every trailing sprite still above its slider, drains each
    /// trail that has paused longer than mPauseTime, then refreshes the timer and floating texts.
    /// </summary>
    public void Update(float deltaTime)
    {
        if (!mVisible)
        {
            return;
        }

        // Decrement destroy time by delta.
        if (mTagTimer > 0f)
        {
            // Dividing by timeScale turns a scaled delta back into real seconds: at timeScale 0.5
            // a delta of 0.01 removes 0.02. At timeScale 0 nothing is removed, which also avoids
            // dividing by zero.
            mTagTimer -= Time.timeScale > 0f ? deltaTime / Time.timeScale : 0f;
        }

        if (mIsTagInActive)
        {
            // With the tags marked inactive, they are enabled again on the first visible frame
            // where the timer is at or below zero.
            if (mTagTimer <= 0f)
            {
                //update functions to match your state
                SetTagButtonStateForPlayer(true);
                mIsTagInActive = false;
                mTagTimer = 0f;
            }
        }

        // Add time to counters to pause on bars going down
        if (mPlayerFightStaminaBarAnimatedSprite.fillAmount > mPlayerFightStaminaBar.sliderValue)
        {
            mPauseTimeForPlayerFightStmaina += deltaTime;
        }

        if (mPlayerHealthBarAnimatedSprite.fillAmount > mPlayerHealthBar.sliderValue)
        {
            mPauseForPlayerHealth += deltaTime;
        }

        if (mEnemyHealthBarAnimatedSprite.fillAmount > mEnemyHealthBar.sliderValue)
        {
            mPauseForEnemyHealth += deltaTime;
        }

        // Update Player stamina bar (animation ontop of the actual bar)
        if (mPlayerFightStaminaBarAnimatedSprite != null && mPauseTimeForPlayerFightStmaina > mPauseTime)
        {
            // Worked example: health falls from 1.0 to 0.7. After 0.6 seconds of pause the trail
            // drains at 0.7 per second and reaches 0.7 about 0.43 seconds later. On the first
            // frame where it is at or below the slider it snaps to the slider and its counter
            // clears.
            if (mPlayerFightStaminaBarAnimatedSprite.fillAmount > mPlayerFightStaminaBar.sliderValue)
            {
                // This step uses Time.deltaTime, while the pause counters above use the passed
                // deltaTime.
                mPlayerFightStaminaBarAnimatedSprite.fillAmount -= (mPlayerFightStmainaAmount * Time.deltaTime);
            }
            else
            {
                mPlayerFightStaminaBarAnimatedSprite.fillAmount = mPlayerFightStaminaBar.sliderValue;
                mPauseTimeForPlayerFightStmaina = 0f;
            }
        }

        // Update Player health bar (animation ontop of the actual bar)
        if (mPlayerHealthBarAnimatedSprite != null && mPauseForPlayerHealth > mPauseTime)
        {
            if (mPlayerHealthBarAnimatedSprite.fillAmount > mPlayerHealthBar.sliderValue)
            {
                mPlayerHealthBarAnimatedSprite.fillAmount -= (mPlayerHealthAnimationAmount * Time.deltaTime);
            }
            else
            {
                mPlayerHealthBarAnimatedSprite.fillAmount = mPlayerHealthBar.sliderValue;
                mPauseForPlayerHealth = 0f;
            }
        }

        // Update Enemy Health bar (animation ontop of the actual bar)
        if (mEnemyHealthBarAnimatedSprite != null && mPauseForEnemyHealth > mPauseTime)
        {
            if (mEnemyHealthBarAnimatedSprite.fillAmount > mEnemyHealthBar.sliderValue)
            {
                mEnemyHealthBarAnimatedSprite.fillAmount -= (mEnemyHealthAnimationAmount * Time.deltaTime);
            }
            else
            {
                mEnemyHealthBarAnimatedSprite.fillAmount = mEnemyHealthBar.sliderValue;
                mPauseForEnemyHealth = 0f; // Resets the animation pause pacing variable to 0
            }
        }

        UpdateTimerText();
        UpdateText();
    }

    /// <summary>
    /// Mirrors Initialize by removing every delegate it added, then destroys the HUD panel,
    /// releases the bundle handle and unregisters the tutorial buttons.
    /// </summary>
    public void Destroy()
    {
        CombatController combatController = CombatController.Instance;
        combatController.RemoveEnemyChangedDelegate(OnEnemyChanged);
        combatController.RemovePlayerChangedDelegate(OnPlayerChanged);
        combatController.RemovePlayerChangeStartDelegate(OnPlayerChangeStart);
        combatController.RemoveUpdateTagButtonDelegate(UpdateTagButtons);
        combatController.RemoveHudVisibleDelegate(OnHudVisible);
        combatController.RemoveDodgeButtonVisibleDelegate(OnDodgeButtonVisible);
        combatController.RemoveEnemyHealthBarVisibleDelegate(OnEnemyHealthBarVisible);
        combatController.RemovePlayerHealthBarVisibleDelegate(OnPlayerHealthBarVisible);
        combatController.RemoveCinematicsHudVisibleDelegate(OnCinematicHUDVisible);
        combatController.RemovePlayerFightStaminaChangedDelegate(OnPlayerFightStaminaChange);
        combatController.RemoveEnemyFightStaminaChangedDelegate(OnEnemyFightStaminaChange);
        combatController.RemoveStaminaAndHealthResetDelegateForPlayer(ResetAnimatedBarValuesForPlayer);
        combatController.RemoveStaminaAndHealthResetDelegateForEnemy(ResetAnimatedBarValuesForEnemy);
        combatController.RemoveEnemyComboActiveDelegate(SetEnemyComboText);
        combatController.RemoveComboStatChangeDelegate(UpdateComboData);

        if(Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
        {
            combatController.RemoveOnSuccessfulComboStageDelegate(OnSuccessfulComboStage);
            combatController.RemoveOnSuccessfulComboCompletionDelegate(OnSuccessfulComboCompletion);
        }

        if (mCombatHudPanelObject != null)
        {
            Object.Destroy(mCombatHudPanelObject);
            mCombatHudPanelObject = null;
        }

        if(mBundleHandle != null)
        {
            mBundleHandle.Release();
        }

        //Tutorial
        if(Singleton<TutorialManager>.Instance.IsEnabled)
        {
            Singleton<TutorialManager>.Instance.CurrentTutorial.RemoveUIButton(TutorialData.UIButtons.Pause);
            Singleton<TutorialManager>.Instance.CurrentTutorial.RemoveUIButton(TutorialData.UIButtons.Block);
            Singleton<TutorialManager>.Instance.CurrentTutorial.RemoveUIButton(TutorialData.UIButtons.Combo);
            Singleton<TutorialManager>.Instance.CurrentTutorial.RemoveUIButton(TutorialData.UIButtons.PlayerButtons);
        }
    }

    /// <summary>
    /// Public entry that does the same as the OnHudVisible handler.
    /// </summary>
    public void SetHUDVisibility(bool visible)
    {
        SetVisible(visible);
    }

    /// <summary>
    /// Public entry for the same cinematic bar logic the combat controller delegate uses.
    /// </summary>
    public void SetCinemaScopeVisibility(bool cinemaScopeVisible, bool skipButtonVisible, CinematicsBarAnimFinished animEvent)
    {
        SetCinematicHUDVisibility(cinemaScopeVisible, skipButtonVisible, animEvent);
    }

    /// <summary>
    /// Sets every player tag's enabled state and applies the transparent look to disabled ones.
    /// When enabling, it then calls UpdatePlayerTagButtons, which disables dead players again, so
    /// only living heroes end up tappable.
    /// </summary>
    public void SetTagButtonStateForPlayer(bool enable)
    {
        for (int i = 0; i < mPlayerButtons.Length; i++)
        {
            mPlayerButtons[i].isEnabled = enable;
            TransparentButton transparentButton = mPlayerButtons[i].gameObject.GetComponentInChildren<TransparentButton>();
            if (transparentButton != null)
            {
                transparentButton.ApplyAlphaToImage(!enable);
            }
        }
        if (enable)
        {
            UpdatePlayerTagButtons();
        }
    }

    /// <summary>
    /// Ignores the settings value and refreshes both tag rows.
    /// </summary>
    private void ShowTraitNumbers(SettingsValue val)
    {
        UpdateTagButtons(true);
    }

    /// <summary>
    /// Sets the enemy's tag slider and the main enemy bar to current over initial hit points; 45 of
    /// 60 gives 0.75. The main bar therefore shows whichever enemy changed last.
    /// </summary>
    private void OnEnemyHealthChanged(int enemyindex, float damage)
    {
        EnemyController currentEnemy = CombatController.Instance.GetEnemyControllerByIndex(enemyindex);

        mEnemyHealthBars[enemyindex].sliderValue = (currentEnemy.CurrentHitPoints / currentEnemy.InitialHitPoints);
        mEnemyHealthBar.sliderValue = (currentEnemy.CurrentHitPoints / currentEnemy.InitialHitPoints);

        if (mEnableDebugStats)
        {
            mEnemyHealthValue.Text = ((int)currentEnemy.CurrentHitPoints).ToString();
        }

        if (damage != 0)
        {
            string damageString = string.Empty;
            // The int cast truncates toward zero: -12.7 shows "-12", and a small heal of 0.4 shows
            // "+0". AddText shows nothing unless debug stats are on.
            if (damage < 0)
            {
                damageString = string.Format("{0}", (int)damage);
            }
            if (damage > 0)
            {
                damageString = string.Format("+{0}", (int)damage);
            }
            UISprite enemyHealthBarForeground = mEnemyHealthBar.foreground.GetComponent<UISprite>();
            AddText(damageString, mEnemyHealthBarDropPoint.transform.position, enemyHealthBarForeground.color);
        }

        UpdateEnemyTagButtons();
    }

    /// <summary>
    /// Same flow as the enemy handler, using the selected player at this index and the ratio of
    /// CurrentHp to TotalHp.
    /// </summary>
    private void OnPlayerHealthChanged(int playerindex, float damage)
    {
        PlayerInfoData[] players = Main.Instance.playerProfile.SelectedPlayers;
        mPlayerBars[playerindex].sliderValue = players[playerindex].Config.Stats.CurrentHp / players[playerindex].Config.Stats.TotalHp;
        mPlayerHealthBar.sliderValue = players[playerindex].Config.Stats.CurrentHp / players[playerindex].Config.Stats.TotalHp;

        if (mEnableDebugStats)
        {
            mPlayerHealthValue.Text = ((int)players[playerindex].Config.Stats.CurrentHp).ToString();
        }

        if (damage != 0)
        {
            string damageString = string.Empty;
            if (damage < 0)
            {
                damageString = string.Format("{0}", (int)damage);
            }
            if (damage > 0)
            {
                damageString = string.Format("+{0}", (int)damage);
            }
            UISprite playerHealthBarForeground = mPlayerHealthBar.foreground.GetComponent<UISprite>();
            AddText(damageString, mPlayerHealthBarDropPoint.transform.position, playerHealthBarForeground.color);
        }
        UpdatePlayerTagButtons();
    }

    /// <summary>
    /// Sets the stamina slider to current over maximum; 30 of 120 gives 0.25. It then sets the
    /// drain speed for the trail.
    /// </summary>
    private void OnPlayerFightStaminaChange(float currentStamina, float maxStamina, float damage)
    {
        mPlayerFightStaminaBar.sliderValue = currentStamina / maxStamina;


        if (mEnableDebugStats)
        {
            mPlayerFightStaminaRemainingValue.Text = ((int)currentStamina).ToString();
        }
        
        // Sets the speed so that, once draining starts, the trail closes the gap in 0.4 seconds: a
        // trail at 0.9 over a slider at 0.5 gets a speed of 1.0 per second.
        mPlayerFightStmainaAmount = (mPlayerFightStaminaBarAnimatedSprite.fillAmount - mPlayerFightStaminaBar.sliderValue) / 0.4f; //updateStamina with the right amount of speed

        // Only losses of one point or more produce a floating number, so fractional changes and
        // gains show nothing.
        if (damage <= -1)
        {
            string damageString = string.Format("{0}", (int)damage);
            UISprite playerStaminaBarForeground = mPlayerFightStaminaBar.foreground.GetComponent<UISprite>();
            AddText(damageString, mPlayerStaminaBarDropPoint.transform.position, playerStaminaBarForeground.color);
        }
    }

    private void OnEnemyFightStaminaChange(int enemyIndex, float damage)
    {
    }

    /// <summary>
    /// Refreshes the player row and then the enemy row.
    /// </summary>
    private void UpdateTagButtons(bool isPlayer)
    {
        UpdatePlayerTagButtons();
        UpdateEnemyTagButtons();
    }

    /// <summary>
    /// For each player tag, refreshes the health slider and colours. A player under 1 HP is
    /// disabled and darkened with the plain frame. A living player gets the silver frame when it is
    /// the current player and a darkened plain frame otherwise. Needs mPlayerButtons filled by
    /// CreateTagButtons.
    /// </summary>
    private void UpdatePlayerTagButtons()
    {
        PlayerInfoData[] players = Main.Instance.playerProfile.SelectedPlayers;
        for (int i = 0; i < mPlayerButtons.Length; i++)
        {
            UIImageButton playerButton = mPlayerButtons[i];
            mPlayerBars[i].sliderValue = players[i].Config.Stats.CurrentHp / players[i].Config.Stats.TotalHp;
            
            Color defaultPlayerColor = Color.white;
            // Lerping white toward black by 0.75 gives RGB 0.25 with alpha 1, a quarter-bright
            // tint.
            Color deadPlayerColors = Color.Lerp(defaultPlayerColor, Color.black, .75f);

            GameObject head = GameObjectUtils.FindChild(playerButton.gameObject, "HeadIcon"); 
            GameObject foregroundFrame = GameObjectUtils.FindChild(playerButton.gameObject, "Foreground"); 
            GameObject frame = GameObjectUtils.FindChild(playerButton.gameObject, "Frame");   
            
            UISprite headColors = head.GetComponent<UISprite>();
            if(headColors == null)
            {
                Debug.LogError(" ERRRR ");
            }
            
            UISprite frameColors = frame.GetComponent<UISprite>();
            UISprite foregroundFrameColors = foregroundFrame.GetComponent<UISprite>();

            if (players[i].Config.Stats.CurrentHp < 1)
            {
                playerButton.isEnabled = false;
                if (frameColors != null)
                {
                    frameColors.color = deadPlayerColors;
                    foregroundFrameColors.spriteName = "hero_frame_2";
                }
                if (headColors != null)
                {
                    headColors.color = deadPlayerColors;
                }
            }
            else
            {
                if (headColors != null)
                {
                    headColors.color = defaultPlayerColor;
                }

                // Show the chosen one
                if (i == Main.Instance.playerProfile.PlayerManager.CurrentPlayerIndex)
                {
                    if (headColors != null)
                    {
                        frameColors.color = defaultPlayerColor;
                        foregroundFrameColors.spriteName = "frame_silver_2";
                    }
                }
                else
                {
                    if (headColors != null)
                    {
                        frameColors.color = deadPlayerColors;
                        foregroundFrameColors.spriteName = "hero_frame_2";
                    }
                }

                // During the tutorial's "TagStep" step, living players' buttons keep whatever
                // enabled state they already had.
                if(!Singleton<TutorialManager>.Instance.IsEnabled || Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.Name != "TagStep")
                {
                    playerButton.isEnabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Same colouring scheme as the player row, keyed on enemy hit points. The highlighted tag is
    /// CombatController.CurrentEnemyTag. Enemy heads are UITextures, so they are tinted through the
    /// texture's colour.
    /// </summary>
    private void UpdateEnemyTagButtons()
    {
        for (int i = 0; i < mEnemyHealthBars.Length; i++)
        {
            EnemyController enemy = CombatController.Instance.GetEnemyControllerByIndex(i);
            
            GameObject enemyhead = GameObjectUtils.FindChild(mEnemyHealthBars[i].transform.parent.gameObject, "HeadIcon");
            GameObject enemyFrame = GameObjectUtils.FindChild(mEnemyHealthBars[i].transform.parent.gameObject, "Frame");
            GameObject enemyForeground = GameObjectUtils.FindChild(mEnemyHealthBars[i].transform.parent.gameObject, "Foreground");
            
            UITexture enemyHeadTexture = enemyhead.GetComponent<UITexture>();
            UISprite enemyFrameSprite= enemyFrame.GetComponent<UISprite>();
            UISprite enemyForegroundSprite = enemyForeground.GetComponent<UISprite>();

            mEnemyHealthBars[i].sliderValue = (enemy.CurrentHitPoints / enemy.InitialHitPoints);

            Color defaultPlayerColor = Color.white;
            Color deadPlayerColors = Color.Lerp(defaultPlayerColor, Color.black, .75f);

            if (enemy.CurrentHitPoints < 1)
            {
                if (enemyHeadTexture != null)
                {
                    enemyHeadTexture.color = deadPlayerColors;
                }

                if (enemyFrameSprite != null)
                {
                    enemyFrameSprite.color = deadPlayerColors;
                    enemyForegroundSprite.spriteName = "hero_frame_2"; 
                }
            }
            else
            {
                if (enemyHeadTexture != null)
                {
                    enemyHeadTexture.color = defaultPlayerColor;
                }

                if(CombatController.Instance.CurrentEnemyTag == i)
                {
                    if (enemyFrameSprite != null)
                    {
                        enemyFrameSprite.color = defaultPlayerColor;
                        enemyForegroundSprite.spriteName = "frame_silver_2";
                    } 
                }
                else
                {
                    if (enemyFrameSprite != null)
                    {
                        enemyFrameSprite.color = deadPlayerColors;
                        enemyForegroundSprite.spriteName = "hero_frame_2"; 
                    }
                }
            }
        }
    }

    /// <summary>
    /// Besides the bar, it toggles the player name and the timer container; the numeric label only
    /// follows while debug stats are on.
    /// </summary>
    private void OnPlayerHealthBarVisible(bool visible)
    {
        mPlayerHealthBar.gameObject.SetActive(visible);
        
        if (mEnableDebugStats)
        {
            mPlayerHealthValue.gameObject.SetActive(visible);
        }
        
        mPlayerName.gameObject.SetActive(visible);
        mTimerAnim.transform.parent.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Toggles the enemy bar and name; the numeric label only follows while debug stats are on.
    /// </summary>
    private void OnEnemyHealthBarVisible(bool visible)
    {
        mEnemyHealthBar.gameObject.SetActive(visible);
        
        if (mEnableDebugStats)
        {
            mEnemyHealthValue.gameObject.SetActive(visible);
        }

        mEnemyName.gameObject.SetActive(visible);
    }

    private void OnHudVisible(bool visible)
    {
        SetVisible(visible);
    }

    private void OnDodgeButtonVisible(bool visible)
    {
        SetDodgeButtonVisibility(visible);
    }

    private void OnCinematicHUDVisible(bool cinemaScopeVisible, bool skipButtonVisible, CinematicsBarAnimFinished animEvent)
    {
        SetCinematicHUDVisibility(cinemaScopeVisible, skipButtonVisible, animEvent);
    }

    /// <summary>
    /// The name is updated even while hidden. The tag border and button refresh only happen while
    /// visible.
    /// </summary>
    private void OnPlayerChangeStart()
    {
        //update the name and set the border
        UpdatePlayerName();

        if (mVisible)
        {
            mPlayerTagBorder.enabled = false;
            UpdatePlayerTagButtons();
        }
    }

    /// <summary>
    /// Disables all player tags and marks them inactive; Update enables them again once mTagTimer
    /// is at or below zero.
    /// </summary>
    private void OnPlayerChanged()
    {
        if (mVisible)
        {
            mIsTagInActive = true;
            UpdatePlayerTagButtons();
            SetTagButtonStateForPlayer(false);
        }
    }

    /// <summary>
    /// Updates the enemy name and refreshes both tag rows so the new enemy's frame is highlighted.
    /// </summary>
    private void OnEnemyChanged(EnemyData enemyData)
    {
        UpdateEnemyName(enemyData);
        UpdateTagButtons(false);
    }

    private void UpdateHealthPotionInfo()
    {
    }

    private void UpdateStaminaPotionInfo()
    {
    }

    /// <summary>
    /// Shows or hides the whole combat HUD. Tag buttons are only touched once combat has started.
    /// Hiding destroys every floating text and resets the tag timer. Showing lets the
    /// "toggleDodgeControls" setting decide the dodge buttons. In both cases the timer returns to
    /// its default colour and unit scale.
    /// </summary>
    private void SetVisible(bool visible)
    {
        mVisible = visible;

        // Enable/Disable UI components.
        if (CombatController.Instance.CombatStarted)
        {
            SetEnemyTagButtonsVisible(visible);
            SetPlayerTagButtonsVisible(visible);
        }

        // Hack to disable the pop-up animation
        if (!mVisible)
        {
            if (mPlayerTagBorder != null)
            {
                mPlayerTagBorder.enabled = false;
                mPlayerTagText.enabled = false;
                mTagTimer = 0f;
            }

            while (mAllTexts.Count > 0)
            {
                // Object.Destroy only takes effect at the end of the frame, so the label is
                // detached first to take it out of the anchor hierarchy at once.
                mAllTexts[0].Label.gameObject.transform.parent = null;
                Object.Destroy(mAllTexts[0].Label.gameObject);
                mAllTexts.RemoveAt(0);
            }

            mAllTexts.Clear();
        }

        // After hiding, the list is empty. After showing, this reactivates any labels that already
        // exist.
        for (int i = 0; i < mAllTexts.Count; i++)
        {
            mAllTexts[i].Label.gameObject.SetActive(visible);
        }

        if (visible)
        {
            SetDodgeButtonVisibility(Main.Instance.Settings.GetBool("toggleDodgeControls").Value);
        }
        else
        {
            SetDodgeButtonVisibility(false);
        }

        // Set the visability of the player and enemy HUD

        mButtonPause.gameObject.SetActive(visible);
        mPlayerHealthBar.gameObject.SetActive(visible);
        mEnemyHealthBar.gameObject.SetActive(visible);

        if (mEnableDebugStats)
        {
            mPlayerHealthValue.gameObject.SetActive(visible);
            mEnemyHealthValue.gameObject.SetActive(visible);
        }
        
        // The timer pulse is stopped here either way. UpdateTimerText only restarts it when the
        // rounded second changes to a value under ten.
        mTimerAnim.transform.parent.gameObject.SetActive(visible);
        mTimerAnim.enabled = visible;
        mTimerText.color = mTimerTextDefaultColor;
        mTimerAnim.enabled = false;
        mTimerAnim.transform.localScale = new Vector3(1, 1, 1);

        mPlayerFightStaminaBar.gameObject.SetActive(visible);
        if (mEnableDebugStats)
        {
            mPlayerFightStaminaRemainingValue.gameObject.SetActive(visible);
        }
        mPlayerName.gameObject.SetActive(visible);
        mEnemyName.gameObject.SetActive(visible);
        mBlockRoot.SetActive(visible);
        mComboRoot.SetActive(visible);
    }

    /// <summary>
    /// Hooked only to the top bar's tween. The callback is cleared after one call, so later tween
    /// completions do nothing until a new callback is stored.
    /// </summary>
    public void CinemaScopeAnimationComplete(UITweener cinemaScopeAnimation)
    {
        if (mCinematicBarAnimFinishedEvent != null)
        {
            mCinematicBarAnimFinishedEvent();
            mCinematicBarAnimFinishedEvent = null;
        }
    }

    /// <summary>
    /// Called by SetVisible and by the dodge visibility delegate.
    /// </summary>
    public void SetDodgeButtonVisibility(bool visible)
    {
        mButtonDodgeLeft.gameObject.SetActive(visible);
        mButtonDodgeRight.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Slides both cinematic bars in (forward) or out (reverse), stores the completion callback and
    /// toggles the skip button. A new call replaces any callback that has not fired yet.
    /// </summary>
    private void SetCinematicHUDVisibility(bool cinemaScopeVisible, bool skipbuttonVisible, CinematicsBarAnimFinished eventAnim)
    {
        TweenPosition topCinemaScopeTweenPosition = mCinemaScopeTop.GetComponent<TweenPosition>();
        TweenPosition lowerCinemaScopeTweenPosition = mCinemaScopeBottom.GetComponent<TweenPosition>();

        // Removing before adding keeps exactly one subscription, however many times this runs.
        topCinemaScopeTweenPosition.onFinished -= new UITweener.OnFinished(CinemaScopeAnimationComplete);
        topCinemaScopeTweenPosition.onFinished += new UITweener.OnFinished(CinemaScopeAnimationComplete);

        mCinematicBarAnimFinishedEvent = eventAnim;

        // A zero duration makes skipped cinematics jump straight to the end; otherwise the bars
        // take one second.
        if (CombatController.Instance.CinematicsSkipped)
        {
            topCinemaScopeTweenPosition.duration = 0;
            lowerCinemaScopeTweenPosition.duration = 0;
        }
        else
        {
            topCinemaScopeTweenPosition.duration = 1;
            lowerCinemaScopeTweenPosition.duration = 1;
        }

        topCinemaScopeTweenPosition.Play(cinemaScopeVisible);
        lowerCinemaScopeTweenPosition.Play(cinemaScopeVisible);

        mButtonSkip.gameObject.SetActive(skipbuttonVisible);
    }

    private void SetEnemyComboText(bool status)
    {
        mEnemyComboStarted.gameObject.SetActive(status);
    }

    private void UpdatePlayerName()
    {
        PlayerClientProfile playerProfile = Main.Instance.playerProfile;
        PlayerInfoData playerInfoData = playerProfile.CurrentPlayer;
        // Shows the localized display name of the profile's current player.
        mPlayerName.Text = LocaleManager.GetString(playerInfoData.DisplayName);
        mPlayerName.ForceUpdate = false;
    }

    /// <summary>
    /// Shows "∞" while a tutorial step ignores time. Otherwise it rounds the combat timer up and
    /// only redraws when that whole second changes. For example, 9.2 rounds to 10 and shows "10" in
    /// the default colour, while 8.7 rounds to 9 and shows "09" in red with a tick sound.
    /// </summary>
    private void UpdateTimerText()
    {
        if (Singleton<TutorialManager>.Instance.IsEnabled && Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.IgnoreTime)
        {
            mTimerText.Text = "∞";
        }
        else
        {
            int smallFont = 32;
            int largeFont = 40;
            float timer = CombatController.Instance.CombatTimer;

            int timerInt = Mathf.CeilToInt(timer);

            if (timerInt != mTimerValue)
            {
                mTimerValue = timerInt;

                // Below ten, the value gets a leading zero, turns red, starts the pulse if it is
                // idle and plays the tick sound each time the second changes.
                if (mTimerValue < 10)
                {
                    mTimerText.Text = string.Format("0{0}", timerInt.ToString());
                    mTimerText.color = Color.red;
                    if (!mTimerAnim.enabled)
                    {
                        mTimerAnim.enabled = true;
                        mTimerAnim.Play(true);
                    }

                    Main.Instance.PreLoadedSounds.GameplaySounds.OnTimerTick();
                }
                else
                {
                    mTimerText.Text = timerInt.ToString();
                    mTimerText.color = mTimerTextDefaultColor;
                    mTimerAnim.enabled = false;
                    mTimerAnim.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f); 
                }

                // Text longer than two characters, such as "120", uses the 32-point font;
                // two-character text uses 40.
                if (mTimerText.Text.Length > 2)
                {
                    if (mTimerText.FontSize != smallFont)
                    {
                        mTimerText.FontSize = smallFont;
                    }
                }
                else
                {
                    if (mTimerText.FontSize != largeFont)
                    {
                        mTimerText.FontSize = largeFont;
                    }
                }

                mTimerText.Update();
            }
        }
    }

    /// <summary>
    /// Localizes the enemy's NameTextId into the enemy name label.
    /// </summary>
    private void UpdateEnemyName(EnemyData enemyData)
    {
        string EnemyNameFormatString = Main.Instance.LocalizationManager.Localize(enemyData.EnemyStats.NameTextId);
        mEnemyName.Text = EnemyNameFormatString;
        mEnemyName.ForceUpdate = false;
    }

    /// <summary>
    /// Refreshes the row before showing it so it never appears with stale colours. It does nothing
    /// before CreateTagButtons and after DestroyTagButtons, while the array is null.
    /// </summary>
    private void SetEnemyTagButtonsVisible(bool visible)
    {
        if (mEnemyHealthBars != null)
        {
            if (visible)
            {
                UpdateEnemyTagButtons();
            }

            foreach (UISlider item in mEnemyHealthBars)
            {
                NGUITools.SetActive(item.gameObject.transform.parent.gameObject, visible);
            }
        }
    }

    /// <summary>
    /// Same pattern as the enemy row: refresh before showing, and do nothing while the array is
    /// null.
    /// </summary>
    private void SetPlayerTagButtonsVisible(bool visible)
    {
        if (mPlayerButtons != null)
        {
            if (visible)
            {
                UpdatePlayerTagButtons();
            }

            foreach (UIImageButton item in mPlayerButtons)
            {
                NGUITools.SetActive(item.gameObject, visible);
            }
        }
    }

    private void OnPotionButtonReleased(UIImageButton button, string data)
    {
        switch (data)
        {
            case "StaminaPotion":
                break;
            case "HealthPotion":
                break;
        }
    }

    private void OnSuccessfulComboStage()
    {
    }

    private void OnSuccessfulComboCompletion()
    {
    }

    private void ConsumeStaminaPotion()
    {
    }

    private void ConsumeHealthPotion()
    {
    }

    /// <summary>
    /// Treats the value as a percentage, so the slider gets value / 100 and 65 becomes 0.65. The
    /// debug label shows the value rounded up, so 64.2 reads "65".
    /// </summary>
    private void UpdateComboData(float value)
    {
        if (mEnableDebugStats)
        {
            mComboText.Text = Mathf.CeilToInt(value).ToString();
        }

        float normalizedValue = value/100.0f;
        mComboSlider.sliderValue = normalizedValue;

        TweenAlpha tweenSword = mComboSword.GetComponent<TweenAlpha>();
        // At 100 or more, the sword appears, the combo button accepts touches and the sword fades
        // in from alpha 0 to 1 over 0.3 seconds. The fade replays on every call made at full
        // charge.
        if (value >= 100.0f)
        {
            mComboSword.gameObject.SetActive(true);
            mComboButton.enableCollider = true;
            if(tweenSword != null)
            {
                tweenSword.duration = 0.3f;
                tweenSword.from = 0;
                tweenSword.to = 1;

                tweenSword.enabled = true;
                tweenSword.Play(true);
            }
        }
        else
        {
            // Below full, the sword is hidden, the button ignores touches and the background
            // returns to "attack_brown_black".
            if(tweenSword != null)
            {
                tweenSword.enabled = false;
            }
            mComboSword.gameObject.SetActive(false);
            mComboButton.enableCollider = false;
            mComboBg.spriteName = "attack_brown_black";
        }
    }
}
