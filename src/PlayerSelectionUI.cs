/*
 * Runs the hero selection screen. On enable it shows the top bar, plays menu music, marks the
 * world map as on the hero select screen and, for contract fights or fighting pits with more than
 * one player, shows the swap instruction. Start moves the local anchors to the shared UI anchors
 * and routes each button's release to ProcessButtons, keyed by the button object's name. Pressing
 * Fight checks each battle constraint rule, can open a requirement popup, asks to pay the pit cost
 * for a fighting pit, and then deducts energy and starts combat; the popup callbacks below resume
 * that chain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StatusButton
{
    public GameObject ButtonObject;
    public UISprite Background;
    public UISysFontLabel Text;
    public UISysFontLabel Name;
    public Collider ButtonCollider;
    public bool IsBehindUI;
}

public class SelectedTeamText
{
    public string Data;
    public int Id;
}

public class PlayerSelectionUI : MonoBehaviour
{
    public List<UIImageButton>  mButtons;
    public GameObject mRootObject;
    public GameObject mBottomAnchor;
    public GameObject mTopAnchor;
    public GameObject mRightAnchor;
    public GameObject mCenterAnchor;
    public GameObject mBottomLeftAnchor;
    public UISysFontLabel mSwapHeroInstruction;

    /// <summary>
    /// Holds the requirement popup opened most recently by ProcessFightButton;
    /// OnUpgradeButtonPressed reads FirstHeroName from it, so that popup must have been created
    /// first.
    /// </summary>
    RequirementPopUp mRequirementPopUpScript;

    void OnEnable()
    {
        Main.Instance.LoadedSceneData.SetStateOfEnvironment( true );

        InitUITopBar();

        Singleton<SoundManager>.Instance.PlayMenuBGM( 0.35f, true );

        FrontEndWorldMap frontEndWorldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;

        if (frontEndWorldMap != null)
        {
            frontEndWorldMap.CurrentScreen = FrontEndWorldMap.eScreen.HeroSelect;
            frontEndWorldMap.SetToFrontEndCamera();
        }


        Mission currMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
        // With no selected mission the instruction label keeps whatever active state it already
        // had.
        if(currMission != null)
        {
            if((currMission.IsContractFight == true || currMission.IsFightingPit == true) && 
                Main.Instance.playerProfile.PlayerManager.AllPlayers.Length > 1)
            {
                mSwapHeroInstruction.gameObject.SetActive(true);
            }
            else
            {
                mSwapHeroInstruction.gameObject.SetActive(false);
            }
        }
    }

    void Start()
    {
        UIAnchor top = Main.Instance.GetUIAnchorBySide( UIAnchor.Side.Top );
        mTopAnchor.transform.position = top.gameObject.transform.position;

        UIAnchor bottom = Main.Instance.GetUIAnchorBySide( UIAnchor.Side.Bottom );
        mBottomAnchor.transform.position = bottom.gameObject.transform.position;

        UIAnchor right = Main.Instance.GetUIAnchorBySide( UIAnchor.Side.Right );
        mRightAnchor.transform.position = right.gameObject.transform.position;

        UIAnchor center = Main.Instance.GetUIAnchorBySide( UIAnchor.Side.Center );
        mCenterAnchor.transform.position = center.gameObject.transform.position;

        UIAnchor bottombLeft = Main.Instance.GetUIAnchorBySide( UIAnchor.Side.BottomLeft );
        mBottomLeftAnchor.transform.position = bottombLeft.gameObject.transform.position;

        // The button object's name is passed as userData, so ProcessButtons matches on the names
        // "Fight" and "Store", and any other name only plays the click sound.
        for ( int index = 0; index < mButtons.Count; ++index )
        {
            mButtons[index].SetOnReleased( ProcessButtons, mButtons[index].gameObject.name );
        }

        EnableFightButton = true;


        Singleton<TutorialManager>.Instance.CheckForConditionalTutorial("Hero_Selection_Drag_Tutorial");
    }

    void Update()
    {
    }

    /// <summary>
    /// Setter only; it looks up the button named "Fight" on every set. Enabled gives the background
    /// and label full alpha, and disabled dims them to 0.5 and 0.6.
    /// </summary>
    public bool EnableFightButton
    {
        set
        {
            UIImageButton mFightButton = null;
            foreach ( UIImageButton go in mButtons )
            {
                if ( go.gameObject.name == "Fight" )
                {
                    mFightButton = go.GetComponent<UIImageButton>();
                    break;
                }
            }

            if ( mFightButton != null )
            {
                mFightButton.isEnabled = value;
            }

            if ( value == true )
            {
                // When enabling, the Background and Label children and their components are used
                // without null checks, unlike the dimming branch below.
                mFightButton.transform.Find( "Background").GetComponent<UISprite>().alpha = 1f;
                mFightButton.transform.Find( "Label" ).GetComponent<UISysFontLabel>().alpha = 1.0f;
            }
            else
            {
                Transform transform = mFightButton.transform.Find("Background");
                if (transform != null)
                {
                    UISprite sprite = transform.GetComponent<UISprite>();
                    if (sprite != null)
                    {
                        sprite.alpha = 0.5f;
                    }
                }

                transform = mFightButton.transform.Find("Label");
                if (transform != null)
                {
                    UISysFontLabel label = transform.GetComponent<UISysFontLabel>();
                    if (label != null)
                    {
                        label.alpha = 0.6f;
                    }
                }
            }
        }
    }

    void ProcessButtons( UIImageButton buton, string userData )
    {
        Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
		
        switch ( userData )
        {
            case "Fight"            :   { ProcessFightButton();  }  break;
            // Same steps as GotoBank: hides the current screen and opens the store on its bank
            // state.
            case "Store"            :   { Main.Instance.IsLastMapAMultiplayerEvent = false;
                                          FrontEndWorldMap frontEnd = Main.Instance.CurrentGameMode as FrontEndWorldMap;
                                          frontEnd.WorldMapUIManager.SetVisibilityOfTOS( false ); 
                                          frontEnd.WorldMapUIManager.InitializeStorePanel( UIState.BANK );    }  break;
            default: break;
        }
    }

    /// <summary>
    /// Checks each constraint rule in order, where the first failure that applies opens a popup and
    /// stops; if none applies, it goes on to the pit cost or straight to the energy check.
    /// </summary>
    void ProcessFightButton()
    {
        bool valid = true;

        BattleData battleData = Main.Instance.playerProfile.LabourManager.CurrentBattleData;

        foreach ( Rule rule in battleData.ConstraintData)
        {
            // A failed required condition opens the popup with only cancel and upgrade delegates
            // and CreatePanel(false).
            valid = rule.IsValid( Condition.Required, true, false );
            if ( valid == false )
            {
                mRequirementPopUpScript = Main.Instance.PopUpUIManager.InitializeRequirementPopUp();
                mRequirementPopUpScript.SetDelegates( OnCancelButtonPressed, OnUpgradeButtonPressed, null, null, null, null );
                mRequirementPopUpScript.CreatePanel( false );
                return;
            }

            Rule ruleForHero = rule.GetRule(RuleProperty.Hero);
            bool heroPlaying = false;
            foreach(PlayerInfoData playerInfo in Main.Instance.playerProfile.PlayerManager.SelectedPlayers)
            {
                if (playerInfo.ObjectId == ruleForHero.TargetData)
                {
                    heroPlaying = true;
                }
            }

            // valid is still true here, so this equals the recommended result; the popup, which
            // also offers to accept, opens only when the rule's hero is among the selected
            // players, otherwise the loop continues.
            valid &= rule.IsValid( Condition.Recommended, true, false );
            if ( valid == false && heroPlaying == true )
            {
                mRequirementPopUpScript = Main.Instance.PopUpUIManager.InitializeRequirementPopUp();
                mRequirementPopUpScript.SetDelegates( OnCancelButtonPressed, OnUpgradeButtonPressed, OnAcceptChallenge, null, null, null );
                mRequirementPopUpScript.CreatePanel( true );
                return;
            }
        }
        // Reached only when no rule opened a popup; a fighting pit first asks the player to
        // confirm paying PitCost, and OnApplyCostPressed continues from there.
        if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit == true)
        {
            string message = string.Format(LocaleManager.GetString("fighting_pit_cost_desc"), Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().PitCost.ToString());
            PopUpTwoButton pit = Main.Instance.PopUpUIManager.InitializeFightingPitPopUpCostConfirmation();
            pit.SetTitle(LocaleManager.GetString("fighting_pit_cost_title"));
            pit.SetUserText(message);
            pit.SetDelegates(OnApplyCostPressed,OnNoButtonPressed, null, null);
        }
        else
        {
            Main.Instance.StartCoroutine(ApplyEnergyRequirementCo());
        }
    }

    /// <summary>
    /// Runs on Main.Instance, so the coroutine belongs to that object rather than this screen; it
    /// deducts the mission type's energy and then starts combat.
    /// </summary>
    private IEnumerator ApplyEnergyRequirementCo()
    {
        // check if energy is getting reduced...

        int energyRequirement =
            HdEnergyManager.GetEnergyRequirementForMissionType(
                Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentMissionData.MissionType);

        // Equal energy is enough, e.g. a requirement of 5 with 5 energy passes.
        if(energyRequirement <= Singleton<HdEnergyManager>.Instance.CurrentEnergy)
        {
            // disable all buttons, so that the user does not click on any button while deduction is taking place.
            GameUtils.EnableButtonsForTutorial(Main.Instance.NGuiCamera.transform, new string[] { "All" }, false);

            // StartCombat runs only after the deduction coroutine has finished.
            yield return Main.Instance.StartCoroutine(Singleton<HdEnergyManager>.Instance.DeductEnergyCo(energyRequirement, true));
        }
        else
        {
            // With too little energy, a one-shot handler is set that clears itself and reruns this
            // check once energy is fully replenished, and this run ends without starting combat.
            Singleton<HdEnergyManager>.Instance.OnFullyReplenished = delegate ()
            {
                Singleton<HdEnergyManager>.Instance.OnFullyReplenished = null;
                Main.Instance.StartCoroutine(ApplyEnergyRequirementCo());
            };

            MainUITopBar.ShowEnergyPopUp(null, string.Empty);
            yield break;
        }
        StartCombat();
    }

    /// <summary>
    /// Pays the pit cost in soft currency when the player has at least that much, then closes the
    /// popup and continues to the energy check; otherwise it closes the popup and opens the bank.
    /// </summary>
    void OnApplyCostPressed(object userData)
    {
        Cost pitCost = new Cost();
        pitCost.SoftCurrency = Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().PitCost;

        if(pitCost.SoftCurrency <= Main.Instance.playerProfile.CurrentSoftCurrency)
        {
            Main.Instance.playerProfile.ApplyCost(pitCost, "FightingPitCost", "FightingPitCost", true, false, false);
            Main.Instance.PopUpUIManager.DestroyTOS();
            Main.Instance.StartCoroutine(ApplyEnergyRequirementCo());
        }
        else
        {
            Main.Instance.PopUpUIManager.DestroyTOS();
            GotoBank();
        }

    }

    void OnNoButtonPressed(object userData)
    {
        Main.Instance.PopUpUIManager.DestroyTOS();
    }

    void OnCancelButtonPressed( object userData )
    {
        Main.Instance.PopUpUIManager.DestroyTOS();
    }

    /// <summary>
    /// Uses the hero named by the last requirement popup as the hero selected in the menu and opens
    /// the store; if no player matches that id, only the popup is closed.
    /// </summary>
    void OnUpgradeButtonPressed( object userData )
    {
        Main.Instance.PopUpUIManager.DestroyTOS();

        PlayerInfoData playerInfoData = Main.Instance.playerProfile.PlayerManager.GetPlayerById( mRequirementPopUpScript.FirstHeroName );
        if ( playerInfoData != null )
        {
            Main.Instance.playerProfile.PlayerManager.PlayerSelectedInMenu = playerInfoData;
            FrontEndWorldMap frontEnd = Main.Instance.CurrentGameMode as FrontEndWorldMap;
            if ( frontEnd != null )
            {
                frontEnd.GotoStorePanel();
            }
        }
    }

    /// <summary>
    /// Accepting skips any remaining rule checks and goes straight to the energy check, without the
    /// fighting pit cost step.
    /// </summary>
    void OnAcceptChallenge( object userData )
    {
        Main.Instance.PopUpUIManager.DestroyTOS();

       Main.Instance.StartCoroutine(ApplyEnergyRequirementCo());
    }

    void InitUITopBar()
    {
        Main.Instance.UITopBar.Visible = true;
        // The back button closes this screen through ProcessBackButton, and the bank button opens
        // the bank through ProcessBankButton.
        Main.Instance.UITopBar.SetBackButtonDelegate( ProcessBackButton );
        Main.Instance.UITopBar.SetBankButtonDelegate(ProcessBankButton);

        Main.Instance.UITopBar.Title = LocaleManager.GetString( "hero_selection" );
        Main.Instance.UITopBar.SubTitle = LocaleManager.GetString( "hero_selection_title" );

        Main.Instance.UITopBar.SetStatusForBackButton( true );
    }

    void ProcessBackButton( UIImageButton button, string userData )
    {
        Destroy();
        FrontEndWorldMap frontEndWorldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
        frontEndWorldMap.WorldMapUIManager.DestroyTOS();
    }

    void ProcessBankButton(UIImageButton button, string userData)
    {
        // Ignores the press while more than one finger is touching the screen.
        if (Input.touchCount > 1) return;
        GotoBank();
    }

    void GotoBank()
    {
        Main.Instance.IsLastMapAMultiplayerEvent = false;
        FrontEndWorldMap frontEnd = Main.Instance.CurrentGameMode as FrontEndWorldMap;
        frontEnd.WorldMapUIManager.SetVisibilityOfTOS(false);
        frontEnd.WorldMapUIManager.InitializeStorePanel(UIState.BANK);
    }

    /// <summary>
    /// Tears down the world map UI stack, then lets Main start combat, checking for a cut scene
    /// first.
    /// </summary>
    void StartCombat()
    {
        FrontEndWorldMap frontEndWorldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
        frontEndWorldMap.WorldMapUIManager.DestroyStack();

       Main.Instance.StartCoroutine( Main.Instance.CheckForCutSceneAndStartCombat() );
    }

    void Destroy()
    {
    }
}
