/*
 * Runs the world-map battle-selection screen for the labour at mShowingLabourIndex. Depending on
 * that labour, it shows one of four things: a coming-soon placeholder, a package download prompt,
 * a download progress bar, or spawned mission buttons plus a row of hero buttons for the generic
 * mission. Init chooses the starting index, initialises the panel, then builds the view.
 * ShowNextMisson and the three LabourManager events all rebuild through RecreateBattles, which
 * destroys every spawned object before building again. Taps come back through ProcessButtonData
 * for mission buttons and ProcessButton for hero buttons; both store the selected mission in
 * LabourManager and update glow, selection and the hero-selection button. Destroy must be called
 * to drop the event subscriptions made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A plain object, not a component; its lifetime runs from the constructor, which subscribes to
/// LabourManager events, to Destroy, which unsubscribes them.
/// </summary>
public class HdWorldMapController
{
    #region Members

    private WorldMapPanelUI mWorldMapPanelUI;
    /// <summary>
    /// Battle chosen by the last mission-button tap, taken from the mission's last open battle;
    /// Init and Destroy reset it to null.
    /// </summary>
    private Battle mSelectedBattle;
    /// <summary>
    /// Button that was last selected, either a mission button or a hero button. ProcessButtonData
    /// ignores a tap on this same button and uses it to clear the old selection.
    /// </summary>
    private UIImageButton mPreviousButton;
    /// <summary>
    /// Mission buttons spawned by CreateBattleButton, each tagged with its mission type name. It is
    /// created in Init, so Init must run before any rebuild, and DestroyAllBattles empties it.
    /// </summary>
    private List<ButtonObject> mAllBattleButtons;
    private PackageDownload_GUI mPackageDownloadUI;
    /// <summary>
    /// Progress bar root. ShowDownloadProgress creates it once and reuses it while it exists;
    /// DestroyAllBattles destroys it.
    /// </summary>
    private GameObject mDownloadInfoUI;
    private GameObject mComingSoonImage;
    private GameObject mComingSoonText;
    private UISlider mDownloadSlider;
    private UISysFontLabel mDownloadInfoLabel;
    private UISysFontLabel mDownloadInfoTitle;
    /// <summary>
    /// Index into LabourManager.AllLabours of the labour on screen. It may equal AllLabours.Count,
    /// which stands for the coming-soon slot after the last labour.
    /// </summary>
    private int mShowingLabourIndex;
    private GameObject mMissionLockScreen;
    /// <summary>
    /// Hero index that mPreviousButton belonged to when a hero was last selected; it is compared
    /// with mPlayerIndex to decide whether the old glow must be cleared.
    /// </summary>
    private int mHeroIndex;
    private int mLaborIndex;
    /// <summary>
    /// Index into both mUnlockedPlayers and mAllHeroButtons. The two lists are built in the same
    /// order, so one index addresses a hero's data and its button together.
    /// </summary>
    private int mPlayerIndex;
    private string mStoryBattlePrefab = "Core/Prefabs/WorldMapScene/StoryBattleObject";
    private string mGenericBattlePrefab = "Core/Prefabs/WorldMapScene/SFHHeroObject";
    private string mFightingPitPrefab = "Core/Prefabs/WorldMapScene/FightingPitObject";
    private string mContractFightPrefab = "Core/Prefabs/WorldMapScene/ContractHuntObject";

    /// <summary>
    /// Hero data for the generic mission's heroes, in the order the mission lists their ids.
    /// CreateSFHBattleButtons rebuilds it on each pass.
    /// </summary>
    private List<HeroData> mUnlockedPlayers;
    private List<GameObject> mAllHeroButtons;
    #endregion

    #region Initialize

    public HdWorldMapController()
    {
        mWorldMapPanelUI = null;
        mSelectedBattle = null;
        // The three event subscriptions are paired one-for-one with the removals in Destroy. The
        // delegates hold this instance, so skipping Destroy leaves RecreateBattles firing on later
        // labour events.
        Main.Instance.playerProfile.LabourManager.onBattleReset += RecreateBattles;
        Main.Instance.playerProfile.LabourManager.onLabourChages += RecreateBattles;
        Main.Instance.playerProfile.LabourManager.onAllBattlesUnlocked += RecreateBattles;
        mPlayerIndex = 0;
        mUnlockedPlayers = new List<HeroData>();
        mAllHeroButtons = new List<GameObject>();
    }

    public void Init(GameObject worldMapPanelObject)
    {
        // A fresh list on every Init, so buttons tracked by an earlier screen are forgotten rather
        // than destroyed here.
        mAllBattleButtons = new List<ButtonObject>();
        mSelectedBattle = null;
        mPreviousButton = null;
        mWorldMapPanelUI = worldMapPanelObject.GetComponent<WorldMapPanelUI>();
        // The view opens on the most recently unlocked labour.
        mShowingLabourIndex = Main.Instance.playerProfile.LabourManager.LastUnlockedLabourIndex;
        // When the chronos popup opens, the view steps back one labour so the completed labour
        // stays visible behind it. The clamp stops the index going below zero; for example, 0
        // becomes -1 and is clamped back to 0.
        if(ShowChronosPopup())
        {
            mShowingLabourIndex--;
            mShowingLabourIndex = Mathf.Clamp(mShowingLabourIndex, 0, mShowingLabourIndex);
        }

        // For selecting the mission
        if (Singleton<TutorialManager>.Instance.IsEnabled && !Singleton<TutorialManager>.Instance.IsCompleted)
        {
            LabourManager lm = Main.Instance.playerProfile.LabourManager;
            lm.SetSelectedMission(mShowingLabourIndex, Singleton<TutorialManager>.Instance.CurrentTutorial.Data.MissionType);
        }
        // The panel must be initialised before ShowMissionInfoUI, because building the view uses
        // the panel's anchor points and named buttons.
        mWorldMapPanelUI.Init(this);
        ShowMissionInfoUI();
    }

    /// <summary>
    /// Plays the intro cutscene of the last unlocked labour at most once. It only plays after the
    /// tutorial is complete (or when ignoreTutorial is set) and only once the labour's bundle has
    /// finished downloading.
    /// </summary>
    public void ShowIntroCutScene(bool ignoreTutorial = false)
    {
        Labour newLabour = Main.Instance.playerProfile.LabourManager.LastUnlockedLabour;
        if (newLabour != null)
        {
            if (Singleton<TutorialManager>.Instance.IsCompleted || ignoreTutorial)
            {
                if (!newLabour.IsIntroCutSceneShown && newLabour.BundleDownloadedState == Labour.eDownloadState.Completed)
                {
                    // The cutscene is the intro cutscene attached to the story mission's last open
                    // battle.
                    CutSceneData cutSceneData = newLabour.GetMissionOfType(eMissionType.StoryMission).GetLastOpenBattleData().GetCutSceneByType(CutSceneData.CutSceneType.Intro);
                    if (cutSceneData != null)
                    {
                        HdDebug.Log(" Showing CutScene from ShowIntroCutScene " + cutSceneData.SequenceId);
                        Main.Instance.CutSceneUI.ShowCutScene(cutSceneData.SequenceId,true);
                        // The shown flag is set and saved only when a cutscene exists. If there is
                        // none, each later call checks again.
                        newLabour.IsIntroCutSceneShown = true;
                        Main.Instance.playerProfile.Save();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the chronos popup and returns true when the current labour is completed, a next labour
    /// exists and that labour's popup has not yet been marked shown.
    /// </summary>
    private bool ShowChronosPopup()
    {
        LabourManager lm = Main.Instance.playerProfile.LabourManager;
        if (lm.CurrentLabour.IsLabourCompleted() && lm.NextLabour != null && !lm.NextLabour.IsChronosPopupShown)
        {
            PopUpTwoButton newPopUp2 = Main.Instance.PopUpUIManager.InitializeChronosPopup();
            newPopUp2.SetUserText(LocaleManager.GetString("swipe_to_next_labour"));
            // The shown flag is only set in DestroyChronosPopup, so until that delegate runs, each
            // Init opens the popup again.
            newPopUp2.SetDelegates(DestroyChronosPopup, null, null, null);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Popup callback; userData is not read. It closes the popup, marks the next labour's popup as
    /// shown and saves the profile so the popup is not repeated.
    /// </summary>
    public void DestroyChronosPopup(object userData)
    {
        Main.Instance.PopUpUIManager.DestroyTOS();
        Main.Instance.playerProfile.LabourManager.NextLabour.IsChronosPopupShown = true;
        Main.Instance.playerProfile.Save();
    }
    #endregion
    #region Misssions

    public int ShowingLabourIndex { get { return mShowingLabourIndex; } }

    /// <summary>
    /// Chooses what to display for mShowingLabourIndex: the coming-soon slot, a download prompt, a
    /// progress bar, or battle buttons once the bundle is complete.
    /// </summary>
    private void ShowMissionInfoUI()
    {

        LabourManager lm = Main.Instance.playerProfile.LabourManager;

        // Index equal to the labour count is the slot after the last labour, which ShowNextMisson
        // can reach; nothing else is built for it.
        if (mShowingLabourIndex == lm.AllLabours.Count)
        {
            mWorldMapPanelUI.ShowDownloadLaborText(false, true);
            SetStatusOfChampionQuestRoot(false);
            ShowComingSoon();
            this.WorldMapPanelUI.EnableHeroSelectionButton = false;
            return;
        }

        Labour currentLabour = lm.AllLabours[mShowingLabourIndex];
        // NotStarted shows the download prompt and Downloading shows the progress bar; in both
        // cases hero selection and the achievement node are off.
        if (currentLabour.BundleDownloadedState == Labour.eDownloadState.NotStarted)
        {
            ShowPackageDownloadScreen(currentLabour);
            this.WorldMapPanelUI.EnableHeroSelectionButton = false;
            mWorldMapPanelUI.SetStatusOfAchievementNode(false);
        }
        else if (currentLabour.BundleDownloadedState == Labour.eDownloadState.Downloading)
        {
            mWorldMapPanelUI.SetStatusOfDottedLine(false);
            ShowDownloadProgress(currentLabour);
            mWorldMapPanelUI.EnableHeroSelectionButton = false;
            mWorldMapPanelUI.SetStatusOfAchievementNode(false);
        }

        // This is a separate check rather than another else branch, so only a Completed bundle
        // gets battle buttons. The achievement node is turned on here only for labours up to the
        // last unlocked one.
        if (currentLabour.BundleDownloadedState == Labour.eDownloadState.Completed)
        {
            CreateLabourBattleButtons(currentLabour);
            if (mShowingLabourIndex <= lm.LastUnlockedLabourIndex)
            {
                mWorldMapPanelUI.SetStatusOfAchievementNode(true);
            }
        }
        // Reached on every path except coming soon; ShowIntroCutScene itself decides whether
        // anything plays.
        ShowIntroCutScene();
    }

    /// <summary>
    /// Builds mission buttons for a downloaded labour and decides which one starts selected. It
    /// also adds the lock overlay when the previous labour is unfinished.
    /// </summary>
    private void CreateLabourBattleButtons(Labour currentLabour)
    {
        Labour prevLabour = null;

        // The first labour has no previous labour, so nothing in it is locked by a predecessor.
        if (mShowingLabourIndex > 0)
        {
            prevLabour = Main.Instance.playerProfile.LabourManager.AllLabours[mShowingLabourIndex - 1];
        }
        
        LabourManager lm = Main.Instance.playerProfile.LabourManager;

        Mission storyMission = currentLabour.GetMission(eMissionType.StoryMission);
        Mission genericMission = currentLabour.GetMission(eMissionType.GenericMission);
        Mission fightingPitMission = currentLabour.GetMission(eMissionType.FightingPit);
        Mission contractFight = currentLabour.GetMission(eMissionType.ContractFight);

        bool isSelected = false;
       
        // The current fighting pit and contract fight are set before any button is built from
        // these missions.
        if(fightingPitMission != null)
        {
            fightingPitMission.SetCurrentFightingPit();
        }
        
        if(contractFight != null)
        {
            contractFight.SetCurrentContractFight();
        }

        // The mission type stored as selected for this labour is compared with each mission below
        // to decide whether its button starts selected.
        eMissionType selectedMission = lm.AllLabours[mShowingLabourIndex].GetSelectedMission().CurrentMissionData.MissionType;
        // Only labours up to the last unlocked one get mission buttons; later labours get only the
        // button toggles and lock overlay further down.
        if (mShowingLabourIndex <= lm.LastUnlockedLabourIndex)
        {
            // The story button appears only once enough generic battles are completed in the first
            // labour, AllLabours[0], whichever labour is shown. For example, a setting of 3 needs
            // 3 completed generic battles there.
            int minNoOfHeroesToUnlock = Main.Instance.Settings.GetInt("NoOfGenericMissionReqToUnlockStory").Value;
            bool result = (lm.AllLabours[0].GetMissionOfType(eMissionType.GenericMission).GetNumberOfBattlesCompleted() >= minNoOfHeroesToUnlock);
            if (result)
            {
                isSelected = (selectedMission == eMissionType.StoryMission);
                // A story mission whose battle index has passed its last battle is finished, so it
                // never starts selected.
                if(storyMission.CurrentBattleIndex >= storyMission.AllBattles.Count)
                {
                    isSelected = false;
                }

                CreateMissionButton(storyMission, prevLabour, isSelected);
                isSelected = false;
                // When the story mission is finished but the generic mission is not, the generic
                // button is forced to start selected.
                if (storyMission.CurrentBattleIndex >= storyMission.AllBattles.Count && genericMission.CurrentBattleIndex < genericMission.AllBattles.Count)
                {
                    isSelected = true;
                }

                SetStatusOfDottedLine(false);
            }
            else
            {
                // With the story mission still locked, the generic mission is the only one on
                // offer, so it starts selected.
                isSelected = true;                
                SetStatusOfDottedLine(false);
            }
            SetStatusOfChampionQuestRoot(true);
            CreateMissionButton(genericMission, prevLabour, selectedMission == eMissionType.GenericMission || isSelected);           

            isSelected = false;
            // When both the story and generic missions are finished, the selection is handed on to
            // the fighting pit and contract fight buttons.
            if (storyMission.CurrentBattleIndex >= storyMission.AllBattles.Count && genericMission.CurrentBattleIndex >= genericMission.AllBattles.Count)
            {
                isSelected = true;
            }

            // The fighting pit only appears on the last unlocked labour. It unlocks once the story
            // battle index reaches BattleIndexToUnlockFightingPit; for example, a threshold of 4
            // unlocks at CurrentBattleIndex 4. A threshold of -1 never unlocks it here.
            if (fightingPitMission != null && mShowingLabourIndex == lm.LastUnlockedLabourIndex && currentLabour != null)
            {
                if (!currentLabour.IsFightingPitUnlocked)
                {
                    MissionData missionData = currentLabour.LabourData.GetMissionData(eMissionType.StoryMission);
                    if (missionData != null && missionData.BattleIndexToUnlockFightingPit != -1)
                    {
                        // The progress check and the unlock flag go through lm.CurrentLabour
                        // rather than the currentLabour parameter.
                        Mission mission = lm.CurrentLabour.GetMissionOfType(eMissionType.StoryMission);
                        if (mission != null && mission.CurrentBattleIndex >= missionData.BattleIndexToUnlockFightingPit)
                        {
                            lm.CurrentLabour.IsFightingPitUnlocked = true;
                        }
                    }
                }

                if ( currentLabour.IsFightingPitUnlocked )
                {
                    CreateMissionButton(fightingPitMission, prevLabour, selectedMission == eMissionType.FightingPit || isSelected);
                }
            }
            // A contract fight button is built whenever this labour has that mission, with no
            // unlock step.
            if (contractFight != null)
            {
                CreateMissionButton(contractFight, prevLabour, selectedMission == eMissionType.ContractFight || isSelected);
            }
        }

        // Every downloaded labour shows HeroSelection and hides DownloadLabor, undoing what the
        // download screens set.
        mWorldMapPanelUI.GetButton("HeroSelection").gameObject.SetActive(true);
        mWorldMapPanelUI.GetButton("DownloadLabor").gameObject.SetActive(false);

        // An unfinished previous labour puts a lock overlay over this one and hides the
        // achievement node. The overlay is kept in mMissionLockScreen so DestroyAllBattles can
        // remove it.
        if (prevLabour != null)
        {
            if (!prevLabour.IsLabourCompleted())
            {
                mMissionLockScreen = GameObject.Instantiate(HdResources.Load("Core/Prefabs/WorldMapScene/MissionLock")) as GameObject;
                Utils.SetParent(mMissionLockScreen.transform, mWorldMapPanelUI.mPackageDownloadAnchorPoint.transform);
                mWorldMapPanelUI.SetStatusOfAchievementNode(false);
            }
            else
            {
                mWorldMapPanelUI.SetStatusOfAchievementNode(true);
            }
        }
        else
        {
            mWorldMapPanelUI.SetStatusOfAchievementNode(true);
        }
    }

    /// <summary>
    /// Spawns buttons for a mission, one pass per location in its data. Non-generic missions get
    /// one battle button per location. The generic mission calls CreateSFHBattleButtons on each
    /// pass, and each pass clears the hero row, so only the last pass's row remains.
    /// </summary>
    public void CreateMissionButton(Mission currentMission, Labour prevLabour, bool selected)
    {
        bool isLocked = false;
        string userData = string.Empty;

        if (currentMission != null)
        {
            for (int i = 0; i < currentMission.CurrentMissionData.AllLocationData.Count; i++)
            {
                if (prevLabour != null)
                {
                    Mission mission = prevLabour.GetMission(eMissionType.StoryMission);
                    if (mission != null)
                    {    
                        // The mission is locked while the previous labour's story mission is
                        // incomplete. Once set, |= keeps it locked for the remaining locations.
                        isLocked |= !mission.IsMissionCompleted();
                    }
                }

                // Button payload is "type,id,locked,completed", for example
                // "StoryMission,5,False,False". ProcessButtonData reads the fields by position, so
                // the id must not contain a comma. bool.ToString writes True or False, which
                // bool.Parse reads back.
                userData = string.Format("{0},{1},{2},{3}", currentMission.CurrentMissionData.MissionType.ToString(), currentMission.CurrentMissionData.Id, isLocked, currentMission.IsMissionCompleted());
                if (currentMission.CurrentMissionData.MissionType != eMissionType.GenericMission)
                {
                    CreateBattleButton(currentMission, currentMission.CurrentMissionData.AllLocationData[i], userData, currentMission.IsMissionCompleted(), isLocked, selected);
                }
                else
                {
                    CreateSFHBattleButtons(currentMission, userData, currentMission.IsMissionCompleted(), isLocked, selected);
                }
            }
        }
    }

    /// <summary>
    /// Shows the progress bar for a labour that is downloading. The bar is created once, its slider
    /// and labels are looked up again on each call, and both panel buttons are hidden.
    /// </summary>
    public void ShowDownloadProgress(Labour labour)
    {
        if (labour.BundleDownloadedState == Labour.eDownloadState.Downloading)
        {
            if (mDownloadInfoUI == null)
            {
                mDownloadInfoUI = GameObject.Instantiate(HdResources.Load("Core/Prefabs/WorldMapScene/PackageDownloadInfoBar")) as GameObject;
                Utils.SetParent(mDownloadInfoUI.transform, mWorldMapPanelUI.mPackageDownloadAnchorPoint.transform);
            }
            mDownloadSlider = mDownloadInfoUI.GetComponentInChildren<UISlider>();
            mDownloadInfoLabel = mDownloadInfoUI.transform.Find("LevelText").GetComponent<UISysFontLabel>();
            mDownloadInfoTitle = mDownloadInfoUI.transform.Find("Title").GetComponent<UISysFontLabel>();
            UpdatePackageDownloadInfo();
            mWorldMapPanelUI.GetButton("HeroSelection").gameObject.SetActive(false);
            mWorldMapPanelUI.GetButton("DownloadLabor").gameObject.SetActive(false);
        }
        else
        {
            Debug.Log("locked");
        }
    }

    /// <summary>
    /// Refreshes the progress bar from PackageDataManager. It does nothing until
    /// ShowDownloadProgress has created the bar.
    /// </summary>
    public void UpdatePackageDownloadInfo()
    {
        PackageDataManager pm = Main.Instance.PackageDataManager;
        if (mDownloadInfoUI != null)
        {
            if (!Singleton<CacheManager>.Instance.OfflineMode)
            {
                // Brings back the slider and label that the offline branch hid, so the bar
                // recovers when the connection returns.
                if (!mDownloadInfoLabel.gameObject.activeSelf)
                {
                    mDownloadSlider.gameObject.SetActive(true);
                    mDownloadInfoLabel.gameObject.SetActive(true);
                }
                mDownloadInfoTitle.Text = LocaleManager.GetString("downloadingBundlesText");
                // The slider shows downloaded size as a fraction of total size.
                mDownloadSlider.sliderValue = pm.DownloadedSizeMb / pm.TotalSizeMb;
                string filesText = string.Format(LocaleManager.GetString("download_files"), pm.DownloadedFileCount, pm.TotalFileCount);
                string sizeText = string.Format(LocaleManager.GetString("download_size"), pm.DownloadedSizeMb, pm.TotalSizeMb);
                mDownloadInfoLabel.Text = string.Format("{0} {1}", filesText, sizeText);
            }
            else
            {
                // Offline, the counts are hidden and the title reports the interrupted download
                // instead.
                mDownloadSlider.gameObject.SetActive(false);
                mDownloadInfoLabel.gameObject.SetActive(false);
                mDownloadInfoTitle.Text = LocaleManager.GetString("download_interrupt") + "\n" + LocaleManager.GetString("popupnointernetconnectiontitle");
            }

        }
    }
    #endregion
    #region ActionOnLabour

    /// <summary>
    /// Hides the download-labour text on the panel once the package has arrived.
    /// </summary>
    public void PackageIsDownloaded()
    {
        mWorldMapPanelUI.ShowDownloadLaborText(false, false);
    }

    public void SetStatusOfDottedLine(bool status)
    {
        mWorldMapPanelUI.SetStatusOfDottedLine(status);
    }

    public void SetStatusOfChampionQuestRoot(bool status)
    {
        mWorldMapPanelUI.SetStatusOfChampionQuestRoot(status);
    }

    #endregion
    #region Update and Destroy

    public void Update()
    {
    }

    public PackageDownload_GUI PackageDownloadUI
    { 
        get { return mPackageDownloadUI; }
    }
    public WorldMapPanelUI WorldMapPanelUI
    { 
        get { return mWorldMapPanelUI; }
    }
    /// <summary>
    /// Only drops references and removes the three event subscriptions; it does not destroy spawned
    /// buttons or overlays.
    /// </summary>
    public void Destroy()
    {
        mWorldMapPanelUI = null;
        mSelectedBattle = null;
        Main.Instance.playerProfile.LabourManager.onBattleReset -= RecreateBattles;
        Main.Instance.playerProfile.LabourManager.onLabourChages -= RecreateBattles;
        Main.Instance.playerProfile.LabourManager.onAllBattlesUnlocked -= RecreateBattles;
    }

    #endregion
    #region Methods

    /// <summary>
    /// Moves the view by increment labours and clamps the result to 0 through AllLabours.Count. For
    /// example, with 3 labours, 2+1 gives 3 (coming soon), and a further +1 stays at 3. The rebuild
    /// only happens on the WorldMap battle-select screen.
    /// </summary>
    public void ShowNextMisson(int increment)
    {
        mShowingLabourIndex += increment;
        if(mShowingLabourIndex > Main.Instance.playerProfile.LabourManager.AllLabours.Count)
        {
            mShowingLabourIndex = Main.Instance.playerProfile.LabourManager.AllLabours.Count;
        }
        else if(mShowingLabourIndex < 0)
        {
            mShowingLabourIndex = 0;
        }
        RecreateBattles(true);
    }

    /// <summary>
    /// Makes the hero at mPlayerIndex the only stacked player and opens hero selection. It needs
    /// mUnlockedPlayers to be filled by an earlier hero-row build.
    /// </summary>
    public void ProcessNextButtonForSFH()
    {
        FrontEndWorldMap gameMode = Main.Instance.CurrentGameMode as FrontEndWorldMap;
        if (gameMode != null)
        {
            gameMode.WorldMapUIManager.SetVisibilityOfTOS(false);
            // Players are unstacked first, so the new stack holds only the chosen hero.
            Main.Instance.playerProfile.PlayerManager.UnstackPlayersIfStacked();
            List<string> heroIds = new List<string>();
            heroIds.Add(mUnlockedPlayers[mPlayerIndex].ObjectId);
            Main.Instance.playerProfile.PlayerManager.StackCurrentPlayers(heroIds);
            gameMode.LoadHeroSelectionScreen(false);
        }
    }

    /// <summary>
    /// Removes everything a view build can spawn: overlays, the download UI, coming-soon objects,
    /// mission buttons and hero buttons.
    /// </summary>
    private void DestroyAllBattles()
    {
        if (mMissionLockScreen != null)
        {
            GameObject.Destroy(mMissionLockScreen);
        }
        if (mDownloadInfoUI != null)
        {
            GameObject.Destroy(mDownloadInfoUI);
        }
        if (mComingSoonImage != null)
        {
            GameObject.Destroy(mComingSoonImage);
        }

        if (mComingSoonText != null)
        {
            GameObject.Destroy(mComingSoonText);
        }

        if (mPackageDownloadUI != null)
        {
            GameObject.Destroy(mPackageDownloadUI.gameObject);
        }
        while (mAllBattleButtons.Count > 0)
        {
            // Each button is detached before Destroy, which Unity defers to the end of the frame.
            // This way a rebuild in the same frame does not find dying buttons still under the
            // anchor.
            mAllBattleButtons[0].ParentGameObject.transform.parent = null;
            GameObject.Destroy(mAllBattleButtons[0].ParentGameObject);
            mAllBattleButtons.RemoveAt(0);
        }
        mAllBattleButtons.Clear();
        ClearAllHeroButtons();
    }

    /// <summary>
    /// Handler for the three LabourManager events and for ShowNextMisson; the success argument is
    /// not read. A WorldMap mode is treated as a FrontEndWorldMap, and the rebuild only runs on the
    /// BattleSelect screen.
    /// </summary>
    private void RecreateBattles(bool success)
    {
        if (Main.Instance.CurrentGameMode.Mode == GameMode.eMode.WorldMap)
        {
            FrontEndWorldMap gameMode = Main.Instance.CurrentGameMode as FrontEndWorldMap;
            if (gameMode.CurrentScreen == FrontEndWorldMap.eScreen.BattleSelect)
            {
                DestroyAllBattles();
                ShowMissionInfoUI();
            }
        }
    }

    /// <summary>
    /// Resolves the generic mission's hero ids to HeroData in the order they are listed, then
    /// builds the hero row. Because the order is kept, list index i, button i and the "i" string
    /// handed to ProcessButton all refer to the same hero.
    /// </summary>
    private void CreateSFHBattleButtons(Mission currentMission, string userData, bool isCompleted, bool isLocked, bool selected)
    {
        // fill up list of players.
        mUnlockedPlayers.Clear();

        List<string> playersList = currentMission.GetTotalNumberOfHeroes();

        for (int i = 0; i < playersList.Count; ++i)
        {
            mUnlockedPlayers.Add(Singleton<HdHeroDataManager>.Instance.GetDataById(playersList[i]));
        }

        // create hero buttons here.
        CreateHeroButtons(currentMission, mUnlockedPlayers, selected);
        SetStatusOfChampionQuestRoot(true);
    }

    private void CreateHeroButtons(Mission currentMission, List<HeroData> players, bool isSelected)
    {
        // Buttons are spaced 120 apart and centred on the pivot. For 3 heroes x starts at -(2*60)
        // = -120, giving -120, 0 and 120, all at z -2.
        Vector3 xform = new Vector3(120, 0, 0);
        float x = -((players.Count - 1) * (xform.x / 2));
        Vector3 localPos = new Vector3(x, 0, -2);

        // The selection resets to the first hero, and the old row is destroyed before the new one
        // is built.
        mPlayerIndex = 0;
        ClearAllHeroButtons();

        for (int i = 0; i < players.Count; ++i)
        {
            GameObject heroRoot = GameObject.Instantiate(Resources.Load(mGenericBattlePrefab)) as GameObject;
            heroRoot.SetActive(true);
            HeroItemUI heroItem = heroRoot.GetComponent<HeroItemUI>();
            if (heroItem != null)
            {
                heroItem.HeroData = players[i];
                heroItem.DisableAllRules();
                heroItem.SetStatusOfLockIcon();
                heroItem.ExtraInfo = LocaleManager.GetString(string.Empty);
            }

            UIImageButton imageButton = heroRoot.GetComponentInChildren<UIImageButton>();
            if (imageButton != null)
            {
                imageButton.name = players[i].ObjectId;
                // The hero's list index travels as the button data; ProcessButton parses it back
                // into mPlayerIndex.
                imageButton.SetOnReleased(ProcessButton, i.ToString());
            }

            UISlider uisliderbar = heroRoot.GetComponentInChildren<UISlider>();
            float totalBattleCountForHero = currentMission.GetTotalBattleCountForHero(players[i].ObjectId);
            float completedBattleCountForHero = currentMission.GetCompletedBattleCountForHero(players[i].ObjectId);
            // The bar shows completed over total battles for this hero, for example 2 of 5 gives
            // 0.4. The tick appears only when the two counts are equal.
            uisliderbar.sliderValue = completedBattleCountForHero / totalBattleCountForHero;
            if (totalBattleCountForHero == completedBattleCountForHero)
            {
                heroItem.SetTickMarkSprite(true);
            }
            else
            {
                heroItem.SetTickMarkSprite(false);
            }

            // Hero buttons hang under the SFH pivot and are tracked in mAllHeroButtons, not
            // mAllBattleButtons.
            heroRoot.transform.parent = mWorldMapPanelUI.CurrentLabourBattleAnchorPointScript.mSFHPivot.transform;
            heroRoot.transform.localPosition = localPos;
            heroRoot.transform.localScale = Vector3.one;

            localPos += xform;

            mAllHeroButtons.Add(heroRoot);
        }

        // Player record for the hero at mPlayerIndex, which is 0 at this point. A null record is
        // treated as the hero not being unlocked.
        PlayerInfoData pData = null;

        if (mPlayerIndex >= 0 && mPlayerIndex < mUnlockedPlayers.Count)
        {
            pData = Main.Instance.playerProfile.PlayerManager.GetPlayerById(mUnlockedPlayers[mPlayerIndex].ObjectId);
        }
        else
        {
            Debug.Log("Player is unlocked or index is out of range");
        }

        // start processing the first selected button.
        if (isSelected == true)
        {
            Main.Instance.playerProfile.LabourManager.SetSelectedMission(mShowingLabourIndex,
                                                                            eMissionType.GenericMission);

            for (int i = 0; i < mUnlockedPlayers.Count; ++i)
            {
                // These counts come from CurrentLabour's selected mission, which
                // SetSelectedMission has just pointed at the generic mission.
                int totalQuestsForHero = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission()
                                                                                           .GetTotalBattleCountForHero(mUnlockedPlayers[i].ObjectId);

                int completedQuestsForHero = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission()
                                                                                                     .GetCompletedBattleCountForHero(mUnlockedPlayers[i].ObjectId);
                if (completedQuestsForHero < totalQuestsForHero)
                {
                    mPlayerIndex = i;
                    break;
                }
            }

            if (mPlayerIndex >= 0 && mPlayerIndex < mUnlockedPlayers.Count)
            {
                // Points the mission's current battle at the chosen hero, so the panel below shows
                // that hero's battle.
                Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission()
                                                                       .SetBattleAccordingToHeroName(mUnlockedPlayers[mPlayerIndex].ObjectId);
            }

            mWorldMapPanelUI.SetCurrentMissionSelected(Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentBattle);

            float totalNumOfBattlesForHero = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission()
                                                                                                    .GetTotalBattleCountForHero(mUnlockedPlayers[mPlayerIndex].ObjectId);


            float completedNumOfBattlesForHero = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission()
                                                                                                        .GetCompletedBattleCountForHero(mUnlockedPlayers[mPlayerIndex].ObjectId);

            // Hero selection is enabled only while the chosen hero has battles left and a player
            // record exists; otherwise the right panel is hidden.
            if (totalNumOfBattlesForHero != completedNumOfBattlesForHero && pData != null)
            {
                mWorldMapPanelUI.EnableHeroSelectionButton = true;
            }
            else
            {
                mWorldMapPanelUI.EnableHeroSelectionButton = false;
                mWorldMapPanelUI.HideRightPanel();
            }

            // process glow button.
            if (mAllHeroButtons[mPlayerIndex] != null)
            {
                HeroItemUI heroItem = mAllHeroButtons[mPlayerIndex].GetComponent<HeroItemUI>();
                heroItem.SetGlowSprite(true);
            }
        }

        // Whether or not the row started selected, a missing player record for the first hero
        // turns hero selection off.
        if (pData == null)
        {
            mWorldMapPanelUI.EnableHeroSelectionButton = false;
            mWorldMapPanelUI.HideRightPanel();
        }
    }

    /// <summary>
    /// Selects the hero at mPlayerIndex the way ProcessButton does, but without the unlock popup.
    /// With no player record it only disables hero selection.
    /// </summary>
    private void SetStateForNextButton(bool isSelected)
    {

        PlayerInfoData playerData = Main.Instance.playerProfile.PlayerManager.GetPlayerById(mUnlockedPlayers[mPlayerIndex].ObjectId);

        if (playerData == null)
        {
            mWorldMapPanelUI.EnableHeroSelectionButton = false;
            mWorldMapPanelUI.HideRightPanel();
        }
        else
        {
            Main.Instance.playerProfile.LabourManager.SetSelectedMission(mShowingLabourIndex, eMissionType.GenericMission);
            Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission()
                                                                   .SetBattleAccordingToHeroName(mUnlockedPlayers[mPlayerIndex].ObjectId);

            GameObject currentHero = mAllHeroButtons[mPlayerIndex];
            HeroItemUI heroUIItem = currentHero.GetComponent<HeroItemUI>();

            heroUIItem.SetGlowSprite(true);

            // The previous glow is cleared only when the selection moves to a different hero, so
            // reselecting the same hero keeps its glow.
            if (mPreviousButton != null && mHeroIndex != mPlayerIndex)
            {
                HeroItemUI previousHeroUIItem = mPreviousButton.GetComponent<HeroItemUI>();
                previousHeroUIItem.SetGlowSprite(false);
            }

            int totalBattles = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission()
                                                                                       .GetTotalBattleCountForHero(mUnlockedPlayers[mPlayerIndex].ObjectId);

            int completedBattles = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission()
                                                                                             .GetCompletedBattleCountForHero(mUnlockedPlayers[mPlayerIndex].ObjectId);


            if (completedBattles == totalBattles)
            {
                mWorldMapPanelUI.EnableHeroSelectionButton = false;
                mWorldMapPanelUI.HideRightPanel();
            }
            else
            {
                mWorldMapPanelUI.EnableHeroSelectionButton = true;
            }

            // The current hero's button and index are remembered for the next change of selection.
            mPreviousButton = currentHero.GetComponent<UIImageButton>();
            mHeroIndex = mPlayerIndex;
        }
    }
    
    /// <summary>
    /// Spawns one mission button at a location's coordinates, using the prefab that matches the
    /// mission type. It registers the button in mAllBattleButtons and, when the button starts
    /// selected, processes it at once.
    /// </summary>
    private void CreateBattleButton(Mission currentMission, LocationData data, string userData, bool isCompleted, bool isLocked, bool selected)
    {
        float xpos = data.Coordinates.x;
        float ypos = data.Coordinates.y;

        GameObject battleButton = null;
        if (currentMission.CurrentMissionData.MissionType == eMissionType.StoryMission)
        {
            battleButton = GameObject.Instantiate(HdResources.Load(mStoryBattlePrefab)) as GameObject;
        }
        if (currentMission.CurrentMissionData.MissionType == eMissionType.GenericMission)
        {
            battleButton = GameObject.Instantiate(HdResources.Load(mGenericBattlePrefab)) as GameObject;
        }
        else if (currentMission.CurrentMissionData.MissionType == eMissionType.FightingPit)
        {
            battleButton = GameObject.Instantiate(HdResources.Load(mFightingPitPrefab)) as GameObject;
        }

        if (currentMission.CurrentMissionData.MissionType == eMissionType.ContractFight)
        {
            battleButton = GameObject.Instantiate(HdResources.Load(mContractFightPrefab)) as GameObject;
        }

        ButtonObject button = new ButtonObject();
        button.ParentGameObject = battleButton;
        // The button's ID is the mission type name from the payload. Lookups by ID therefore
        // return the first button of that type.
        string[] tokens = userData.Split(',');
        button.ID = tokens[0];
        mAllBattleButtons.Add(button);

        Utils.SetParent(battleButton.transform, mWorldMapPanelUI.CurrentLabourBattleAnchorPointScript.mBattleButtonAnchorPoint.transform);

        battleButton.transform.localScale = new Vector3(1, 1, 1);
        battleButton.transform.localPosition = new Vector3(xpos, ypos, 0);
        GenericBattleButtonUI genericBattleUI;

        genericBattleUI = battleButton.GetComponentInChildren<GenericBattleButtonUI>();
        if (genericBattleUI != null)
        {
            genericBattleUI.Battle = null;
            genericBattleUI.Mission = currentMission;
            // A locked button never shows as selected, even when asked to.
            genericBattleUI.IsSelected = selected && !isLocked;
        }

        UIImageButton buttonScript = battleButton.GetComponentInChildren<UIImageButton>();
        // Locked buttons get no release handler, so tapping them does nothing.
        if (isLocked)
        {
        }
        else
        {
            buttonScript.SetOnReleased(ProcessButtonData, userData);
            buttonScript.Selected = selected;
            if (selected)
            {
                // A preselected button runs its tap logic straight away, so the panel shows its
                // battle without user input.
                ProcessButtonData(buttonScript, userData);
                mPreviousButton = buttonScript;
            }
        }
    }

    /// <summary>
    /// Returns the root of the first tracked mission button whose ID matches, or null when none
    /// does.
    /// </summary>
    private GameObject GetRootObjectOfButton(string id)
    {
        for (int i = 0; i < mAllBattleButtons.Count; i++)
        {
            if (mAllBattleButtons[i].ID == id)
            {
                return mAllBattleButtons[i].ParentGameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Handles a mission-button tap. It clears hero glows and old selections, stores the mission
    /// type as selected for the shown labour, picks its last open battle and decides whether hero
    /// selection is allowed.
    /// </summary>
    public void ProcessButtonData(UIImageButton button, string userData)
    {
        if (mPreviousButton != null && mPreviousButton == button)
        {
            return;
        }

        // Hero glows are cleared, because a mission tap replaces any hero selection.
        for (int i = 0; i < mAllHeroButtons.Count; ++i)
        {
            if (mAllHeroButtons[i] != null)
            {
                HeroItemUI heroItem = mAllHeroButtons[i].GetComponent<HeroItemUI>();
                if (heroItem != null)
                {
                    heroItem.SetGlowSprite(false);
                }
            }
        }

        string[] tokens = userData.Split(',');

        GenericBattleButtonUI genericBattleUI;
        // With an earlier selection present, every mission button is visually deselected before
        // the tapped one is marked.
        if (mPreviousButton != null)
        {
            mPreviousButton.Selected = false;
            for (int i = 0; i < mAllBattleButtons.Count; i++)
            {
                genericBattleUI = mAllBattleButtons[i].ParentGameObject.GetComponentInChildren<GenericBattleButtonUI>();
                if (genericBattleUI != null)
                {
                    genericBattleUI.IsSelected = false;
                    genericBattleUI.SetSelected(false);
                }
            }
        }
        button.Selected = true;
        mPreviousButton = button;

        GameObject selectedObject = GetRootObjectOfButton(tokens[0]);
        if (selectedObject != null)
        {
            genericBattleUI = selectedObject.GetComponentInChildren<GenericBattleButtonUI>();

            if (genericBattleUI != null)
            {
                genericBattleUI.IsSelected = true;
                genericBattleUI.SetSelected(true);
            }
        }
        // Token 2 holds the locked flag written by CreateMissionButton, and token 3 holds the
        // completed flag.
        bool isLastMission = bool.Parse(tokens[2]);
        bool isCompleted = bool.Parse(tokens[3]);

        eMissionType missionType;
        HdUtils.stringToEnum(tokens[0], out missionType);

        Main.Instance.playerProfile.LabourManager.SetSelectedMission(mShowingLabourIndex, missionType);
        Labour assignedLabour = Main.Instance.playerProfile.LabourManager.AllLabours[mShowingLabourIndex];

        Mission mission = assignedLabour.GetSelectedMission();
        if (mission.CurrentMissionData.MissionType == eMissionType.FightingPit)
        {
            mission.SetCurrentFightingPit();
        }
        
        if (mission.CurrentMissionData.MissionType == eMissionType.ContractFight)
        {
            mission.SetCurrentContractFight();
        }


        // The battle is also stored as LabourManager.CurrentBattleData, making the tapped
        // mission's last open battle the current one.
        mSelectedBattle = mission.GetLastOpenBattle();
        Main.Instance.playerProfile.LabourManager.CurrentBattleData = mSelectedBattle.BattleData;
        mWorldMapPanelUI.PreviousId = -1;
        mWorldMapPanelUI.DestroyHint();
        mWorldMapPanelUI.SetCurrentMissionSelected(mSelectedBattle);
        // Hero selection is enabled only for an unlocked, unfinished mission whose bundle is fully
        // downloaded. For example, payload "False,False" with a Completed bundle enables it.
        bool state = !isLastMission && !isCompleted && assignedLabour.BundleDownloadedState == Labour.eDownloadState.Completed;
        mWorldMapPanelUI.EnableHeroSelectionButton = state;

        if (!state)
        {
            mWorldMapPanelUI.HideRightPanel();
        }

        Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
    }

    /// <summary>
    /// Handles a hero-button tap; data is the hero's list index as text. The guard accepts an index
    /// equal to the labour count, the coming-soon slot.
    /// </summary>
    private void ProcessButton(UIImageButton button, string data)
    {
        if (mShowingLabourIndex < 0 || mShowingLabourIndex > Main.Instance.playerProfile.LabourManager.AllLabours.Count)
        {
            return;
        }

        Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
        mPlayerIndex = Int32.Parse(data);

        Main.Instance.playerProfile.LabourManager.SetSelectedMission(mShowingLabourIndex, eMissionType.GenericMission);

        // A null record means the hero is not unlocked. In that case a popup explains this, but
        // the hero is still selected and its battle shown, with hero selection disabled.
        PlayerInfoData playerData = Main.Instance.playerProfile.PlayerManager.GetPlayerById(mUnlockedPlayers[mPlayerIndex].ObjectId);

        for (int i = 0; i < mAllBattleButtons.Count; i++)
        {
            GenericBattleButtonUI genericBattleUI = mAllBattleButtons[i].ParentGameObject.GetComponentInChildren<GenericBattleButtonUI>();
            if (genericBattleUI != null)
            {
                genericBattleUI.IsSelected = false;
                genericBattleUI.SetSelected(false);
            }
        }

        for (int i = 0; i < mAllHeroButtons.Count; ++i)
        {
            if (mAllHeroButtons[i] != null)
            {
                HeroItemUI heroItem = mAllHeroButtons[i].GetComponent<HeroItemUI>();
                if (heroItem != null)
                {
                    heroItem.SetGlowSprite(false);
                }
            }
        }


        GameObject currentHero = mAllHeroButtons[mPlayerIndex];
        if (currentHero != null)
        {
            HeroItemUI heroItem = currentHero.GetComponent<HeroItemUI>();
            heroItem.SetGlowSprite(true);
        }

        if (playerData == null)
        {
            PopUpTwoButton newPopUp2 = Main.Instance.PopUpUIManager.InitializePopUpUnlockHero();
            newPopUp2.SetTitle(string.Empty);
            string str = LocaleManager.GetString("unlock_hero_first");
            newPopUp2.SetUserText(str);
            newPopUp2.SetDelegates(OnOkButtonPressed, null, null, null);
        }

        Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission()
                                                               .SetBattleAccordingToHeroName(mUnlockedPlayers[mPlayerIndex].ObjectId);

        int totalBattles = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission()
                                                                                   .GetTotalBattleCountForHero(mUnlockedPlayers[mPlayerIndex].ObjectId);

        int completedBattles = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission()
                                                                                         .GetCompletedBattleCountForHero(mUnlockedPlayers[mPlayerIndex].ObjectId);

        mWorldMapPanelUI.SetCurrentMissionSelected(Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentBattle);

        // Hero selection stays off once every battle for this hero is done, or while the hero is
        // not unlocked.
        if (completedBattles == totalBattles || playerData == null)
        {
            mWorldMapPanelUI.EnableHeroSelectionButton = false;
            mWorldMapPanelUI.HideRightPanel();
        }
        else
        {
            mWorldMapPanelUI.EnableHeroSelectionButton = true;
        }

        // Resetting PreviousId and dropping the hint happen the same way after a mission tap.
        mWorldMapPanelUI.PreviousId = -1;
        mWorldMapPanelUI.DestroyHint();

        mPreviousButton = currentHero.GetComponent<UIImageButton>();
        mHeroIndex = mPlayerIndex;
    }

    /// <summary>
    /// OK handler for the unlock-hero popup: it plays the click sound and closes the popup.
    /// </summary>
    private void OnOkButtonPressed(object userData)
    {
        Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
        Main.Instance.PopUpUIManager.DestroyTOS();
    }

    /// <summary>
    /// Fills the slot after the last labour with a coming-soon image and label. Both are kept in
    /// fields so DestroyAllBattles can remove them; the achievement node is hidden and the fighting
    /// pit score text is cleared.
    /// </summary>
    private void ShowComingSoon()
    {
        mComingSoonImage = GameObject.Instantiate(HdResources.Load("Core/Prefabs/WorldMapScene/ComingSoon")) as GameObject;
        UnityUtils.AddChildAndResetXform(mWorldMapPanelUI.mPackageDownloadAnchorPoint, mComingSoonImage);

        mComingSoonText = GameObject.Instantiate(HdResources.Load("Core/Prefabs/WorldMapScene/ComingSoonText")) as GameObject;
        UnityUtils.AddChildAndResetXform(mWorldMapPanelUI.mComingSoonTextPivot, mComingSoonText);

        UISysFontLabel fontLabel = mComingSoonText.GetComponentInChildren<UISysFontLabel>();
        fontLabel.Text = LocaleManager.GetString("coming_soon");
        mWorldMapPanelUI.SetStatusOfAchievementNode(false);
        mWorldMapPanelUI.mFPScore.Text = string.Empty;
        mWorldMapPanelUI.mFPScore.ForceUpdate = false;
    }

    /// <summary>
    /// Builds the download prompt for a labour whose bundle has not started downloading. Online,
    /// the download is offered only after the previous labour's bundle is complete, and the prompt
    /// stays locked until that labour is completed. Offline, a no-internet message appears and both
    /// buttons are hidden.
    /// </summary>
    private void ShowPackageDownloadScreen(Labour labour)
    {
        GameObject downloadPackageRoot = GameObject.Instantiate(HdResources.Load("Core/Prefabs/WorldMapScene/PackageDownload")) as GameObject;
        Utils.SetParent(downloadPackageRoot.transform, mWorldMapPanelUI.mPackageDownloadAnchorPoint.transform);

        mPackageDownloadUI = downloadPackageRoot.GetComponent<PackageDownload_GUI>();

        if (!Singleton<CacheManager>.Instance.OfflineMode)
        {
            // Reads the labour before the one shown, so this path expects mShowingLabourIndex to
            // be at least 1.
            Labour prevLabour = Main.Instance.playerProfile.LabourManager.AllLabours[mShowingLabourIndex - 1];
            if (prevLabour.BundleDownloadedState == Labour.eDownloadState.Completed)
            {
                mPackageDownloadUI.SetData(labour, mShowingLabourIndex);
                mWorldMapPanelUI.GetButton("HeroSelection").gameObject.SetActive(false);
                mWorldMapPanelUI.GetButton("DownloadLabor").gameObject.SetActive(true);
                mWorldMapPanelUI.ShowDownloadLaborText(true, false);
                if (prevLabour.IsLabourCompleted())
                {
                    mPackageDownloadUI.SetLocked(labour, false);
                }
                else
                {
                    mPackageDownloadUI.SetLocked(labour, true);
                }

                PackageDataManager pdm = Main.Instance.PackageDataManager;
                float packageSize = pdm.GetPackageSizeInMB(labour.LabourPackageData.PackageName);
                // The message shows a one-based labour number, so index 2 shows 3, along with the
                // package size in MB.
                mPackageDownloadUI.SetText(string.Format(LocaleManager.GetString("pre_download_labour"), mShowingLabourIndex + 1, packageSize));
            }
            else
            {
                mPackageDownloadUI.SetLocked(labour, true);
                mWorldMapPanelUI.GetButton("HeroSelection").gameObject.SetActive(false);
                mWorldMapPanelUI.GetButton("DownloadLabor").gameObject.SetActive(false);
                mWorldMapPanelUI.HideDownloadLaborText();
                mPackageDownloadUI.SetText(LocaleManager.GetString("labor_is_not_unlocked"));
            }
        }
        else
        {
            mPackageDownloadUI.SetText(string.Format(LocaleManager.GetString("pre_download_labour_no_internet"), mShowingLabourIndex + 1));
            mPackageDownloadUI.SetLocked(labour, false);
            mWorldMapPanelUI.GetButton("HeroSelection").gameObject.SetActive(false);
            mWorldMapPanelUI.GetButton("DownloadLabor").gameObject.SetActive(false);
            mWorldMapPanelUI.ShowDownloadLaborText(false, false);
        }
    }

    /// <summary>
    /// Detaches and destroys every hero button. Null entries are skipped but still removed, so the
    /// list always ends empty.
    /// </summary>
    public void ClearAllHeroButtons()
    {
        while (mAllHeroButtons.Count > 0)
        {
            if (mAllHeroButtons[0] != null)
            {
                mAllHeroButtons[0].transform.parent = null;
                GameObject.Destroy(mAllHeroButtons[0]);
            }
            mAllHeroButtons.RemoveAt(0);
        }

        mAllHeroButtons.Clear();
    }

    #endregion
}
