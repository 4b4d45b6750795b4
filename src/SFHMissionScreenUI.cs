/*
 * Builds a row of hero buttons for the selected mission of the current labour, lets the player
 * pick one hero, and decides whether the Next button may go on. Start pins the anchor objects to
 * the main UI anchors, creates the lists, then calls CreateHeroList, which turns the mission's
 * hero ids into HeroData and hands them to CreateHeroButtons. Each hero button reports its index
 * string to ProcessButton, which stores it in mPlayerIndex and reruns SetStateForNextButton. The
 * Next button instead stacks the chosen hero and opens hero selection. mPrevButton and mHeroIndex
 * remember the last highlighted hero so its glow can be cleared later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SFHMissionScreenUI : MonoBehaviour
{
    public List<UIImageButton> mAllButtons = null;

    public GameObject mRow1Pivot = null;
    public UISysFontLabel mLaborIndexText = null;
    public UISysFontLabel mLaborName = null;
    public GameObject mBottomCenterAnchor = null;
    public GameObject mTopLeftAnchor = null;
    public GameObject mCenterAnchor = null;
    public GameObject mHeroButtonUnlocked = null;

    /// <summary>
    /// Button and index of the hero highlighted last; SetStateForNextButton compares mHeroIndex
    /// with mPlayerIndex to decide whether the old glow must be cleared.
    /// </summary>
    private GameObject mPrevButton = null;
    private int mHeroIndex = 0;
    /// <summary>
    /// After Start, the hero at position i here owns the button at position i in mAllHeroButtons,
    /// and mPlayerIndex indexes both lists.
    /// </summary>
    private List<HeroData> mUnlockedPlayers = null;
    private List<GameObject> mAllHeroButtons = null;
    private int mLaborIndex = 0;
    private int mPlayerIndex = 0;

    // Use this for initialization
    void OnEnable()
    {
        // Hides the shared top bar every time this screen is enabled.
        Main.Instance.UITopBar.Visible = false;
    }

    private void Start()
    {
        UIAnchor main_menu_anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.TopLeft);
        mTopLeftAnchor.transform.position = main_menu_anchor.gameObject.transform.position;
        UIAnchor last_map_anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom);
        mBottomCenterAnchor.transform.position = last_map_anchor.gameObject.transform.position;
        UIAnchor center = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        mCenterAnchor.transform.position = center.gameObject.transform.position;

        // The lists must exist before CreateHeroList runs, because it clears mUnlockedPlayers and
        // appends to mAllHeroButtons.
        mPrevButton = null;
        mPlayerIndex = 0;
        mUnlockedPlayers = new List<HeroData>();
        mAllHeroButtons = new List<GameObject>();
        CreateHeroList();

        for (int i = 0; i < mAllButtons.Count; i++)
        {
            // Each fixed button passes its GameObject name to ProcessButton, so the one named Next
            // takes the Next branch and any other name is parsed as a hero index.
            mAllButtons[i].SetOnReleased(this.ProcessButton, mAllButtons[i].gameObject.name);
        }

        // The labour name comes from the labour at mLaborIndex, which is still 0 here unless
        // LaborIndex was set before Start.
        mLaborName.Text = LocaleManager.GetString(Main.Instance.playerProfile.LabourManager.AllLabours[mLaborIndex].LabourPackageData.LabourId).ToUpper();
        mLaborName.ForceUpdate = false;
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void CreateHeroList()
    {
        mUnlockedPlayers.Clear();
        // Hero ids come from the selected mission of the current labour, and their order fixes
        // both the order of the buttons and the indices they report.
        List<string> heroIds = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().GetTotalNumberOfHeroes();

        for (int i = 0; i < heroIds.Count; i++)
        {
            HeroData data = Singleton<HdHeroDataManager>.Instance.GetDataById(heroIds[i]);
            mUnlockedPlayers.Add(data);
        }

        int unlock_count = mUnlockedPlayers.Count;

        // All heroes go into one row under mRow1Pivot, numbered from 0 at height 0.
        CreateHeroButtons(0, unlock_count, 0, mUnlockedPlayers, mRow1Pivot);
    }

    /// <summary>
    /// Stores a zero-based index but shows it one-based, so 0 is displayed as 1.
    /// </summary>
    public int LaborIndex
    {
        get { return mLaborIndex; }
        set
        {
            mLaborIndex = value;
            mLaborIndexText.Text = (mLaborIndex+1).ToString();
            mLaborIndexText.ForceUpdate = false;
        }
    }

    void CreateHeroButtons(int startIndex,int count, float yPosition,List<HeroData> players, GameObject rootObject)
    {

        float distance = 260.0f;
        Vector3 interval = new Vector3(distance, 0, 0);

        // Centres the row on the pivot. With count 3 the offset is (-3+1)*130 = -260, which gives
        // x positions of -260, 0 and 260; with count 1 the offset is 0.
        float startOffset = (float)((-count + 1) * (interval.x / 2));
        Vector3 position = new Vector3((float)startOffset, yPosition, -2);
        for (int i = 0; i < count; i++)
        {
            GameObject player_button = Instantiate(mHeroButtonUnlocked) as GameObject;
            player_button.SetActive(true);
            HeroItemUI hero_item = player_button.GetComponent<HeroItemUI>();
            if(hero_item != null)
            {
                hero_item.HeroData = players[i];
                hero_item.DisableAllRules();
                hero_item.SetStatusOfLockIcon();
                hero_item.ExtraInfo = LocaleManager.GetString(" mission");
            }
            UIImageButton item = player_button.GetComponentInChildren<UIImageButton>();
            if(item != null)
            {
                item.name = players[i].ObjectId;
                // The callback data is the hero's index (startIndex + i), which ProcessButton
                // parses back into mPlayerIndex.
                item.SetOnReleased(this.ProcessButton, (startIndex + i).ToString());
            }

            UISlider slider = player_button.GetComponentInChildren<UISlider>();
            float total_count = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().GetTotalBattleCountForHero(players[i].ObjectId);
            float completed = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().GetCompletedBattleCountForHero(players[i].ObjectId);
            
            // Progress is the share of the hero's battles already completed, so 2 of 4 gives 0.5;
            // the tick mark shows only when all of them are done.
            slider.sliderValue =  completed / total_count;
            if (total_count == completed)
            {
                hero_item.SetTickMarkSprite(true);
            }
            else
            {
                hero_item.SetTickMarkSprite(false);
            }
            

            player_button.transform.parent = rootObject.transform;
            player_button.transform.localPosition = position;
            player_button.transform.localScale = Vector3.one;

            position += interval;
            mAllHeroButtons.Add(player_button);
        }

        // Runs once for the whole row and highlights the hero at mPlayerIndex, which is the first
        // hero at start.
        SetStateForNextButton();
    }

    void SetStateForNextButton()
    {
        // A hero with no PlayerInfoData in the player manager is treated as not owned: a popup
        // asks the player to unlock it first and Next is disabled.
        PlayerInfoData player_info = Main.Instance.playerProfile.PlayerManager.GetPlayerById(mUnlockedPlayers[mPlayerIndex].ObjectId);
        if(player_info == null)
        {
            PopUpTwoButton popup = Main.Instance.PopUpUIManager.InitializePopUpUnlockHero() as PopUpTwoButton;
            popup.SetTitle(string.Empty);
            string msg = LocaleManager.GetString("unlock_hero_first");
            popup.SetUserText(msg);
            popup.SetDelegates(this.OnOkButtonPressed, null, null, null);
            EnableNextButton(false);
        }
        else
        {
            // For an owned hero, the mission is first pointed at that hero's battle, and only then
            // are the highlight and the Next state updated.
            Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().SetBattleAccordingToHeroName(mUnlockedPlayers[mPlayerIndex].ObjectId);
            GameObject current_button = mAllHeroButtons[mPlayerIndex];
            HeroItemUI item = current_button.GetComponent<HeroItemUI>();
            item.SetGlowSprite(true);
            // The old glow is cleared only when a different hero was picked, so tapping the
            // highlighted hero again keeps it lit.
            if (mPrevButton != null && mHeroIndex != mPlayerIndex)
            {
                HeroItemUI prev_item = mPrevButton.GetComponent<HeroItemUI>();
                prev_item.SetGlowSprite(false);
            }


            int total_count = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().GetTotalBattleCountForHero(mUnlockedPlayers[mPlayerIndex].ObjectId);
            int completed = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().GetCompletedBattleCountForHero(mUnlockedPlayers[mPlayerIndex].ObjectId);
            
            // When every battle for this hero is done there is nothing left to play, so Next is
            // disabled and the world map's right panel is hidden.
            if (completed == total_count)
            {
                EnableNextButton(false);
                FrontEndWorldMap map = Main.Instance.CurrentGameMode as FrontEndWorldMap;
                if (map != null)
                {
                    map.WorldMapController.WorldMapPanelUI.HideRightPanel();
                }
                
            }
            else
            {
                EnableNextButton(true);
            }

            // The hero is remembered only on the owned path; after the unlock popup, the previous
            // highlight stays as it was.
            mPrevButton = current_button;
            mHeroIndex = mPlayerIndex;
        }
    }

    void ProcessButton(UIImageButton button, string data)
    {
        Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
        switch (data) {
            case "Next":
                {
                    FrontEndWorldMap map = Main.Instance.CurrentGameMode as FrontEndWorldMap;
                    if (map != null)
                    {
                        map.WorldMapUIManager.SetVisibilityOfTOS(false);
                        map.CurrentScreen = FrontEndWorldMap.eScreen.PlayerStore;
                        // Replaces any stacked players with only the chosen hero, then drops the
                        // TOS screen and loads hero selection.
                        Main.Instance.playerProfile.PlayerManager.UnstackPlayersIfStacked();
                        List<string> heroIds = new List<string>{ mUnlockedPlayers[mPlayerIndex].ObjectId };
                        Main.Instance.playerProfile.PlayerManager.StackCurrentPlayers(heroIds);
                        map.WorldMapUIManager.DestroyTOS();
                        map.LoadHeroSelectionScreen(false);
                    }
                }
            break;
            default:
                // Any other data is a hero index string set by CreateHeroButtons.
                mPlayerIndex = int.Parse(data);
                SetStateForNextButton();
            break;
        }
    }

    void OnOkButtonPressed(object userData)
    {
        // Closes the unlock popup opened by SetStateForNextButton.
        Main.Instance.PopUpUIManager.DestroyTOS();
    }

    /// <summary>
    /// Searches mAllButtons one by one for a matching GameObject name and returns null when none
    /// matches.
    /// </summary>
    UIImageButton GetButton(string name)
    {
        for(int i = 0; i < mAllButtons.Count; i++)
        {
            if(mAllButtons[i].gameObject.name == name)
            {
                return mAllButtons[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Turns the Next button on or off. When disabling, it dims the button's Background sprite to
    /// 0.5 alpha and the current hero's name to 0.6; when enabling, it restores both to 1. If no
    /// button is named Next, nothing changes, not even the name.
    /// </summary>
    void EnableNextButton(bool status)
    {
        UIImageButton button = GetButton("Next");
        GameObject current_button = mAllHeroButtons[mPlayerIndex];
        HeroItemUI item = current_button.GetComponent<HeroItemUI>();
        if (!status)
        {
            if (button != null)
            {
                button.isEnabled = false;
                GameObject bg = HdGameObjectUtils.FindChildRecursively(button.gameObject, "Background");
                if (bg != null)
                {
                    UISprite sprite = bg.GetComponent<UISprite>();
                    if (sprite != null)
                    {
                        sprite.alpha = 0.5f;
                    }
                }
                UISysFontLabel name = item.mPlayerName;
                if (name != null)
                {
                    name.alpha = 0.6f;
                }
            }
           
        }
        else
        {
            if (button != null)
            {
                button.isEnabled = true;
                GameObject bg = HdGameObjectUtils.FindChildRecursively(button.gameObject, "Background");
                if (bg != null)
                {
                    UISprite sprite = bg.GetComponent<UISprite>();
                    if (sprite != null)
                    {
                        sprite.alpha = 1.0f;
                    }
                }

                UISysFontLabel name = item.mPlayerName;
                if (name != null)
                {
                    name.alpha = 1.0f;
                }
            }
        }
    }
}
