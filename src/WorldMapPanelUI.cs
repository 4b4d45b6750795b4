/*
 * Drives the world-map battle-select panel. Init builds one swipeable item per labour package plus
 * one extra, and Update turns horizontal mouse drags into either a slide to the neighbouring
 * labour or an ease back to centre. The drag flags, mDelta/mTotalDelta and mTargetPositionArray
 * are the state shared by SwapLabour, SetNextLabour and the three Move* methods. The right-hand
 * detail panel (description, reward, battle count, energy, recommended team, download/lock text)
 * is filled by SetCurrentMissionSelected and SetBattleDetail and cleared by HideRightPanel. Button
 * presses from the panel, the team slots and the hint popup all go through ProcessButton, keyed by
 * a string.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class WorldMapPanelUI : MonoBehaviour
{
    /// <summary>
    /// Horizontal drag distance, in screen pixels, that must build up in one direction before a
    /// swipe switches labour. For example, three frames moving 40, 35 and 30 px give 105, which
    /// passes it on the third frame.
    /// </summary>
    private const float mTargetDelta = 100.0f;
    
    /// <summary>
    /// Every button wired in Awake; the GameObject name of each one becomes the key ProcessButton
    /// switches on, and GetButton and SetStateOfButton look buttons up by that name.
    /// </summary>
    public List<UIImageButton> mAllButtons;
    public UISysFontLabel      mFightDesc;
    public UISysFontLabel      mRecommendedTeamTitle;
    public UISysFontLabel      mLabourDescription;
    public UISysFontLabel      mLabourIndex;
    public UISysFontLabel      mTimer;
   
    public UISysFontLabel	   mSCRewardData;
    public UISysFontLabel	   mHCRewardData;
    public GameObject          mUnlockedHeroRoot;
    public GameObject          mHCRoot;
    public GameObject          mSCRoot;
    public UISysFontLabel      mFPScore;
    public UISysFontLabel	   mUnlockedHeroName;
    public UISysFontLabel      mRewardTitle;
    public GameObject          mRewardRoot;
    public GameObject          mPitCashOutInfo;
    public UISysFontLabel      mCashOutTitle;
    public UISysFontLabel      mCashOutData;
    public GameObject          mRecommendedTeam;
    public GameObject          mStoryBattleRoot;
    public GameObject          mEnergyPanel;
    public GameObject          mBattleCountPanel;
    public UISysFontLabel      mStoryBattleTitle;
    public UISysFontLabel      mLockLaborTextOnTop;
    public UISysFontLabel      mLockLaborTextOnBottom;
         
	/// <summary>
	/// Recommended-team slots, one per constraint of the battle. Awake registers them with their
	/// index as a string, and ProcessButton only handles "0", "1" and "2", so only the first three
	/// slots open hints. CreateRequiredTeam indexes this list by constraint index.
	/// </summary>
	public List<GameObject>    mTeamButtons;
	/// <summary>
	/// Anchor transforms for the hint popup; ShowHints places the hint at mPivots[id] under that
	/// pivot's parent, so the list must line up index for index with mTeamButtons.
	/// </summary>
	public List<GameObject>    mPivots;
    
    public GameObject mDotAnchorPoint;
	
	public GameObject mMovableObjectParent;
	public GameObject mMovableObjectItem;
    
    public GameObject mTopAnchorObjects;
    public GameObject mBottomAnchorObjects;
    public GameObject mTopLeftObjects;
    public GameObject mBottomLeftObjects;
    public GameObject mTopRightObjects;
    public GameObject mBottomRightObjects;
    public GameObject mRightPanelObjects;
    public GameObject mLefttPanelObjects;
    public GameObject mWorldMapGrid;

    public GameObject mPackageDownloadAnchorPoint;
    public GameObject mChallengeRoot;
    
    /// <summary>
    /// Supplied by Init; its ShowingLabourIndex is the index of the labour currently on screen and
    /// is read by almost every method here.
    /// </summary>
    private HdWorldMapController mController;
    /// <summary>
    /// Created lazily by UpdateMissionDots, one sprite per labour plus one.
    /// </summary>
    private List<UISprite> mMissionDotSprites;
    
    /// <summary>
    /// Team-slot index of the last hint shown; -1 means none yet. ShowHints compares against it to
    /// toggle the hint off on a second tap of the same slot.
    /// </summary>
    private int mPreviousHeroId = -1;

    public UISysFontLabel mBadgeText;
    public GameObject mMoreGameBadge;

    public UISysFontLabel mTeamHerculesText;
    
    public GameObject mComingSoonTextPivot;

    /// <summary>
    /// The movable item treated as the current labour's anchor; it is replaced during swipes and
    /// exposed through CurrentLabourBattleAnchorPoint.
    /// </summary>
    private GameObject mCurrentLabourBattleButtonAnchorPoint;

    /// <summary>
    /// Built in Init with one entry per labour package plus one extra for the error message, so its
    /// last index is one past the last real labour.
    /// </summary>
    private List<GameObject> mAllMovableObjects;

    /// <summary>
    /// Hint popup instance created by ShowHints; null when no hint is showing.
    /// </summary>
    private GameObject mHintsObject;
    
    /// <summary>
    /// Pointer position from the previous frame; each drag frame's mDelta is measured from it.
    /// </summary>
    private Vector2 mLastMousePoint = new Vector2();
    /// <summary>
    /// Horizontal pointer movement this frame while dragging; MoveCurrentLabourLayout adds it
    /// straight to the item's x.
    /// </summary>
    private float   mDelta = 0.0f;
    /// <summary>
    /// Absolute drag distance accumulated in the current direction; reset to zero when the
    /// direction flips, after a switch and on release.
    /// </summary>
    private float   mTotalDelta = 0.0f;

    /// <summary>
    /// Set while a drag is in progress, so the first frame after release can start the ease-back.
    /// </summary>
    private bool mIsMouseClicked = false;
    /// <summary>
    /// True while the shown item eases back to its start position in MoveBackCurrentLabourLayout;
    /// new drags are ignored meanwhile.
    /// </summary>
    private bool mCurrentLabourResetting = false;
    /// <summary>
    /// True while the items slide to their new targets after a switch in
    /// MoveNextCurrentLabourLayout; new drags are ignored meanwhile.
    /// </summary>
    private bool mCurrentLabourSetting = false;
    /// <summary>
    /// Sign of the last drag direction (+1 right, -1 left); 0 means no direction yet.
    /// </summary>
    private float mPrevDirection = 0.0f;

    /// <summary>
    /// False until the first pressed frame of a drag has recorded mLastMousePoint, so the first
    /// delta is measured from the press point.
    /// </summary>
    private bool mFirstTimeClicked = false;

    /// <summary>
    /// X position the shown item eases back to; SwapLabour sets it to 0 before each ease-back.
    /// </summary>
    private float mCurrentLabourInitialPosition = 0.0f;

    /// <summary>
    /// Set during any drag so that, once released and idle, SwapLabour hides every item except the
    /// shown one exactly once.
    /// </summary>
    private bool mUserInteracted = false;

    /// <summary>
    /// Target local x for each movable item after a switch, filled by SetNextLabour and read by
    /// MoveNextCurrentLabourLayout; sized in Init to match mAllMovableObjects.
    /// </summary>
    private float[] mTargetPositionArray;

    /// <summary>
    /// Rule property picked in ShowHints that UpgradeHero passes to the store to open the matching
    /// screen.
    /// </summary>
    private RuleProperty mUpgradeProperty;
    
    public WorldMapPanelUI()
    {

    }

    /// <summary>
    /// Unity calls this each time the panel becomes active, so the drag state is reset here as well
    /// as the screen state; otherwise the first frame back could see a stale delta and jump the
    /// labour item.
    /// </summary>
    private void OnEnable()
    {
        // Turns the 3D scene environment off while the map panel is up; the back button,
        // hero-screen and tutorial paths turn it on again.
        Main.Instance.LoadedSceneData.SetStateOfEnvironment(false);
        InitUITopBar();
        Singleton<SoundManager>.Instance.PlayMenuBGM(0.35f, true);
 
        // Shows the team for the battle already chosen in the labour manager, if any, before the
        // user selects anything.
        if(Main.Instance.playerProfile.LabourManager.CurrentBattleData != null)
        {
            CreateRequiredTeam(Main.Instance.playerProfile.LabourManager.CurrentBattleData);          
        }

        FrontEndWorldMap frontEndWorldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
        if (frontEndWorldMap != null)
        {
            frontEndWorldMap.CurrentScreen = FrontEndWorldMap.eScreen.BattleSelect;
        }

        // Seeds the last pointer position with the current one so the first drag frame measures a
        // delta of zero instead of a jump from an old position.
        mLastMousePoint = Input.mousePosition;
        mDelta = 0.0f;
        mTotalDelta = 0.0f;

        mFirstTimeClicked = false;

        mPrevDirection = 0.0f;

        // Only touches the fighting-pit manager if that singleton already exists, so opening the
        // map does not create it.
        if (Singleton<HdFightingPitEventDataManager>.Exists)
        {
            Singleton<HdFightingPitEventDataManager>.Instance.ResetCurrentPit();
        }

        Main.Instance.UITopBar.SetStatusForBackButton(true);
    }

    
    /// <summary>
    /// Registers every button with ProcessButton. The button name is the key for mAllButtons, and
    /// the slot index string for team slots, which is how ProcessButton tells "0".."2" apart from
    /// named buttons.
    /// </summary>
    private void Awake()
    {
        for (int i = 0; i < mAllButtons.Count; ++i)
        {
            mAllButtons[i].SetOnReleased(ProcessButton, mAllButtons[i].gameObject.name);
            // The more-games button is hidden when the store marketplace reports no support for
            // that capability.
            if (mAllButtons[i].gameObject.name == @"MoreGamesButton")
            {
                if (!Zenmetor.Plugins.AInAppPurchase.Marketplace.IsSupported(Zenmetor.Plugins.AInAppPurchase.StoreCapability.GetMoreGames))
                {
                    mAllButtons[i].gameObject.SetActive(false);
                }
            }
        }

        for (int i = 0; i < mTeamButtons.Count; ++i)
        {
            UIImageButton imageButton = mTeamButtons[i].GetComponentInChildren<UIImageButton>();
            // The key is the slot index as a string, so slot 0 sends "0", matching the numeric
            // cases in ProcessButton.
            imageButton.SetOnReleased(ProcessButton, i.ToString());
        }

        // The top bar is set up here and its bank handler set, so it is ready before OnEnable's
        // InitUITopBar sets the back handler too.
        Main.Instance.InitializeMainUITopBar();
        Main.Instance.UITopBar.Visible = true;
        Main.Instance.UITopBar.SetStatusForBackButton(true);
        Main.Instance.UITopBar.SetBankButtonDelegate(ProcessBankButton);
    }

    /// <summary>
    /// Runs once after Awake and the first OnEnable. It hides two objects found by name anywhere in
    /// the scene, then moves each layout group onto the matching screen anchor so the groups follow
    /// the screen edges.
    /// </summary>
    private void Start()
    {
        GameObject.Find("Count").SetActive(false);
        GameObject.Find("CountBg").SetActive(false);

        UIAnchor topAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Top);

        mTopAnchorObjects.transform.position = topAnchor.gameObject.transform.position;

        UIAnchor bottomAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom);
        mBottomAnchorObjects.transform.position = bottomAnchor.gameObject.transform.position;

        UIAnchor centerAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        mWorldMapGrid.transform.position = centerAnchor.gameObject.transform.position;

        UIAnchor topLeftAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.TopLeft);
        mTopLeftObjects.transform.position = topLeftAnchor.gameObject.transform.position;

        UIAnchor bottomLeftAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomLeft);
        mBottomLeftObjects.transform.position = bottomLeftAnchor.gameObject.transform.position;

        UIAnchor topRightAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.TopRight);
        mTopRightObjects.transform.position = topRightAnchor.gameObject.transform.position;

        UIAnchor bottomRightAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomRight);
        mBottomRightObjects.transform.position = bottomRightAnchor.gameObject.transform.position;

        UIAnchor rightPanelAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Right);
        mRightPanelObjects.transform.position = rightPanelAnchor.gameObject.transform.position;

        UIAnchor canvasLeftAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Left);
        mLefttPanelObjects.transform.position = canvasLeftAnchor.gameObject.transform.position;

        // The challenge node stays hidden until the tutorial is complete.
        if (!Singleton<TutorialManager>.Instance.IsCompleted)
        {
            SetStatusOfAchievementNode(false);
        }

        // The team label takes its text from the "team_hercules" setting when settings and that
        // key exist; otherwise it keeps its existing text.
        if (Main.Instance.Settings != null)
        {
            SettingsString st = Main.Instance.Settings.GetString("team_hercules");
            if (st != null)
            {
                mTeamHerculesText.Text = st.Value;
                mTeamHerculesText.ForceUpdate = false;
            }
        }
    }
    
    private void OnDestroy()
    {
    }
    
    /// <summary>
    /// Must be called before the panel is used: Update reaches SwapLabour, which indexes
    /// mAllMovableObjects and mTargetPositionArray, both created here. It builds the swipeable
    /// items, shows only the one at ShowingLabourIndex, handles a pending hero unlock and then
    /// fills the labour header.
    /// </summary>
    public void Init(HdWorldMapController controller)
    {
        mController = controller;
        
		mAllMovableObjects = new List<GameObject>();
		
        //We need to create one additional package for error message
        for (int i = 0; i <= Singleton<HdLabourPackageDataManager>.Instance.DataList.Count; ++i)
        {
            // Each item is a clone of the template under the shared parent. Items are spaced 1000
            // units apart relative to the shown labour, so with ShowingLabourIndex 2, item 0 sits
            // at x = -2000 and item 2 at x = 0.
            GameObject movableLabourObject = Instantiate(mMovableObjectItem) as GameObject;
            movableLabourObject.SetActive(true);
            movableLabourObject.transform.parent = mMovableObjectParent.transform;
            movableLabourObject.transform.localScale = Vector3.one;
            movableLabourObject.transform.localPosition = new Vector3((i - mController.ShowingLabourIndex) * 1000.0f, mMovableObjectItem.transform.localPosition.y, mMovableObjectItem.transform.localPosition.z);
            
            MovableLabourItemUI labourItemUI = movableLabourObject.GetComponent<MovableLabourItemUI>();
            labourItemUI.WorldMapController = mController;
            // The item keeps its spawn position as its initial position.
            labourItemUI.InitialPosition = movableLabourObject.transform.localPosition;

            // Only real package indices read a Labour; the extra last item has none. AllLabours is
            // indexed with the package-list index, so the two lists are expected to line up.
            if (i < Singleton<HdLabourPackageDataManager>.Instance.DataList.Count)
            {
                LabourManager labourManager = Main.Instance.playerProfile.LabourManager;
            
                Labour labour = labourManager.AllLabours[i];
            
                if (labour.BundleDownloadedState == Labour.eDownloadState.NotStarted ||
                    labour.BundleDownloadedState == Labour.eDownloadState.Downloading)
                {
                    labourItemUI.SetStatusOfDottedLine(false);
                    labourItemUI.SetStatusOfChampionQuestRoot(false);

                    // A labour whose bundle is not yet downloaded (or still downloading) replaces
                    // the right panel with the download prompt.
                    ShowDownloadLaborText(true, false);
                }
                else
                {
                    labourItemUI.SetStatusOfDottedLine(false);
                    labourItemUI.SetStatusOfChampionQuestRoot(false);
                }
            }
            else
            {
                labourItemUI.SetStatusOfDottedLine(false);
                labourItemUI.SetStatusOfChampionQuestRoot(false);
            }

            // Every item starts inactive; only the shown one is switched on after the loop.
            movableLabourObject.SetActive(false);
            mAllMovableObjects.Add(movableLabourObject);
        }

        // One target x per item, filled later by SetNextLabour.
        mTargetPositionArray = new float[mAllMovableObjects.Count];

        mAllMovableObjects[mController.ShowingLabourIndex].SetActive(true);

        // The shown item is the starting anchor for battle buttons.
        mCurrentLabourBattleButtonAnchorPoint = mAllMovableObjects[mController.ShowingLabourIndex];

        if (Main.Instance.playerProfile.PlayerManager.IsNewPlayerUnlocked)
        {
            // When coming back from the store, the unlocked hero is added silently and the unlock
            // flags cleared; from any other mode a popup announces the hero and OnYesButtonPressed
            // does the same bookkeeping when it is confirmed.
            if (Main.Instance.PreviousGameMode == GameMode.eMode.Store)
            {
                Main.Instance.playerProfile.PlayerManager.AddPlayerToSelectList(Main.Instance.playerProfile.PlayerManager.UnlockedPlayerData, false);
                Main.Instance.playerProfile.PlayerManager.IsNewPlayerUnlocked = false;
                Main.Instance.playerProfile.PlayerManager.UnlockedPlayerData = null;
            }
            else
            {
                Main.Instance.PreLoadedSounds.GameplaySounds.OnResultScreen();
                PopUpTwoButton popUp = Main.Instance.PopUpUIManager.InitializePopUpOkButton();
                popUp.SetTitle(LocaleManager.GetString("player_unlocked"));
                string line = LocaleManager.GetString("hero_unlocked");
                // The localized line has a "#" placeholder that is replaced with the hero's
                // localized display name.
                line = line.Replace("#", LocaleManager.GetString(Main.Instance.playerProfile.PlayerManager.UnlockedPlayerData.DisplayName));
                popUp.SetUserText(line);
                popUp.SetDelegates(OnYesButtonPressed, null, null, null);
            }
        }

        ShowLabourInfo();
    }
    
    /// <summary>
    /// Each frame, refreshes the challenge countdown, then runs swipe handling only when no
    /// tutorial is running, this panel is top of the world-map UI stack, and neither the gameplay
    /// UI nor a popup is active.
    /// </summary>
    private void Update()
    {
        if (this.gameObject != null)
        {
            // With challenges ignored or none in the current set, the timer shows dashes instead
            // of a countdown.
            if (Main.Instance.playerProfile.ChallengeSystem.IgnoreSystem || Main.Instance.playerProfile.ChallengeSystem.CurrentChallengeSet.Count == 0)
            {
                mTimer.Text = "--:--:--";
                mTimer.ForceUpdate = false;
            }
            else
            {
                // Remaining time is TargetTime minus the time elapsed since PreviousTime. For
                // example, a 5 h target with 1 h 30 min 15 s elapsed shows 03:29:45.
                TimeSpan revisedtimeSpan = Main.Instance.playerProfile.ChallengeSystem.TargetTime;
                
                TimeSpan elapsedTimeSpan = Main.Instance.playerProfile.ChallengeSystem.CurrentTime - Main.Instance.playerProfile.ChallengeSystem.PreviousTime;
                
                revisedtimeSpan = revisedtimeSpan - elapsedTimeSpan;                

                // Only the Hours, Minutes and Seconds components are shown, so any whole days in
                // the span are left out of the text.
                string time = string.Format("{0:00}:{1:00}:{2:00}",
                                revisedtimeSpan.Hours,
                                revisedtimeSpan.Minutes,
                                revisedtimeSpan.Seconds);

                // Once the remaining time reaches zero or goes negative the label stays at zeros
                // rather than showing negative parts.
                if (Main.Instance.playerProfile.ChallengeSystem.CurrentChallengeSet.Count == 0 ||
                    revisedtimeSpan.Ticks <= 0)
                {
                    mTimer.Text = "00:00:00";
                    mTimer.ForceUpdate = false;
                }
                else
                {
                    mTimer.Text = time;
                    mTimer.ForceUpdate = false;
                }
            }
        }

        // The swipe is only processed in the world-map game mode.
        FrontEndWorldMap gameMode = Main.Instance.CurrentGameMode as FrontEndWorldMap;
        if (gameMode != null)
        {
            if (!Singleton<TutorialManager>.Instance.IsEnabled && gameMode.WorldMapUIManager.IsTopOfStack(gameObject) &&
                !Main.Instance.GamePlayUIManager.IsActive && !Main.Instance.PopUpUIManager.IsActive)
            {
                SwapLabour();
            } 
        }
    }
    
    public void SetStatusOfAchievementNode(bool status)
    {
       mChallengeRoot.SetActive(status);
    }
    
    /// <summary>
    /// Shows the more-games badge with the count when it is positive; zero or negative hides the
    /// badge and clears its text.
    /// </summary>
    public void SetNewGamesText(int count)
    {
        if (count > 0)
        {
            mMoreGameBadge.SetActive(true);
            mBadgeText.Text = count.ToString();
        }
        else
        {
            mMoreGameBadge.SetActive(false);
            mBadgeText.Text = string.Empty;
        }
    }

    /// <summary>
    /// Fills the right panel for the chosen battle. A locked battle shows only the "complete
    /// mission" text. Otherwise the description depends on mission type, then SetBattleDetail fills
    /// the detail rows. Fighting-pit battles skip SetReward because SetBattleDetail already shows
    /// the best score in the reward area.
    /// </summary>
    public void SetCurrentMissionSelected(Battle battle)
    {
        Main.Instance.UITopBar.SubTitle = string.Empty;
        // Locked battles stop after the description: no detail, reward or team is shown.
        if (battle.IsLocked)
        {
            string completeMission = LocaleManager.GetString("complete_mission");
            mFightDesc.Text = completeMission;
            mFightDesc.ForceUpdate = false;
        }
        else if (battle.ParentMission.CurrentMissionData.MissionType == eMissionType.StoryMission || battle.ParentMission.CurrentMissionData.MissionType == eMissionType.FightingPit)
        {
            mFightDesc.Text = LocaleManager.GetString(battle.BattleData.Description);
            mFightDesc.ForceUpdate = false;
        }
        else if (battle.ParentMission.CurrentMissionData.MissionType == eMissionType.ContractFight)
        {
            mFightDesc.Text = LocaleManager.GetString("contractfight1desc");
            mFightDesc.ForceUpdate = false;
        }
        else if (battle.ParentMission.CurrentMissionData.MissionType == eMissionType.GenericMission)
        {
            mFightDesc.Text = LocaleManager.GetString("sword_for_hire_desc");
            mFightDesc.ForceUpdate = false;
        }

        // SetBattleDetail runs before SetReward, so SetReward's writes to the reward rows are the
        // last ones for non-pit missions.
        if (!battle.IsLocked)
        {
            SetBattleDetail(battle.ParentMission, battle);
            mRewardRoot.SetActive(true);

            if (battle.ParentMission.CurrentMissionData.MissionType != eMissionType.FightingPit)
            {
                SetReward(battle);
            }
        }
    }

    /// <summary>
    /// Fills the reward area from the battle's reward. Soft currency is shown only when positive
    /// and otherwise keeps its previous text. Hard currency toggles its whole row. A reward hero
    /// name shows that hero's icon and name; without one the hero row is hidden and cleared.
    /// </summary>
    public void SetReward(Battle battle)
    {
        //SetReward
        HdReward reward = battle.BattleData.Reward;

        int sc = reward.SoftCurrency;
        int hc = reward.HardCurrency;

        //Set Battle Reward
        
        mFPScore.Text = string.Empty;
        mFPScore.ForceUpdate = false;

        mSCRoot.SetActive(true);
        mRewardTitle.Text = LocaleManager.GetString("winnerPrizeLabel");
        mRewardTitle.ForceUpdate = false;

        
        // Contract fights show the soft-currency reward of the next stage from the contract-fight
        // manager instead of the battle's own value.
        if (battle.ParentMission.CurrentMissionData.MissionType == eMissionType.ContractFight)
        {
            sc = Singleton<HdContractFightEventDataManager>.Instance.GetNextStageRewardSC();
        }

        if (sc > 0)
        {
            mSCRewardData.Text = HdUtils.GetStringForCostAmount(sc);
            mSCRewardData.ForceUpdate = false;
        }

        if (hc > 0)
        {
            mHCRoot.SetActive(true);
            mHCRewardData.Text = HdUtils.GetStringForCostAmount(hc);
            mHCRewardData.ForceUpdate = false;
        }
        else
        {
            mHCRoot.SetActive(false);
        }

        // The hero name is an id passed to the hero data manager; its DisplayName is then
        // localized for the label.
        if (!string.IsNullOrEmpty(reward.HeroName))
        {
            mUnlockedHeroRoot.SetActive(true);

            HeroData heroData = Singleton<HdHeroDataManager>.Instance.GetDataById(reward.HeroName);

            HeroItemUI heroItemUI = mUnlockedHeroRoot.GetComponentInChildren<HeroItemUI>();
            if (heroItemUI != null)
            {
                heroItemUI.HeroData = heroData;
            }
            
            mUnlockedHeroName.Text = LocaleManager.GetString(heroData.DisplayName);
            mUnlockedHeroName.ForceUpdate = false;
        }
        else
        {
            mUnlockedHeroRoot.SetActive(false);
            mUnlockedHeroName.Text = string.Empty;
            mUnlockedHeroName.ForceUpdate = false;
        }
    }

    /// <summary>
    /// Fills the battle rows for the mission: team title, battle count, energy cost, and the team
    /// or cash-out area, chosen by mission type. It first clears any download/lock text so the rows
    /// are not covered by it.
    /// </summary>
    public void SetBattleDetail(Mission mission, Battle battle)
    {
        HideDownloadLaborText();

        mEnergyPanel.SetActive(true);
        mBattleCountPanel.SetActive(true);

        // The count and energy labels are found by child name under the story battle root; if
        // either is missing its row is skipped.
        GameObject battleCountRoot = HdGameObjectUtils.FindChildRecursively(mStoryBattleRoot, "Data");
        GameObject battleEnergyRoot = HdGameObjectUtils.FindChildRecursively(mStoryBattleRoot, "EnergyData");

        mRecommendedTeamTitle.Text = LocaleManager.GetString("recommended_team");
        mRecommendedTeamTitle.ForceUpdate = false;

        // The title switches from "recommended" to "required" only when the first constraint has a
        // hero rule whose condition is Required; later constraints are not checked.
        Rule constraintsRequired = null;
        
        if (battle.BattleData.ConstraintData.Count > 0)
        {
            constraintsRequired = battle.BattleData.ConstraintData[0];
            if (constraintsRequired != null)
            {
                Rule heroRule = constraintsRequired.GetRule(RuleProperty.Hero);
                if (heroRule != null && heroRule.ConditionType == Condition.Required)
                {
                    mRecommendedTeamTitle.Text = LocaleManager.GetString("required_team");
                    mRecommendedTeamTitle.ForceUpdate = false;
                }
            }
        }

        if (battleCountRoot != null)
        {
            UISysFontLabel battleCountLabel = battleCountRoot.GetComponent<UISysFontLabel>();
            if (battleCountLabel != null)
            {
                // Story count is the next battle number out of the total, clamped to the total.
                // With 3 of 5 done it shows 4 and 5; with all 5 done, 6 is clamped to 5.
                if (mission.CurrentMissionData.MissionType == eMissionType.StoryMission)
                {
                    int completedBattle = mission.GetNumberOfBattlesCompleted() + 1;
                    
                    int totalBattle = mission.GetNumberOfBattles();
                    
                    if (completedBattle > totalBattle)
                    {
                        completedBattle = totalBattle;
                    }
                    battleCountLabel.Text = string.Format(LocaleManager.GetString("mission_data"), completedBattle, totalBattle);
                }

                // For generic missions with a selected hero, the count uses that hero's own total
                // and completed battles from the current labour's selected mission; without one it
                // falls back to the mission-wide counts. The same +1 and clamp apply.
                if (mission.CurrentMissionData.MissionType == eMissionType.GenericMission)
                {
                    string heroName = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().SelectedHeroName;
                    
                    int totalBattle;
                    int completedBattle;
                    
                    if (!string.IsNullOrEmpty(heroName))
                    {
                        totalBattle = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().GetTotalBattleCountForHero(heroName);
                        completedBattle = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().GetCompletedBattleCountForHero(heroName) + 1;
                    }
                    else
                    {
                        completedBattle = mission.GetNumberOfBattlesCompleted() + 1;
                        totalBattle = mission.GetNumberOfBattles();
                    }
                    
                    if (completedBattle > totalBattle)
                    {
                        completedBattle = totalBattle;
                    }
                    
                    battleCountLabel.Text = string.Format(LocaleManager.GetString("mission_data"), completedBattle, totalBattle);

                }
                
                // Fighting pits show the best streak of the current pit in the count row, and
                // contract fights show the current stage plus one.
                if (mission.CurrentMissionData.MissionType == eMissionType.FightingPit)
                {
                    battleCountLabel.Text = string.Format("{0}", Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().BestStreakFinish);
                }

                if (mission.CurrentMissionData.MissionType == eMissionType.ContractFight)
                {
                    battleCountLabel.Text = string.Format("{0}", Singleton<HdContractFightEventDataManager>.Instance.CurrentStage() + 1);
                }

                battleCountLabel.ForceUpdate = false;
            }
        }

        // Energy shown is the energy manager's requirement for the mission type; types not listed
        // leave the label unchanged.
        if (battleEnergyRoot != null)
        {
            UISysFontLabel energyLabel = battleEnergyRoot.GetComponent<UISysFontLabel>();
            if (energyLabel != null)
            {
                if (mission.CurrentMissionData.MissionType == eMissionType.StoryMission)
                {
                    energyLabel.Text = string.Format("{0}", HdEnergyManager.GetEnergyRequirementForMissionType(eMissionType.StoryMission));
                }

                if (mission.CurrentMissionData.MissionType == eMissionType.GenericMission)
                {
                    energyLabel.Text = string.Format("{0}", HdEnergyManager.GetEnergyRequirementForMissionType(eMissionType.GenericMission));
                }

                if (mission.CurrentMissionData.MissionType == eMissionType.FightingPit)
                {
                    energyLabel.Text = string.Format("{0}", HdEnergyManager.GetEnergyRequirementForMissionType(eMissionType.FightingPit));
                }

                if (mission.CurrentMissionData.MissionType == eMissionType.ContractFight)
                {
                    energyLabel.Text = string.Format("{0}", HdEnergyManager.GetEnergyRequirementForMissionType(eMissionType.ContractFight));
                }

                energyLabel.ForceUpdate = false;
            }
        }

        // Story missions always show the team; generic missions show it only when the battle has
        // constraints, and otherwise use the cash-out area for the sword-for-hire text.
        if (mission.CurrentMissionData.MissionType == eMissionType.StoryMission)
        {
            mRecommendedTeam.SetActive(true);
            mPitCashOutInfo.SetActive(false);

            CreateRequiredTeam(battle.BattleData);
            mStoryBattleTitle.Text = LocaleManager.GetString("story_mission");
            mStoryBattleTitle.ForceUpdate = false;
        }
        else if (mission.CurrentMissionData.MissionType == eMissionType.GenericMission)
        {
            if(battle.BattleData.ConstraintData.Count == 0)
            {
                mRecommendedTeamTitle.Text = string.Empty;
                mRecommendedTeamTitle.ForceUpdate = false;
                mRecommendedTeam.SetActive(false);
                mPitCashOutInfo.SetActive(true);

                mCashOutTitle.Text = LocaleManager.GetString("title_sword_for_hire");
                mCashOutTitle.ForceUpdate = false;
                
                mCashOutData.Text = LocaleManager.GetString("text_sword_for_hire");
                mCashOutData.ForceUpdate = false;
            }
            else
            {
                mRecommendedTeam.SetActive(true);
                mPitCashOutInfo.SetActive(false);
                CreateRequiredTeam(battle.BattleData);            
            }

            mStoryBattleTitle.Text = LocaleManager.GetString("champions_quest");
            mStoryBattleTitle.ForceUpdate = false;
        }
        else if (mission.CurrentMissionData.MissionType == eMissionType.FightingPit)
        {
            // Fighting pits hide the currency and hero reward rows and use the reward title and
            // score label for the player's best score, or a prompt when the high score is 0 or
            // below.
            mRecommendedTeam.SetActive(false);
            mSCRoot.SetActive(false);
            mHCRoot.SetActive(false);
            mUnlockedHeroRoot.SetActive(false);

            mRewardTitle.Text = LocaleManager.GetString("your_best_score");
            mRewardTitle.ForceUpdate = false;

            int highScore = Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().ScoreData.HighScore;
            if (highScore > 0)
            {
                mFPScore.Text = HdUtils.GetStringForCostAmount(highScore); 
            }
            else
            {
                mFPScore.Text = LocaleManager.GetString("win_a_fp_battle"); 
            }
            mFPScore.ForceUpdate = false;

            mPitCashOutInfo.SetActive(true);
        
            mCashOutTitle.Text = LocaleManager.GetString("caution");
            mCashOutTitle.ForceUpdate = false;
            mCashOutData.Text = LocaleManager.GetString("caution_text");
            mCashOutData.ForceUpdate = false;

            mStoryBattleTitle.Text = LocaleManager.GetString("fighting_pit");
            mStoryBattleTitle.ForceUpdate = false;
        }
        else if (mission.CurrentMissionData.MissionType == eMissionType.ContractFight)
        {
            // Contract fights hide both the team and cash-out areas.
            mRecommendedTeam.SetActive(false);
            mPitCashOutInfo.SetActive(false);

            mStoryBattleTitle.Text = LocaleManager.GetString("sword_for_hire");
            mStoryBattleTitle.ForceUpdate = false;
        }
    }  

    /// <summary>
    /// Hides every slot, then shows slot j for each constraint j, so mTeamButtons needs at least as
    /// many entries as the battle has constraints. A slot whose constraint has no hero rule is
    /// shown but its hero display is not changed.
    /// </summary>
    public void CreateRequiredTeam(BattleData battleData)
    {
        HideAllRecommendedItems();

        for (int j = 0; j < battleData.ConstraintData.Count; ++j)
        {
            mTeamButtons[j].SetActive(true);

            Rule heroRule = battleData.ConstraintData[j].GetRule(RuleProperty.Hero);
            if (heroRule != null)
            {
                HeroItemUI heroItemUI = mTeamButtons[j].GetComponentInChildren<HeroItemUI>();
                if (heroItemUI != null)
                {
                    heroItemUI.HeroData = Singleton<HdHeroDataManager>.Instance.GetDataById(heroRule.TargetData);
                    heroItemUI.SetHeroInfo();
                    heroItemUI.SetRuleStatus(heroRule);
                }
            }
        }
    }
	
    public void HideAllRecommendedItems()
    {
    	for (int j = 0; j < mTeamButtons.Count; ++j)
 		{
			mTeamButtons[j].SetActive(false);
		}
    }

    public void ChangeChapterName(string chapterName)
    {
    }
    
    /// <summary>
    /// Write-only switch for the button named "HeroSelection": sets its enabled flag and restyles
    /// its "Background" and "Lable" children. Enabled gives an outlined light label; disabled gives
    /// a grey label without outline. The background alpha is 1 in both cases.
    /// </summary>
    public bool EnableHeroSelectionButton
    {
        set
        {
            UIImageButton button = null;

            // The button is found by GameObject name in mAllButtons; the first match wins.
            foreach (UIImageButton b in mAllButtons)
            {
                if (b.gameObject.name == "HeroSelection")
                {
                    button = b.GetComponent<UIImageButton>();
                    break;
                }
            }

            if (button != null)
            {
                button.isEnabled = value;
            }
            if (value)
            {
                button.transform.Find("Background").GetComponent<UISprite>().alpha = 1.0f;
                UISysFontLabel lab = button.transform.Find("Lable").GetComponent<UISysFontLabel>();
                lab.alpha = 1.0f;
                lab.IsOutline = true;
                lab.color = new Color(0.91764706f, 0.89411765f, 0.7647059f, 1.0f);
            }
            else
            {
                Transform bgSprite = button.transform.Find("Background");
                if (bgSprite != null)
                {
                    UISprite sprite = bgSprite.GetComponent<UISprite>();
                    if (sprite != null)
                    {
                        sprite.alpha = 1.0f;
                    }
                }
                Transform label = button.transform.Find("Lable");
                if (label != null)
                {
                    UISysFontLabel lab = label.GetComponent<UISysFontLabel>();
                    if (lab != null)
                    {
                        lab.IsOutline = false;
                        lab.color = new Color(0.63921569f, 0.63921569f, 0.63921569f, 1.0f);
                    }
                }
            }
		}
	}
	
    /// <summary>
    /// Destroys the hint popup if one exists and clears the reference, so ShowHints creates a new
    /// one next time.
    /// </summary>
    public void DestroyHint()
    {
        if (mHintsObject != null)
        {
            Destroy(mHintsObject);
            mHintsObject = null;
        }
    }
    
    /// <summary>
    /// Both this and SetStatusOfChampionQuestRoot act on the item at ShowingLabourIndex only; other
    /// items are left as they are.
    /// </summary>
    public void SetStatusOfDottedLine(bool status)
    {
        MovableLabourItemUI labourItemUI = mAllMovableObjects[mController.ShowingLabourIndex].GetComponent<MovableLabourItemUI>();
        if(labourItemUI != null)
        {
            labourItemUI.SetStatusOfDottedLine(status);
        }
    }

    public void SetStatusOfChampionQuestRoot(bool status)
    {
        MovableLabourItemUI labourItemUI = mAllMovableObjects[mController.ShowingLabourIndex].GetComponent<MovableLabourItemUI>();
        if (labourItemUI != null)
        {
            labourItemUI.SetStatusOfChampionQuestRoot(status);
        }
    }

    /// <summary>
    /// Linear search by GameObject name; returns the first match, or null when no button has that
    /// name.
    /// </summary>
    public UIImageButton GetButton(string name)
    {
        for (int i = 0; i < mAllButtons.Count; ++i)
        {
            if (mAllButtons[i].gameObject.name == name)
            {
                return mAllButtons[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Clears both download/lock lines without resetting ForceUpdate, unlike HideRightPanel.
    /// </summary>
    public void HideDownloadLaborText()
    {
       mLockLaborTextOnTop.Text = string.Empty;
       mLockLaborTextOnBottom.Text = string.Empty;
    }

    /// <summary>
    /// Clears every row of the right panel: reward, battle details, team slots, cash-out text and
    /// download text. SetNextLabour calls it before showing a new labour, and ShowDownloadLaborText
    /// calls it before writing its own lines.
    /// </summary>
    public void HideRightPanel()
    {
        // hero
        mHCRoot.SetActive(false);
        mSCRoot.SetActive(false);
        mUnlockedHeroRoot.SetActive(false);
        mRewardTitle.Text = string.Empty;
        mRewardTitle.ForceUpdate = false;

        // battle
        mEnergyPanel.SetActive(false);
        mBattleCountPanel.SetActive(false);
        mFightDesc.Text = string.Empty;
        mFightDesc.ForceUpdate = false;
        mRecommendedTeamTitle.Text = string.Empty;
        mRecommendedTeamTitle.ForceUpdate = false;
        HideAllRecommendedItems();
        mCashOutTitle.Text = string.Empty;
        mCashOutTitle.ForceUpdate = false;
        mCashOutData.Text = string.Empty; 
        mCashOutData.ForceUpdate = false;
        mStoryBattleTitle.Text = string.Empty;
        mStoryBattleTitle.ForceUpdate = false;
        
        //download leabour
        mLockLaborTextOnTop.Text = string.Empty;
        mLockLaborTextOnBottom.Text = string.Empty;
        mLockLaborTextOnTop.ForceUpdate = false;
        mLockLaborTextOnBottom.ForceUpdate = false;
    }
    
    /// <summary>
    /// Replaces the right panel with a message: nothing for coming soon, a download prompt for a
    /// bundle not yet downloaded, or a lock message otherwise. Coming soon wins over downloading.
    /// The coming-soon and locked cases hide the "HeroSelection" and "DownloadLabor" buttons; the
    /// downloading case leaves them as they are.
    /// </summary>
    public void ShowDownloadLaborText(bool isDownloading, bool isComingSoon = false)
    {
       // The panel is cleared first so only the message remains; the cash-out area is then turned
       // on to hold it.
       HideRightPanel();
        
       mPitCashOutInfo.SetActive(true);
        
       if (isComingSoon)
        {
            mLockLaborTextOnTop.Text = string.Empty;
            mLockLaborTextOnBottom.Text = string.Empty;
      
            GetButton("HeroSelection").gameObject.SetActive(false);
            GetButton("DownloadLabor").gameObject.SetActive(false); 
        }
        else if (isDownloading)
        {
            mLockLaborTextOnTop.Text = LocaleManager.GetString("download_labor_text");
            mLockLaborTextOnBottom.Text = LocaleManager.GetString("labor_is_not_downloaded");
        }
        else
        {
            mLockLaborTextOnTop.Text = LocaleManager.GetString("lock_labor_text");
            mLockLaborTextOnBottom.Text = LocaleManager.GetString("labor_is_not_unlocked");

            GetButton("HeroSelection").gameObject.SetActive(false);
            GetButton("DownloadLabor").gameObject.SetActive(false);
        }

        mLockLaborTextOnTop.ForceUpdate = false;
        mLockLaborTextOnBottom.ForceUpdate = false;
    }

    /// <summary>
    /// Does nothing when no button is named "MoreGamesButton".
    /// </summary>
    public void SetStateForMoreGameButtons(bool active)
    {
        UIImageButton button = GetButton("MoreGamesButton");
        if (button != null)
        {
            button.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Last hint slot index; same field ShowHints reads to toggle the hint.
    /// </summary>
    public int PreviousId
    {
        get
        {
            return mPreviousHeroId;
        }
        set
        {
            mPreviousHeroId = value;
        }
    }
    
    /// <summary>
    /// The item battle buttons anchor to; SwapLabour and MoveBackCurrentLabourLayout replace it
    /// when the shown labour changes.
    /// </summary>
    public GameObject CurrentLabourBattleAnchorPoint
    {
        get
        {
            return mCurrentLabourBattleButtonAnchorPoint;
        }
        set
        {
            mCurrentLabourBattleButtonAnchorPoint = value;
        }
    }

    /// <summary>
    /// Reads the MovableLabourItemUI on the current anchor or its children each time it is
    /// accessed.
    /// </summary>
    public MovableLabourItemUI CurrentLabourBattleAnchorPointScript
    {
        get
        {
            return mCurrentLabourBattleButtonAnchorPoint.GetComponentInChildren<MovableLabourItemUI>();
        }
    }

    /// <summary>
    /// Per-frame swipe state machine. While the button is held, the shown item follows the pointer
    /// until the drag distance in one direction passes mTargetDelta, which starts a switch. On
    /// release it eases the item back. The switch animation and the ease-back then run each frame
    /// until their flags clear. Pointer x past the right edge zone cancels the drag.
    /// </summary>
    private void SwapLabour()
    {
        // Mouse button 0 also reports a single touch on mobile in Unity, so this covers touch
        // drags.
        bool mouseDown = Input.GetMouseButton(0);
        
        //Workaround for allowing AMO button press
        if(Input.mousePosition.x  > Screen.width - 349 * Singleton<HdNGui>.Instance.ScaleFactor)
        {
            mLastMousePoint = Input.mousePosition;
            mCurrentLabourInitialPosition = 0.0f;
            MoveBackCurrentLabourLayout();     
            return;
        }
        
        // After a drag is released and no animation is running, hides every item except the shown
        // one once, then clears the interaction flag.
        if(mUserInteracted && !mouseDown && !mCurrentLabourResetting && !mCurrentLabourSetting)
        {
            for (int i = 0; i < mAllMovableObjects.Count; ++i)
            {
                if (i != mController.ShowingLabourIndex)
                {
                    if(mAllMovableObjects[i].activeSelf)
                    {
                         mAllMovableObjects[i].SetActive(false);
                    }
                }
            }
            
            mUserInteracted = false;
        }
        
        // A drag is only tracked when no switch or ease-back is animating, so presses during an
        // animation are ignored.
        if (mouseDown && !mCurrentLabourResetting && !mCurrentLabourSetting)
        {
            // On the first pressed frame the last point is reset to the press point, so the first
            // delta is zero.
            if (!mFirstTimeClicked)
            {
                mFirstTimeClicked = true;
                mLastMousePoint = Input.mousePosition;
            }
            
            mUserInteracted = true;

            Vector2 lastMousePosition = Input.mousePosition;
            // Positive delta means the pointer moved right. A zero delta gives 0/0 = NaN in the
            // sign tests below, so neither branch runs and the item does not move that frame.
            mDelta = lastMousePosition.x - mLastMousePoint.x;
            // The absolute value is accumulated so the total grows in either direction; the
            // direction checks below reset it when the direction flips.
            mTotalDelta += Mathf.Abs(mDelta);
            mIsMouseClicked = true;
            mCurrentLabourResetting = false;
            
            // Marks a drag toward the end of the list: right on the first labour or left on the
            // last item. Such a drag never switches, it only moves the shown item.
            bool isOut = false;
            
            // mDelta / |mDelta| is the drag direction as +1 or -1.
            if ((mDelta / Mathf.Abs(mDelta)) > 0.0f && mController.ShowingLabourIndex == 0)
            {
                isOut = true;    
            }
            else if ((mDelta / Mathf.Abs(mDelta)) < 0.0f && mController.ShowingLabourIndex == mAllMovableObjects.Count - 1)
            {
                isOut = true;    
            }
            
            // Right drag: a reversed direction restarts the total, and once it passes mTargetDelta
            // the previous labour is chosen (index -1, clamped at 0). Below the threshold the
            // shown item just follows the pointer.
            if ((mDelta / Mathf.Abs(mDelta)) > 0.0f) 
            {
                if(mPrevDirection == 0.0f)
                {
                    mPrevDirection = (mDelta / Mathf.Abs(mDelta));
                }
                else
                {
                    // A change of direction restarts the total, so moving back and forth does not
                    // add up to a switch.
                    if(mPrevDirection != (mDelta / Mathf.Abs(mDelta)))
                    {
                        mTotalDelta = 0.0f;
                        mPrevDirection = (mDelta / Mathf.Abs(mDelta));
                    }
                }
               
                
                if (mTotalDelta > mTargetDelta && !isOut)
                {
                    mCurrentLabourSetting = true;
                    
                    // The previous index is clamped at 0, although isOut already blocks this case
                    // at index 0.
                    int labourIndex = mController.ShowingLabourIndex - 1;

                    if (labourIndex < 0)
                    {
                        labourIndex = 0;
                    }
                    
                    mCurrentLabourBattleButtonAnchorPoint = mAllMovableObjects[labourIndex];
                    
                    mCurrentLabourBattleButtonAnchorPoint.SetActive(true);
                    
                    SetNextLabour(-1);
                    mIsMouseClicked = false;
                }
                else
                {
                    MoveCurrentLabourLayout();
                }
            }
            else if ((mDelta / Mathf.Abs(mDelta)) < 0.0f)
            {
                // Left drag mirrors the right one: the next labour, with the index clamped to the
                // last item.
                if(mPrevDirection == 0.0f)
                {
                    mPrevDirection = (mDelta / Mathf.Abs(mDelta));
                }
                else
                {
                    if(mPrevDirection != (mDelta / Mathf.Abs(mDelta)))
                    {
                        mTotalDelta = 0.0f;
                        mPrevDirection = (mDelta / Mathf.Abs(mDelta));
                    }
                }
                
                // Example: at index 2 of 5 items, leftward deltas of -60 and -50 give a total of
                // 110, so the next frame goes to SetNextLabour(1) and starts sliding toward index
                // 3.
                if (mTotalDelta > mTargetDelta && !isOut)
                {
                    mCurrentLabourSetting = true;
                    
                    int labourIndex = mController.ShowingLabourIndex + 1;
                    
                    if(labourIndex >= mAllMovableObjects.Count)
                    {
                        labourIndex = mAllMovableObjects.Count - 1;
                    }
                    
                    mCurrentLabourBattleButtonAnchorPoint = mAllMovableObjects[labourIndex];
                    
                    mCurrentLabourBattleButtonAnchorPoint.SetActive(true);
                    
                    SetNextLabour(1);
                    mIsMouseClicked = false;
                }
                else
                {
                    MoveCurrentLabourLayout();
                }
            }
            // Stores this frame's pointer as the base for the next delta.
            mLastMousePoint = lastMousePosition;
        }
        else if (mIsMouseClicked && !mCurrentLabourSetting && !mCurrentLabourSetting)
        {
            // First frame after release without a switch: starts the ease-back and clears the drag
            // counters so the next press begins a fresh drag.
            if (!mCurrentLabourResetting)
            {
                mCurrentLabourResetting = true;
            }
            // This delta from the parent's x is not used by the ease-back, which works from the
            // shown item's own position.
            mDelta = mCurrentLabourInitialPosition - mMovableObjectParent.gameObject.transform.localPosition.x;
            mIsMouseClicked = false;
            mTotalDelta = 0.0f;
            mFirstTimeClicked = false;
        }

        // While a switch animates, the items keep sliding toward their targets;
        // MoveNextCurrentLabourLayout clears the flag when it arrives.
        if (mCurrentLabourSetting)
        {
            MoveNextCurrentLabourLayout();
            mIsMouseClicked = false;
            mTotalDelta = 0.0f;
        }
        
        // The ease-back always returns the shown item to x = 0.
        if (mCurrentLabourResetting)
        {
            mCurrentLabourInitialPosition = 0.0f;
            MoveBackCurrentLabourLayout();
        }

        // Stores the pointer at the end of every frame, including when nothing is pressed, so a
        // new press does not see a jump.
        mLastMousePoint = Input.mousePosition;
    }
    
    /// <summary>
    /// Moves to the neighbouring labour in the direction given (-1 previous, +1 next). It clears
    /// the panel and hint and asks the controller to show that labour. It then sets the base-camp
    /// button and the right-panel message for the newly shown index, and the target x of each item.
    /// ShowingLabourIndex is read only after the controller call.
    /// </summary>
    private void SetNextLabour(int direction)
    {
        DestroyHint();

        mDelta = 0.0f;
        mTotalDelta = 0.0f;

        HideRightPanel();

        // Everything below reads ShowingLabourIndex again, after this call.
        mController.ShowNextMisson(direction);
   
        // The base-camp ("HeroScreen") button is shown on the first labour, and on later ones only
        // when the previous labour is completed.
        if(mController.ShowingLabourIndex > 0)
        {
            Labour previousLabour = Main.Instance.playerProfile.LabourManager.AllLabours[mController.ShowingLabourIndex - 1];
            if (previousLabour != null)
            {
                 // hide base camp button
                UIImageButton baseCampButton = GetButton("HeroScreen");
                if (baseCampButton != null)
                {
                    baseCampButton.gameObject.SetActive(previousLabour.IsLabourCompleted());
                }
            }
        }
        else
        {
            // show base camp on mission 1
            UIImageButton baseCampButton = GetButton("HeroScreen");
            if (baseCampButton != null)
            {
                baseCampButton.gameObject.SetActive(true);
            }
        }
       
        // Only the shown index is set up; other items keep their state here and are hidden by
        // MoveNextCurrentLabourLayout.
        for (int i = 0; i < mAllMovableObjects.Count; ++i)
        {
            if (i == mController.ShowingLabourIndex)
            {
                mAllMovableObjects[i].SetActive(true);
                
                MovableLabourItemUI labourItemUI = mAllMovableObjects[i].GetComponentInChildren<MovableLabourItemUI>();

                LabourManager lManager = Main.Instance.playerProfile.LabourManager;

                // An index past the last labour is the extra item, which shows the coming-soon
                // message.
                if (mController.ShowingLabourIndex < lManager.AllLabours.Count)
                {
                    Labour nextLabour = lManager.AllLabours[mController.ShowingLabourIndex];
                    // For a bundle not yet downloaded, the download prompt appears only if the
                    // previous labour's bundle has finished downloading (or there is none).
                    // Otherwise the download text is cleared.
                    if (nextLabour.BundleDownloadedState == Labour.eDownloadState.NotStarted ||
                        nextLabour.BundleDownloadedState == Labour.eDownloadState.Downloading)
                    {
                        
                        if(labourItemUI != null)
                        { 
                              labourItemUI.SetStatusOfDottedLine(false);
                              labourItemUI.SetStatusOfChampionQuestRoot(false);
                              Labour prevLabour = null;
                              
                              if (mController.ShowingLabourIndex > 0)
                              {
                                prevLabour = Main.Instance.playerProfile.LabourManager.AllLabours[mController.ShowingLabourIndex - 1];
                              }
                            
                               
                              // With no previous labour (first index) the download prompt is
                              // shown.
                              if (prevLabour != null)
                              {
                                  if (prevLabour.BundleDownloadedState != Labour.eDownloadState.Completed)
                                  {
                                      HideDownloadLaborText();
                                  }
                                  else
                                  {
                                      ShowDownloadLaborText(true);
                                  }
                              }
                              else
                              {
                                  ShowDownloadLaborText(true);
                              }
                        }   
                    }
                    else 
                    {
                        // For a downloaded labour after the first, the lock message appears when
                        // the previous labour is not completed; otherwise the panel stays as
                        // HideRightPanel left it.
                        if(labourItemUI != null && mController.ShowingLabourIndex > 0) 
                        {
                            Labour prevLabour = Main.Instance.playerProfile.LabourManager.AllLabours[mController.ShowingLabourIndex - 1];
                            labourItemUI.SetStatusOfDottedLine(false);
                                 
                            if (!prevLabour.IsLabourCompleted())
                            {
                                // Prev labour is not completed
                                ShowDownloadLaborText(false);
                                
                            }
                        }
                    }
                }
                else
                {
                    // Missing downloaded package
                   if(labourItemUI != null)
                   {   
                       labourItemUI.SetStatusOfDottedLine(false);
                       labourItemUI.SetStatusOfChampionQuestRoot(false); 
                       ShowDownloadLaborText(false, true);
                   }
                }
            }   
            // Reset the Labour info, once swapped            
            ShowLabourInfo();

            // Targets are 600 units apart around the shown item. With ShowingLabourIndex 3, item 2
            // targets -600 and item 4 targets +600. Init spaces items 1000 units apart.
            mTargetPositionArray[i] = (i - mController.ShowingLabourIndex) * 600.0f;
        }
    }

    /// <summary>
    /// One frame of the switch animation. Each item more than 250 units from its target moves
    /// toward it at 4000 units per second. As soon as any one item is within 250 units, all items
    /// snap to their targets and the switch flags clear. Items other than the shown one are
    /// deactivated every frame, so only the shown item is visible while sliding.
    /// </summary>
    private void MoveNextCurrentLabourLayout()
    {
        bool destinationReached = false;
        
        for(int i = 0; i < mAllMovableObjects.Count; ++i)
        {
            float mAllMovableObjectsPosition = mAllMovableObjects[i].transform.localPosition.x;

            // Within 250 units counts as arrived; the snap below covers the remaining distance.
            if(Mathf.Abs(mAllMovableObjectsPosition - mTargetPositionArray[i]) > 250.0f)
            {
                Vector3 pos = mAllMovableObjects[i].transform.localPosition;                
                // The sign of the target-minus-position gives the step direction: +1 toward a
                // larger x, -1 toward a smaller.
                float direction = (mTargetPositionArray[i] - mAllMovableObjectsPosition) / Mathf.Abs(mTargetPositionArray[i] - mAllMovableObjectsPosition);

                // The step scales with frame time: at 60 fps (deltaTime about 0.0167) each frame
                // moves about 67 units.
                pos.x += direction * 4000.0f * Time.deltaTime;
                mAllMovableObjects[i].transform.localPosition = pos;
            }
            else
            {
                // Any single arrived item ends the animation for all items in the snap below.
                destinationReached = true;
            }

            if (i != mController.ShowingLabourIndex)
            {
                mAllMovableObjects[i].SetActive(false);
            }
        }
        
        if (destinationReached)
        {
            mCurrentLabourSetting = false;
            mCurrentLabourResetting = false;
            
            // Snapping every item to its exact target gives the next switch clean starting
            // positions.
            for(int i = 0; i < mAllMovableObjects.Count; ++i)
            {                
                Vector3 pos = mAllMovableObjects[i].transform.localPosition;  
                pos.x = mTargetPositionArray[i];
                mAllMovableObjects[i].transform.localPosition = pos;
                
                if (i != mController.ShowingLabourIndex)
                {
                    mAllMovableObjects[i].SetActive(false);
                }
            }
            
            // Clearing the direction and first-click flags means the next drag starts fresh.
            mPrevDirection = 0.0f;
            mFirstTimeClicked = false;
        }
    }

    /// <summary>
    /// One frame of the ease-back for the shown item toward mCurrentLabourInitialPosition. When it
    /// is within 10 units, it snaps there, the animation flags clear, and the item becomes the
    /// active anchor again.
    /// </summary>
    private void MoveBackCurrentLabourLayout()
    {
        float currentPosition = mAllMovableObjects[mController.ShowingLabourIndex].transform.localPosition.x;
        
        // The sign of the offset from the start position; subtracting it below moves the item back
        // toward that position. When the offset is 0 this ratio is NaN, but the 10-unit check then
        // takes the snap branch.
        float direction = (currentPosition - mCurrentLabourInitialPosition) / Mathf.Abs(currentPosition - mCurrentLabourInitialPosition);
        
        if (Mathf.Abs(currentPosition - mCurrentLabourInitialPosition) > 10.0f)
        {
            Vector3 pos = mAllMovableObjects[mController.ShowingLabourIndex].transform.localPosition;
            // The speed is 20 units per second; at 60 fps that is about 0.33 units per frame.
            pos.x -= direction * 20.0f * Time.deltaTime;
            mAllMovableObjects[mController.ShowingLabourIndex].transform.localPosition = pos;
        }
        else
        {
            Vector3 pos = mAllMovableObjects[mController.ShowingLabourIndex].transform.localPosition;
            pos.x = mCurrentLabourInitialPosition;
            mAllMovableObjects[mController.ShowingLabourIndex].transform.localPosition = pos;
            mCurrentLabourResetting = false;
            mCurrentLabourSetting = false;
            mCurrentLabourBattleButtonAnchorPoint = mAllMovableObjects[mController.ShowingLabourIndex];
            mCurrentLabourBattleButtonAnchorPoint.SetActive(true);
            mFirstTimeClicked = false;
        }
    }

    /// <summary>
    /// Makes the shown item follow the pointer by this frame's mDelta and hides any other item left
    /// active.
    /// </summary>
    private void MoveCurrentLabourLayout()
    {
        Vector3 pos = mAllMovableObjects[mController.ShowingLabourIndex].transform.localPosition;
        pos.x += mDelta;
        mAllMovableObjects[mController.ShowingLabourIndex].transform.localPosition = pos;

        for (int i = 0; i < mAllMovableObjects.Count; ++i)
        {
            if (i != mController.ShowingLabourIndex)
            {
                if (mAllMovableObjects[i].activeSelf)
                {
                    mAllMovableObjects[i].SetActive(false);
                }
            }
        }
    }
    
    /// <summary>
    /// Single handler for every panel, slot and hint button. userData is the button's object name,
    /// or the slot index for team slots. The click sound plays before the switch, so it also plays
    /// for keys with no case.
    /// </summary>
    private void ProcessButton(UIImageButton button, string userData)
    {
        Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();

        // Keys that match no case do nothing besides the click sound.
        switch (userData)
        {
            case "HeroSelection":
	            HdDebug.Log(" Hero Selection BUtton Pressed ");

                FrontEndWorldMap frontEndWorldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
                // With the tutorial set to skip hero selection, the UI stack is torn down and the
                // cut-scene/combat coroutine starts on Main. Otherwise the route depends on the
                // selected mission's type: story opens the story panel, generic goes to the
                // controller's sword-for-hire step, and anything else goes to team selection.
                if (Singleton<TutorialManager>.Instance.IsEnabled && Singleton<TutorialManager>.Instance.SkipHeroSelction)
                {
                    frontEndWorldMap.WorldMapUIManager.DestroyStack();
                    Main.Instance.LoadedSceneData.SetStateOfEnvironment(true);

                    Main.Instance.StartCoroutine(Main.Instance.CheckForCutSceneAndStartCombat());
                }
                else if (Main.Instance.playerProfile.LabourManager.AllLabours[mController.ShowingLabourIndex].GetSelectedMission().CurrentMissionData.MissionType == eMissionType.StoryMission)
                {
                    frontEndWorldMap.WorldMapUIManager.SetVisibilityOfTOS(false);
                    frontEndWorldMap.WorldMapUIManager.InitializeStoryMissionPanel(mController.ShowingLabourIndex);
                }
                else if (Main.Instance.playerProfile.LabourManager.AllLabours[mController.ShowingLabourIndex].GetSelectedMission().CurrentMissionData.MissionType == eMissionType.GenericMission)
                {
                    mController.ProcessNextButtonForSFH();
                }
                else
                {
                    GoAndSetDefaultHeroesInTeamSelectionPage();
                }
                DestroyHint();
                break;

            case "MoreGamesButton":
	            Zenmetor.Plugins.AInAppPurchase.Marketplace.LaunchGetMoreGames();
	            AnalyticsEvents.EnteredMoreGames();
                break;
                
            case "ChallengeButton":
                if(Main.Instance.playerProfile.ChallengeSystem.CurrentChallengeSet.Count > 0)
                {
                    FrontEndWorldMap gameMode = Main.Instance.CurrentGameMode as FrontEndWorldMap;
                    if(gameMode != null)
                    {
                        gameMode.WorldMapUIManager.InitializeChallengePanel();
                    }
                }
                else
                {
                    ShowPopUp();
                }
                DestroyHint();
                break;
            case "DownloadLabor":
            {
                mController.PackageDownloadUI.OnDownloadPressed();
                break;
            }
            case "UpgradeHero":
                UpgradeHero();
                DestroyHint();
                break;

            case "HeroScreen":
                FrontEndWorldMap gameMode2 = Main.Instance.CurrentGameMode as FrontEndWorldMap;
                Main.Instance.LoadedSceneData.SetStateOfEnvironment(true);
                gameMode2.LoadAllHeroStoreScreen();        
                break;

            case "TeamHerc":
                HdUtils.GoToTeamHercPage();
	            break;

            // Team-slot keys from Awake. int.Parse is safe on these three literal keys.
            case "0":
            case "1":
            case "2":
                int id = int.Parse(userData);
                ShowHints(id);
                break;
        }
    }    
    
    /// <summary>
    /// Shown when the challenge button is pressed with an empty challenge set; OK only closes the
    /// popup.
    /// </summary>
    private void ShowPopUp()
    {
        PopUpTwoButton popUp = Main.Instance.PopUpUIManager.InitializePopUpOkButton();
        popUp.SetTitle(LocaleManager.GetString("TextFeedbackQuest"));
        string line = LocaleManager.GetString("no_challenge");
        popUp.SetUserText(line);
        popUp.SetDelegates(OnOkButtonPressed, null, null, null);
    }

    /// <summary>
    /// Shared OK handler that only destroys the top popup.
    /// </summary>
    private void OnOkButtonPressed(object userData)
    {
        Main.Instance.PopUpUIManager.DestroyTOS();
    }

    /// <summary>
    /// Closes the popup before starting combat.
    /// </summary>
    void OnGoToBattlePressed(object userData)
    {
        Main.Instance.PopUpUIManager.DestroyTOS();
        StartCombat();
    }

    void OnGoToTeamSelectionPressed(object userData)
    {
        Main.Instance.PopUpUIManager.DestroyTOS();
        GoAndSetDefaultHeroesInTeamSelectionPage();    
    }
    
    /// <summary>
    /// Prepares the player's team and then opens hero selection. For story and generic missions the
    /// heroes named by the current battle's hero rules are stacked as the team. When at least one
    /// is found, the screen loads for choosing; otherwise it starts the battle, per the comment
    /// below. Non-story missions also preselect one unlocked hero.
    /// </summary>
    void GoAndSetDefaultHeroesInTeamSelectionPage()
    {
		FrontEndWorldMap frontEndWorldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;

        List<string> requiredHeroes = new List<string>();
        
        // Hero targets are collected only for story and generic missions; other types always take
        // the unstack-only path.
        if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentMissionData.MissionType == eMissionType.StoryMission ||
            Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentMissionData.MissionType == eMissionType.GenericMission)
        {
            for (int i = 0; i < Main.Instance.playerProfile.LabourManager.CurrentBattleData.ConstraintData.Count; ++i)
            {
                Rule heroRule = Main.Instance.playerProfile.LabourManager.CurrentBattleData.ConstraintData[i].GetRule(RuleProperty.Hero);
                if (heroRule != null)
                {
                    requiredHeroes.Add(heroRule.TargetData);
                }
            }
        }

        // Players are unstacked in both branches, so any earlier stacking is cleared before the
        // required heroes are stacked again.
        bool cleanup = requiredHeroes.Count > 0;
        if (cleanup)
        {
            Main.Instance.playerProfile.PlayerManager.UnstackPlayersIfStacked();
            Main.Instance.playerProfile.PlayerManager.StackCurrentPlayers(requiredHeroes);
        }
        else
        {
            Main.Instance.playerProfile.PlayerManager.UnstackPlayersIfStacked();
        }

        // During the hero-selection drag tutorial, the preselected hero is forced to the
        // tutorial's hero; otherwise an empty id is passed.
        if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentMissionData.MissionType != eMissionType.StoryMission)
        {
            if (Singleton<TutorialManager>.Instance.IsEnabled &&
                (Singleton<TutorialManager>.Instance.CurrentTutorial.Data.Name == "Hero_Selection_Drag_Tutorial"))
            {
                Main.Instance.playerProfile.PlayerManager.SelectOneUnlockedHero("hero_tydeus");
            }
            else
            {
                Main.Instance.playerProfile.PlayerManager.SelectOneUnlockedHero(string.Empty);
            }
        }

        // Load team selection only if user is required to select at least one hero. Otherwise, it just starts a battle
        frontEndWorldMap.LoadHeroSelectionScreen(!cleanup);
    }

    /// <summary>
    /// Opens the store and jumps to the screen for mUpgradeProperty, which ShowHints set. It keeps
    /// its last value, or its default if no hint has set it.
    /// </summary>
    void UpgradeHero()
    {
        FrontEndWorldMap frontEndWorldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
        if (frontEndWorldMap != null)
        {   
            PlayerStoreUI storeUI = frontEndWorldMap.GotoStorePanel();
            // GotoStorePanel returns the store UI, which is used right away to switch screens.
            storeUI.GotoScreenByProperty(mUpgradeProperty);
        }
    }

    /// <summary>
    /// Handles a tap on team slot id. A constraint with no hero rule just clears the hint. A hero
    /// the player has not unlocked gets an unlock popup. When the constraint is already met for
    /// both Required and Recommended, the store opens. Otherwise the hint popup is shown at the
    /// slot with the rule's text, or removed when the same slot is tapped again.
    /// </summary>
    void ShowHints(int id)
    {
        // Set to true only when the rule's hero is unlocked; the other paths return before it is
        // read.
        bool teamNotMet = false;

        // id indexes the current battle's constraints, so it must be below their count.
        Rule heroRule = Main.Instance.playerProfile.LabourManager.CurrentBattleData.ConstraintData[id].GetRule(RuleProperty.Hero);

        if (heroRule != null)
        {
            PlayerInfoData playerData = Main.Instance.playerProfile.PlayerManager.GetUnlockedPlayerById(heroRule.TargetData);

            // The unlocked hero becomes the player selected in menus, which the store panel opened
            // below can use.
            if (playerData != null)
            {
                Main.Instance.playerProfile.PlayerManager.PlayerSelectedInMenu = playerData;
                teamNotMet = true;
            }
            else
            {
                // A locked hero stops here with an unlock-first popup; no hint is shown.
                PopUpTwoButton popUp = Main.Instance.PopUpUIManager.InitializePopUpUnlockHero();
                popUp.SetTitle(string.Empty);
                string line = LocaleManager.GetString("unlock_hero_first");
                popUp.SetUserText(line);
                popUp.SetDelegates(OnOkButtonPressed, null, null, null);
                return;
            }
        }
        else
        {
            // Slots whose constraint names no hero only clear the hint.
            DestroyHint();
            return;
        }

        // Both condition checks must pass. Every path that reaches here has an unlocked hero, so
        // teamNotMet is true and the store panel opens.
        if (Main.Instance.playerProfile.LabourManager.CurrentBattleData.ConstraintData[id].IsValid(Condition.Required, true, false) &&
            Main.Instance.playerProfile.LabourManager.CurrentBattleData.ConstraintData[id].IsValid(Condition.Recommended, true, false))
        {
            DestroyHint();
            if (teamNotMet)
            {
                FrontEndWorldMap frontEndWorldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
                if (frontEndWorldMap != null)
                {
                    frontEndWorldMap.GotoStorePanel();
                }
            }
            return;
        }

        // Tapping the same slot again while its hint exists goes to the else branch and destroys
        // it, so repeated taps toggle the hint.
        if (mPreviousHeroId != id || mHintsObject == null)
        {
            // The hint prefab is loaded from Resources and parented next to the slot pivot only on
            // first use; later taps just move it.
            if (mHintsObject == null)
            {
                mHintsObject = Instantiate(Resources.Load("Core/Prefabs/WorldMapScene/PlayerHint")) as GameObject;
                mHintsObject.transform.parent = mPivots[id].transform.parent;
                mHintsObject.transform.localScale = Vector3.one;
            }
            Vector3 position = mPivots[id].transform.localPosition;
            // The hint sits 5 units toward negative z from the pivot.
            position.z -= 5.0f;
            mHintsObject.transform.localPosition = position;
            UIImageButton button = mHintsObject.GetComponentInChildren<UIImageButton>();
            // The hint's own button goes through ProcessButton keyed by its object name.
            button.SetOnReleased(ProcessButton, button.gameObject.name);

            string line = heroRule.GetText(0,0,0,0);

            // mUpgradeProperty becomes the property of the first child rule that fails Required or
            // Recommended. With no children it becomes None. If children exist but all pass, it
            // keeps its previous value.
            if (heroRule.FirstChild != null)
            {
                Rule rule = heroRule.FirstChild;
                while (rule != null)
                {
                    if (!rule.IsValid(Condition.Required, false, false) || !rule.IsValid(Condition.Recommended, false, false))
                    {
                        mUpgradeProperty = rule.PropertyType;
                        break;
                    }

                    rule = rule.NextSibling;
                }
            }
            else
            {
                mUpgradeProperty = RuleProperty.None;
            }

            GameObject infoObj = HdGameObjectUtils.FindChildRecursively(mHintsObject, "info");
            if (infoObj != null)
            {
                UISysFontLabel infoLine = infoObj.GetComponentInChildren<UISysFontLabel>();
                infoLine.Text = line;
                infoLine.ForceUpdate = false;
            }
        }
        else
        {
            DestroyHint();
        }

        // Recorded on every path that reaches here, including the toggle-off, so the next tap on
        // another slot reopens the hint there.
        mPreviousHeroId = id;
    }

    /// <summary>
    /// Clears the multiplayer flag, tears down the world-map UI stack, advances the labour manager
    /// to its next group, and loads the fight scene named by the current battle. The order matters
    /// because the scene name is read after the progression call.
    /// </summary>
    void StartCombat()
    {
        Main.Instance.IsLastMapAMultiplayerEvent = false;

        FrontEndWorldMap frontEndWorldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
        frontEndWorldMap.WorldMapUIManager.DestroyStack();
               
        Main.Instance.playerProfile.LabourManager.ProgressNextGroup();
        Main.Instance.CreateFightScene(Main.Instance.playerProfile.LabourManager.CurrentBattleData.SceneName);
    }
    
    /// <summary>
    /// Sets the back and bank handlers each time the panel is enabled.
    /// </summary>
    private void InitUITopBar()
    {
        Main.Instance.UITopBar.Visible = true;
        Main.Instance.UITopBar.SetBackButtonDelegate(ProcessBackButton);
        Main.Instance.UITopBar.SetBankButtonDelegate(ProcessBankButton);
    }
    
    /// <summary>
    /// Updates the header for the shown labour. The index label is 1-based (index 2 shows "3"), and
    /// the navigation dots follow. For labours past the last unlocked one, it clears the
    /// description and disables hero selection. For the extra item past the last labour, it clears
    /// the title and stops.
    /// </summary>
    private void ShowLabourInfo()
    {
        int labourToShow = mController.ShowingLabourIndex + 1;

        mLabourIndex.Text = labourToShow.ToString();
        mLabourIndex.ForceUpdate = false;
        
        UpdateMissionDots();

        // This check uses a greater-than, so the last unlocked labour itself stays selectable.
        if (mController.ShowingLabourIndex > Main.Instance.playerProfile.LabourManager.LastUnlockedLabourIndex)
        {
            mFightDesc.Text = string.Empty;
            EnableHeroSelectionButton = false;
        }
        
        // The extra item has no Labour, so returning here avoids indexing past AllLabours.
        if (mController.ShowingLabourIndex >= Main.Instance.playerProfile.LabourManager.AllLabours.Count)
        {
            mLabourDescription.Text = string.Empty;
            return;
        }
        
        mLabourDescription.Text = LocaleManager.GetString(Main.Instance.playerProfile.LabourManager.AllLabours[mController.ShowingLabourIndex].LabourPackageData.LabourId).ToUpper();
        mLabourDescription.ForceUpdate = false;
    }

    /// <summary>
    /// Back from the map: closes an open player store, clears the controller's hero buttons, turns
    /// the 3D environment back on, destroys the top of the world-map UI stack, and switches to the
    /// front-end camera and main screen.
    /// </summary>
    private void ProcessBackButton(UIImageButton button, string userData)
    {
        FrontEndWorldMap frontEndWorldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
        
        if (frontEndWorldMap.CurrentScreen == FrontEndWorldMap.eScreen.PlayerStore)
        {
            PlayerStoreUI playerStoreUI = FindObjectOfType(typeof(PlayerStoreUI)) as PlayerStoreUI;
            if (playerStoreUI != null)
            {
                playerStoreUI.Destroy();
            }
        }

        if (mController != null)
        {
            mController.ClearAllHeroButtons();
        }

        Main.Instance.LoadedSceneData.SetStateOfEnvironment(true);
        frontEndWorldMap.WorldMapUIManager.DestroyTOS();
        frontEndWorldMap.SetToFrontEndCamera();
        frontEndWorldMap.CurrentScreen = FrontEndWorldMap.eScreen.Main;
    }

    /// <summary>
    /// Opens the store on its bank page after hiding the top of the world-map UI stack.
    /// </summary>
    private void ProcessBankButton(UIImageButton button, string userData)
    {
        Main.Instance.IsLastMapAMultiplayerEvent = false;

        FrontEndWorldMap frontEndWorldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
        frontEndWorldMap.WorldMapUIManager.SetVisibilityOfTOS(false);
        frontEndWorldMap.WorldMapUIManager.InitializeStorePanel(UIState.BANK);
    }

    /// <summary>
    /// Confirms the hero-unlock popup from Init. The unlocked hero is read into a local before
    /// UnlockedPlayerData is cleared, because its ObjectId is still needed to pick the cut scene.
    /// Heroes with no matching case get no cut scene.
    /// </summary>
    void OnYesButtonPressed(object userData)
    {
        PlayerInfoData unlockedlayerData = Main.Instance.playerProfile.PlayerManager.UnlockedPlayerData;
        Main.Instance.playerProfile.PlayerManager.AddPlayerToSelectList(unlockedlayerData, false);
        Main.Instance.playerProfile.PlayerManager.IsNewPlayerUnlocked = false;
        Main.Instance.playerProfile.PlayerManager.UnlockedPlayerData = null;
        Main.Instance.PopUpUIManager.DestroyTOS();

        string cutSceneName = string.Empty;
        // Maps the unlocked hero id to its unlock epilogue cut scene; other ids leave the name
        // empty and no cut scene is shown.
        switch (unlockedlayerData.ObjectId)
        {
            case "hero_tydeus":
                cutSceneName = "tydeus_unlock_epilogue";
                break;

            case "hero_amphiaraos": 
                cutSceneName = "amphiaraus_unlock_epilogue";
                break;

            case "hero_atalanta":
                cutSceneName = "atalanta_unlock_epilogue";
                break;

            case "hero_autolycus":
                cutSceneName = "autolycus_unlock_epilogue";
                break;

            case "hero_rhesus":
                cutSceneName = "rhesus_unlock_epilogue";
                break;

            default:
                break;
        }

        if (!string.IsNullOrEmpty(cutSceneName))
        {
	        HdDebug.Log(" Showing CutScene from LoadWorldMapMenu " + cutSceneName);
            Main.Instance.CutSceneUI.ShowCutScene(cutSceneName, true);
        } 
    }

    /// <summary>
    /// Only the first button with the given name is toggled.
    /// </summary>
    private void SetStateOfButton(string name, bool state)
    {
        for (int i = 0; i < mAllButtons.Count; ++i)
        {
            if (mAllButtons[i].gameObject.name == name)
            {
                mAllButtons[i].gameObject.SetActive(state);
                break;
            }
        }
    }
    
    /// <summary>
    /// Creates one navigation dot per labour plus one for the extra item, spaced 30 units apart and
    /// centred on the dot anchor.
    /// </summary>
    private void SetUpMissionDots()
    {
        mMissionDotSprites = new List<UISprite>();
        
        // The +1 matches the extra movable item, so dot indices line up with ShowingLabourIndex.
        int totalNumberOfLabour = Main.Instance.playerProfile.LabourManager.AllLabours.Count + 1; 
        
        float yPosition = 0.0f;

        for (int i = 0; i < totalNumberOfLabour; ++i)
        {
            GameObject sprite = Instantiate(HdResources.Load("Core/Prefabs/Misc/SimpleSprite", null)) as GameObject;
            Utils.SetParent(sprite.transform, mDotAnchorPoint.transform);
            // Integer division centres the row. With 5 dots, 5/2 = 2 gives x = -60, -30, 0, 30,
            // 60.
            float xPosition = ((i - (totalNumberOfLabour / 2)) * 30.0f);
            
            // An even count needs a half-step shift to stay centred. With 4 dots, (i - 2) * 30 +
            // 15 gives -45, -15, 15, 45.
            if(totalNumberOfLabour % 2 == 0)
            {
                xPosition += 15.0f;
            }
            
            mMissionDotSprites.Add(sprite.GetComponent<UISprite>());
            sprite.transform.localPosition = new Vector3(xPosition, yPosition, -2.0f);
        }
    }
    
    /// <summary>
    /// Builds the dots on first use, then gives the dot at ShowingLabourIndex the selected sprite
    /// and every other dot the normal one.
    /// </summary>
    private void UpdateMissionDots()
    {
        if (mMissionDotSprites == null)
        {
            SetUpMissionDots();
        }
        
        if (mMissionDotSprites.Count > 0)
        {
            for (int i = 0; i < mMissionDotSprites.Count; ++i)
            {
                if (i == mController.ShowingLabourIndex)
                {
                    mMissionDotSprites[i].spriteName = "icon_navigation_s";
                }
                else
                {
                    mMissionDotSprites[i].spriteName = "icon_navigation_n";
                }
            }
        }
    }
}
