/*
 * Builds the story-mission screen: one button for each battle group of the current labour's story
 * mission, plus the labour's name, number and description. Start registers the fixed buttons by
 * name, pins the anchor objects to the main UI anchors and calls CreateBattleButtons, while
 * OnEnable wires the shared top bar's back and bank buttons. The button named Tap starts the
 * battle at mBattleIndex, the mission's current battle. It does this by stacking the heroes that
 * the battle's constraints require and opening hero selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoryMissionUI : MonoBehaviour
{
    public GameObject mTopLeftAnchorObjects = null;
    public GameObject mBottomAnchorObjects = null;
    public GameObject mCenterAnchorObjects = null;
    public GameObject mLefttPanelObjects = null;
    /// <summary>
    /// One pivot per battle group. CreateBattleButtons indexes this list by group position, so it
    /// needs at least as many entries as there are groups.
    /// </summary>
    public List<GameObject> mPivotPoints = null;

    public GameObject mStoryBattleButton = null;
    public GameObject mBossBattleButton = null;

    public UISysFontLabel mLaborDesc = null;
    public UISysFontLabel mLaborUIIndex = null; 
    public UISysFontLabel mLaborName = null;

    public List<UIImageButton> mAllButtons = null;

    List<GameObject> mAllBattles = null;

    int mLaborIndex = 0;
    /// <summary>
    /// Index of the mission's current battle in mission.AllBattles; it is set in
    /// CreateBattleButtons and used when Tap is pressed.
    /// </summary>
    int mBattleIndex = 0;

    

    // Use this for initialization
    void Start()
    {
        mAllBattles = new List<GameObject>();

        for (int i = 0; i < mAllButtons.Count; i++)
        {
            UIImageButton button = mAllButtons[i];
            // Fixed buttons report their GameObject name, and of those names only Tap is handled
            // by ProcessButton.
            button.SetOnReleased(this.ProcessButton, button.gameObject.name);
        }

        UIAnchor main_menu_anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.TopLeft);
        mTopLeftAnchorObjects.transform.position = main_menu_anchor.gameObject.transform.position;
        UIAnchor last_map_anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom);
        mBottomAnchorObjects.transform.position = last_map_anchor.gameObject.transform.position;
        UIAnchor pt_shop_anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Left);
        mLefttPanelObjects.transform.position = pt_shop_anchor.gameObject.transform.position;
        UIAnchor center = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        mCenterAnchorObjects.transform.position = center.gameObject.transform.position;

        CreateBattleButtons();
    }

    void OnEnable()
    {
        // Takes over the top bar on every enable, making it visible and pointing its back and bank
        // buttons at this screen.
        InitUITopBar();
    }

    void InitUITopBar()
    {
        Main.Instance.UITopBar.Visible = true;
        Main.Instance.UITopBar.SetBackButtonDelegate(this.ProcessBackButton);
        Main.Instance.UITopBar.SetBankButtonDelegate(this.ProcessBankButton);
    }

    void ProcessBackButton(UIImageButton button, string userData)
    {
        FrontEndWorldMap map = Main.Instance.CurrentGameMode as FrontEndWorldMap;
        map.WorldMapUIManager.DestroyTOS();
    }

    void ProcessBankButton(UIImageButton button, string userData)
    {
        // Clears the multiplayer-event flag, hides the TOS screen and opens the store in its BANK
        // state.
        Main.Instance.IsLastMapAMultiplayerEvent = false;
        FrontEndWorldMap map = Main.Instance.CurrentGameMode as FrontEndWorldMap;
        map.WorldMapUIManager.SetVisibilityOfTOS(false);
        map.WorldMapUIManager.InitializeStorePanel(UIState.BANK);
    }

    public void CreateBattleButtons()
    {
        Mission mission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetMissionOfType(eMissionType.StoryMission);
        int total_battle_groups = mission.CurrentMissionData.AllGroupData.Count;
        for (int i = 0; i < total_battle_groups; i++)
        {
            GameObject battle_button = null;

            // Every group except the last uses the story prefab, and the last uses the boss
            // prefab; for example, with 3 groups, indices 0 and 1 are story buttons and 2 is the
            // boss.
            if (i < total_battle_groups-1)
            {
                battle_button = Instantiate(mStoryBattleButton) as GameObject;
            }
            else
            {
                battle_button = Instantiate(mBossBattleButton) as GameObject;
            }
            

            battle_button.SetActive(true);
            UIImageButton button = battle_button.GetComponentInChildren<UIImageButton>();
            // Group buttons pass their index, which falls to the default case of ProcessButton and
            // does nothing.
            button.SetOnReleased(this.ProcessButton, i.ToString());

            StoryMissionButtonUI battle_ui_script = battle_button.GetComponent<StoryMissionButtonUI>();
            if(battle_ui_script != null)
            {
                battle_ui_script.Mission = mission;
                List<Battle> allbattles = new List<Battle>();

                for (int j = 0; j < mission.AllBattles.Count; j++)
                {
                    // Group numbers in battle data start at 1 while i starts at 0, so a battle in
                    // group 2 goes to the button at i = 1.
                    if ((mission.AllBattles[j].BattleData.GroupNumber-1) == i)
                    {
                        allbattles.Add(mission.AllBattles[j]);
                    }
                }

                battle_ui_script.Battles = allbattles;
                battle_ui_script.IsSelected = false;
                // The group number is read from the first battle, so every group must hold at
                // least one battle.
                battle_ui_script.GroupNumber = allbattles[0].BattleData.GroupNumber;


                Battle current_battle = mission.CurrentBattle;
                // Only the group holding the mission's current battle is marked selected, and that
                // battle's index becomes the one Tap will start.
                if(i == current_battle.BattleData.GroupNumber-1)
                {
                    battle_ui_script.IsSelected = true;
                    mBattleIndex = mission.CurrentBattleIndex;
                }
            }

            battle_button.transform.parent = mPivotPoints[i].transform;
            battle_button.transform.localPosition = Vector3.zero;
            battle_button.transform.localScale = Vector3.one;

            mAllBattles.Add(battle_button);
        }

        // Set Labour Information
        mLaborDesc.Text = LocaleManager.GetString(Main.Instance.playerProfile.LabourManager.AllLabours[ShowingLabourIndex].LabourPackageData.LabourDesc);
        mLaborDesc.ForceUpdate = false;
        // Shown one-based, so index 0 displays as 1.
        int label_index = ShowingLabourIndex + 1;
        mLaborUIIndex.Text = label_index.ToString();
        mLaborUIIndex.ForceUpdate = false;
        mLaborName.Text = LocaleManager.GetString(Main.Instance.playerProfile.LabourManager.AllLabours[ShowingLabourIndex].LabourPackageData.LabourId).ToUpper();
        mLaborName.ForceUpdate = false;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public int ShowingLabourIndex
    {
        get { return mLaborIndex; }
        set { mLaborIndex = value; }
    }

    void ProcessButton(UIImageButton button, string userData)
    {
		Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
        switch (userData)
        {
            case "Tap":
                {
                    GoAndSetDefaultHeroesInTeamSelectionPage(mBattleIndex);
                }    
                break;
            default:
                break;
        }
    }

    void GoAndSetDefaultHeroesInTeamSelectionPage(int index)
    {
        FrontEndWorldMap map = Main.Instance.CurrentGameMode as FrontEndWorldMap;
        List<string> defaultHeroIds = new List<string>();

        Mission mission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetMissionOfType(eMissionType.StoryMission);

        // Locked or already completed battles are skipped, so a tap does nothing for them.
        if (mission.AllBattles[index].IsLocked)
        {
            return;
        }

        if (mission.AllBattles[index].IsCompleted)
        {
            return;
        }

        // Collects the hero ids named by Hero rules in the current battle's constraints;
        // constraints without such a rule add nothing.
        for (int i = 0; i < Main.Instance.playerProfile.LabourManager.CurrentBattleData.ConstraintData.Count; i++)
        {
            Rule rule = Main.Instance.playerProfile.LabourManager.CurrentBattleData.ConstraintData[i].GetRule(RuleProperty.Hero);
            if (rule != null)
            {
                defaultHeroIds.Add(rule.TargetData);
            }
        }
        // If heroes are required, they replace any stacked players and hero selection loads with
        // false; if none are, the stack is only cleared and hero selection loads with true.
        if (defaultHeroIds.Count > 0)
        {
            Main.Instance.playerProfile.PlayerManager.UnstackPlayersIfStacked();
            Main.Instance.playerProfile.PlayerManager.StackCurrentPlayers(defaultHeroIds);
            map.WorldMapUIManager.DestroyTOS();
            map.LoadHeroSelectionScreen(false);
        }
        else
        {
            Main.Instance.playerProfile.PlayerManager.UnstackPlayersIfStacked();
            map.WorldMapUIManager.DestroyTOS();
            map.LoadHeroSelectionScreen(true);
        }
    }
}
