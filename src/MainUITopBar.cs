/*
 * Drives the main UI's top bar. Awake registers ProcessButton on every button in mAllButtons,
 * keyed by the button's GameObject name, and ProcessButton passes back, map and bank presses on to
 * delegates set by callers. Awake also builds ten energy segments and fills them and the XP bar
 * from the energy and XP managers. Update copies both currency balances into their labels each
 * frame. Initialize reparents the bar under the centre anchor and hides it. Static helpers run the
 * energy pop-up: if hard currency is short they open the store, otherwise they ask for
 * confirmation and then spend it to refill energy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainUITopBar : MonoBehaviour
{
    // Anchors
    public GameObject mAnchorTop;
    public GameObject mAnchorTopLeft;
    public GameObject mAnchorTopRight;
    //Mission details
    public UISysFontLabel mTitle;
    public UISysFontLabel mSubTitle;
    public UISysFontLabel mMissionDetail; //ex. Mission: Battle Quest                 
    public UISysFontLabel mMissionResult;
    //Currencies
    public UISysFontLabel mValueHC;
    public UISysFontLabel mValueSC;
    // Energy
    public GameObject mEnergyBarPivot;
    [SerializeField]
    private UISysFontLabel mEnergyConsumption;
    [SerializeField]
    private UISprite mEnergyConsumptionBg;

    //Buttons
    public List<UIImageButton> mAllButtons;
    /// <summary>
    /// Replaced by a button made from a prefab in InitGiftingButton, which runs only when the
    /// gifting plugin reports support.
    /// </summary>
    public UIImageButton mGiftingButton;

    // Types
    public delegate void ProcessTaskbarButtonDelegate(UIImageButton button, string userData);

    //Private members
    private event ProcessTaskbarButtonDelegate mBackButtonDelegate;
    private event ProcessTaskbarButtonDelegate mBankButtonDelegate;
    private event ProcessTaskbarButtonDelegate mMapButtonDelegate;
    /// <summary>
    /// Holds the bar's shown state. SetVisible compares against it, so setting the same value again
    /// does nothing.
    /// </summary>
    private bool mIsVisible;

    // Levelling
    [SerializeField]
    private UISysFontLabel mLevel;
    [SerializeField]
    private UISlider mXpBar;

    //public methods
    public void SetBackButtonDelegate(ProcessTaskbarButtonDelegate del)
    {
        mBackButtonDelegate = del;
    }

    public void SetBankButtonDelegate(ProcessTaskbarButtonDelegate del)
    {
        mBankButtonDelegate = del;
    }

    public void SetMapButtonDelegate(ProcessTaskbarButtonDelegate del)
    {
        mMapButtonDelegate = del;
    }

    /// <summary>
    /// Set the visibility status of back button.
    /// </summary>
    /// <param name="active">If set to <c>true</c> back button will be show.</param>
    public void SetStatusForBackButton(bool active)
    {        
        // Only the first button named ButtonBack is toggled. If none exists, the call does
        // nothing.
        for (int i = 0; i < mAllButtons.Count; ++i)
        {
            if (mAllButtons[i].gameObject.name == "ButtonBack")
            {
                mAllButtons[i].gameObject.SetActive(active);
                break;
            }
        }               
    }
    
    /// <summary>
    /// Sets the visibility of map button.
    /// </summary>
    /// <param name="active">If set to <c>true</c> map button will be shown.</param>
    public void SetStatusForMapButton(bool active)
    {
        // GetButton returns null when no button has this name, so a missing map button is ignored.
        UIImageButton mapButton = GetButton("ButtonMap");
        if(mapButton != null)
        {
            mapButton.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Sets the status of bank button
    /// </summary>
    /// <param name="status">Indicates the visibility status.</param>
    public void SetStatusOfBankButton(bool status)
    {
        UIImageButton bankButton = GetButton("ButtonBuyCurrency");

        if (bankButton != null)
        {
            bankButton.gameObject.SetActive(status);
        }
    }

    /// <summary>
    /// Toggle the collider on the bank button to disable (grey out) the button.
    /// </summary>
    /// <param name="status">Indicates the collider status.</param>
    public void EnableBankButton(bool status)
    {
        UIImageButton bankButton = GetButton("ButtonBuyCurrency");

        if (bankButton != null)
        {
            // Turning off the collider stops the button from getting presses while it stays
            // visible.
            bankButton.gameObject.collider.enabled = status;
        }
    }

    private void Awake()
    {
        // Runs before the handler loop, so the new gifting button is already in mAllButtons and
        // gets a handler too.
        if(Zenmetor.Plugins.AAds.Gifting.Supported)
        {
            InitGiftingButton();
        }
        // Add button delegates
        for (int i = 0; i < mAllButtons.Count; ++i)
        {
            // Each button's own GameObject name is stored as its user data and handed to
            // ProcessButton on release.
            mAllButtons[i].SetOnReleased(new UIImageButton.OnEvent(ProcessButton), mAllButtons[i].gameObject.name); 
        }

        // Initialise energy bar
        mEnergyConsumption.alpha = 0;
        mEnergyConsumptionBg.alpha = 0;
        // Segments sit 12 units apart and are shifted left by 12 * 10 / 2 = 60 in integer math.
        // For i = 0..9 this gives x = -60, -48, ..., 48 under mEnergyBarPivot.
        int distance = 12;
        for (int i = 0, max = 10; i < max; i++)
        {
            UISprite segment = HdResources.InstantiateAndGetComponent<UISprite>("Core/Prefabs/WorldMapScene/EnergySegment");
            segment.transform.parent = mEnergyBarPivot.transform;
            segment.transform.localPosition = new Vector3(distance * i - distance * max / 2, 0, 0);

            // SetEnergy reads indices 0..9 of this list, so all ten segments must exist before the
            // SetEnergy call below.
            mEnergySegments.Add(segment);
        }

        SetEnergy(Singleton<HdEnergyManager>.Instance.CurrentEnergy);
        SetXp(Singleton<XpManager>.Instance.Xp);
        mIsVisible = true;
        // The map button starts hidden. ShowAllButtons skips it too, so only
        // SetStatusForMapButton(true) brings it back.
        this.SetStatusForMapButton(false);
    }
    
    /// <summary>
    /// Filled in Awake with ten segment sprites, in order of rising x.
    /// </summary>
    private List<UISprite> mEnergySegments = new List<UISprite>();

    /// <summary>
    /// Recolours all ten segments. Segments with index below energy take the shared colour, the
    /// rest are grey. Energy of 10 or more lights every segment, and zero or less lights none.
    /// </summary>
    public void SetEnergy(int energy)
    {
        int total = 10;

        string colour;
        // The colour depends on the whole energy value: below 4 red, up to half of MaxEnergy
        // yellow, above that green. With MaxEnergy 10, energy 5 passes 5 <= 10 / 2 and gives five
        // yellow segments and five grey ones.
        if (energy < 4)
        {
            colour = "red";
        }
        else if (energy <= Singleton<HdEnergyManager>.Instance.MaxEnergy / 2)
        {
            colour = "yellow";
        }
        else
        {
            colour = "green";
        }

        for (int i = 0; i < total; i++)
        {
            mEnergySegments[i].depth = 10;

            // The first segment uses the _l end sprite, the last uses _r and the rest use _m. The
            // sprite name is colour plus suffix, such as "green_l" or "grey_m".
            string suffix = "_m";
            if (i == 0)
            {
                suffix = "_l";
            }
            else if (i == (total - 1))
            {
                suffix = "_r";
            }

            string newSprite = (i < energy ? colour : "grey") + suffix;

            mEnergySegments[i].spriteName = newSprite;
        }
    }

    public IEnumerator ShowConsumedBlocksCo(int energyAfterConsumption, int amount)
    {
        yield break;
    }

    /// <summary>
    /// Shows the level for the given XP and fills the slider with progress inside that level. If
    /// the level starts at 100 XP and the next at 150, xp 120 gives (120 - 100) / (150 - 100) =
    /// 0.4, divided as floats so it is not cut to zero.
    /// </summary>
    public void SetXp(int xp)
    {
        int level = Singleton<XpManager>.Instance.GetLevel(xp);
        mLevel.Text = level.ToString();

        int maxXp = Singleton<XpManager>.Instance.GetStartingXpForLevel(level + 1) - Singleton<XpManager>.Instance.GetStartingXpForLevel(level);
        int currentXp = xp - Singleton<XpManager>.Instance.GetStartingXpForLevel(level);

        mXpBar.sliderValue = (float)currentXp / (float)maxXp;
    }
    
    public void SetNewGamesText(int count)
    {
    }

    public void SetStateForMoreGameButtons(bool active)
    {
    }

    /// <summary>
    /// Rewrites both currency labels from the player profile every frame, so any text written
    /// through HCValue or SCValue is replaced on the next frame.
    /// </summary>
    private void Update()
    {
        mValueHC.Text = HdUtils.GetStringForCostAmount(Main.Instance.playerProfile.CurrentHardCurrency);
        mValueSC.Text = HdUtils.GetStringForCostAmount(Main.Instance.playerProfile.CurrentSoftCurrency);
        mValueSC.ForceUpdate = false;
        mValueHC.ForceUpdate = false;
    }

    #region Properties

    public bool Visible
    {
        get { return mIsVisible; }
        set { SetVisible(value); }
    }

    /// <summary>
    /// Reparents the bar before hiding it. Because Awake leaves mIsVisible true, this first hide is
    /// a real change and deactivates the GameObject.
    /// </summary>
    public void Initialize()
    {
        AdjustAnchors();
        Visible = false;
    }

    /// <summary>
    /// A missing label reads as an empty string and ignores writes. SubTitle, MissionDetail and
    /// MissionResult behave the same way.
    /// </summary>
    public string Title
    {
        get 
        {
            if (mTitle != null)
            {
                return mTitle.Text;
            }

            return string.Empty;
        }
        set
        {
            if (mTitle != null)
            {
                mTitle.Text = value;
                mTitle.ForceUpdate = false;
            }                        
        }
    }

    public string SubTitle
    {
        get
        {
            if (mSubTitle != null)
            {
                return mSubTitle.Text;
            }

            return string.Empty;
        }
        set
        {
            if (mSubTitle != null)
            {
                mSubTitle.Text = value;
                mSubTitle.ForceUpdate = false;
            }
        }
    }

    public string MissionDetail
    {
        get
        {
            if (mMissionDetail != null)
            {
                return mMissionDetail.Text;
            }

            return string.Empty;
        }
        set
        {
            if (mMissionDetail != null)
            {
                mMissionDetail.Text = value;
                mMissionDetail.ForceUpdate = false;
            }
        }
    }

    public string MissionResult
    {
        get
        {
            if (mMissionResult != null)
            {
                return mMissionResult.Text;
            }

            return string.Empty;
        }
        set
        {
            if (mMissionResult != null)
            {
                mMissionResult.Text = value;
                mMissionResult.ForceUpdate = false;
            }
        }
    }    

    /// <summary>
    /// Unlike the title properties, these two read and write the label without a null check.
    /// </summary>
    public string HCValue
    {
        get
        {
            return mValueHC.Text;
        }
        set
        {
            mValueHC.Text = value;
            mValueHC.ForceUpdate = false;
        }
    }

    public string SCValue
    {
        get
        {
            return mValueSC.Text;
        }
        set
        {
            mValueSC.Text = value;
            mValueSC.ForceUpdate = false;
        }
    }

    /// <summary>
    /// Set to true when the buy-currency button is pressed. Nothing in this class sets it back to
    /// false.
    /// </summary>
    private bool mSwitchToBank;
    public bool SwitchToBank
    {
        get 
        {
            return mSwitchToBank;
        }
        set
        {
            mSwitchToBank = value;
        }
    }
    #endregion
        
    /// <summary>
    /// If the bar was hidden, setting Visible re-activates the buttons, so HideAllButtons has to
    /// run after it.
    /// </summary>
    public void ShowMainUITopBarForResultScreen(ResultData data)
    {
		Visible = true;
		HideAllButtons();
		ShowMissionDetails(true, data.IsWon);
    }

    #region Private Methods

    /// <summary>
    /// Acts only on a real change. Every change re-activates all buttons except the map button,
    /// even when hiding. Showing also calls the tutorial helper on this transform with "All" and
    /// true.
    /// </summary>
    private void SetVisible(bool visibility)
    {
        if (mIsVisible != visibility)
        {
            gameObject.SetActive(visibility);
            ShowAllButtons();
            mIsVisible = visibility;

            if (mIsVisible)
            {
                GameUtils.EnableButtonsForTutorial(transform, new string[] { "All" }, true);
            }
        }        
    }
    
    private void HideAllButtons()
    {
        foreach (UIImageButton button in mAllButtons)
        {
            button.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Skips ButtonMap so that its state stays under SetStatusForMapButton's control.
    /// </summary>
    private void ShowAllButtons()
    {
        foreach (UIImageButton button in mAllButtons)
        {
            if (button.name != "ButtonMap")
            {
                button.gameObject.SetActive(true);
            }
        }
        
        ShowMissionDetails(false, false);
    }

    private void ShowMissionDetails(bool show, bool isWin = false)
    {
    }

    private void ShowTimeRemainingForNextPotion(bool show)
    {
    }

    /// <summary>
    /// Reparents the bar under the centre anchor and resets its local scale, position and rotation
    /// so they take no values from the old parent. Then it moves the three child anchors in world
    /// space onto the matching screen anchors.
    /// </summary>
    private void AdjustAnchors()
    {
        UIAnchor center = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        UIAnchor top = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Top);
        UIAnchor topLeft = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.TopLeft);
        UIAnchor topRight = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.TopRight);

        gameObject.transform.parent = center.transform;
        gameObject.transform.localScale = Vector3.one;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;

        mAnchorTop.transform.position = top.gameObject.transform.position;
        mAnchorTopLeft.transform.position = topLeft.gameObject.transform.position;
        mAnchorTopRight.transform.position = topRight.gameObject.transform.position;    
    }

    /// <summary>
    /// Creates the gifting button from a prefab, gives it ButtonEnergy's layer, parent and position
    /// plus an offset, and appends it to mAllButtons.
    /// </summary>
    private void InitGiftingButton()
    {
        UIImageButton energyButton = null;
        mGiftingButton = HdResources.InstantiateAndGetComponent<UIImageButton>("Core/GUI/ButtonAndroidGifting");
        foreach (UIImageButton button in mAllButtons)
        {
            if(button.name == "ButtonEnergy")
            {
                energyButton = button;
                break;
            }
        }
        if(energyButton == null)
        {
            Debug.LogError("ButtonEnergy could not be found in MainUITopBar.mAllButtons!");
        }

        mGiftingButton.gameObject.layer = energyButton.gameObject.layer;
        mGiftingButton.transform.parent = energyButton.transform.parent;
        mGiftingButton.transform.position = energyButton.transform.position;
        mGiftingButton.transform.position += new Vector3(-108f, -11.5f);
        // This name has to match the ProcessButton case label, because the name becomes the
        // button's user data.
        mGiftingButton.gameObject.name = "ButtonAndroidGifting";
        mAllButtons.Add(mGiftingButton);
    }

    /// <summary>
    /// Passes only "ButtonBack" on to ProcessButton. Every other id is ignored.
    /// </summary>
    public void ProcessAndroidButton(UIImageButton button, string userData)
    {
        switch (userData)
        {
            case "ButtonBack":
                ProcessButton(button, userData);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Switches on the button's GameObject name. The back button hides itself before its delegate
    /// runs, and the bank button sets SwitchToBank before its delegate runs.
    /// </summary>
    private void ProcessButton(UIImageButton button, string userData)
    {
        switch (userData)
        {           
            case "ButtonAndroidGifting":
                Zenmetor.Plugins.AAds.Gifting.Launch();
                break;
            case "ButtonBack":
                SetStatusForBackButton(false);
                if (mBackButtonDelegate != null)
                {
                    mBackButtonDelegate(button, userData);
                }
                break;
            case "ButtonMap":
                if (mMapButtonDelegate != null)
                {
                    mMapButtonDelegate(button, userData);
                }
                break;
            case "ButtonBuyCurrency":
                SwitchToBank = true;
                if (mBankButtonDelegate != null)
                {
                    mBankButtonDelegate(button, userData);
                }                
                break;                              
            case "MoreGamesButton":
                Zenmetor.Plugins.AInAppPurchase.Marketplace.LaunchGetMoreGames();
                AnalyticsEvents.EnteredMoreGames();
                break;
            case "ButtonEnergy":
                ShowEnergyPopUp(button, userData);
                break;
            default:
                break;
        }

        // Plays the click sound for every press, including ids that match no case.
        Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
    }

    /// <summary>
    /// Linear search by GameObject name. Returns the first match, or null if there is none.
    /// </summary>
    private UIImageButton GetButton(string id)
    {
        for (int i = 0; i < mAllButtons.Count; ++i)
        {
            if (mAllButtons[i].gameObject.name == id)
            {
                return mAllButtons[i];
            }
        }

        return null;
    }

    #endregion

    /// <summary>
    /// Pop up that appears to top using up or recharge their remaining energy
    /// </summary>
    /// <param name="button"></param>
    /// <param name="userData"></param>
    public static void ShowEnergyPopUp(UIImageButton button, string userData)
    {
        PopUpTwoButton popUp = Main.Instance.PopUpUIManager.InitializePopUpBuyEnergy();

        popUp.SetNoText(LocaleManager.GetString("energy_cancel"));

        popUp.SetDelegates(BuyEnergy, CancelEnergy, null, null);
        popUp.GetComponent<PopUpBuyEnergyComponents>().SetUpdateDelegate(UpdateEnergyPopUp, popUp);
    }

    public static void UpdateEnergyPopUp(PopUpTwoButton popUp)
    {
        System.TimeSpan timeRemaining = Singleton<HdEnergyManager>.Instance.GetTimeForFullRefill();
        // TimeSpan.Minutes and Seconds are components, not totals, so 1 h 5 min 3 s shows as 5 and
        // 3.
        string timeString = string.Format(LocaleManager.GetString("energy_minutes_and_seconds"), timeRemaining.Minutes, timeRemaining.Seconds);

        // A zero refill time shows the no-internet text instead of a countdown.
        if (timeRemaining.Ticks == 0)
        {
            popUp.SetUserText(LocaleManager.GetString("energy_no_internet"));
        }
        else
        {
            popUp.SetUserText(string.Format("{0} {1}.", LocaleManager.GetString("energy_refill"), timeString));
        }
        
        PopUpBuyEnergyComponents comp = popUp.GetComponent<PopUpBuyEnergyComponents>();
        // When energy is full, the user text set above is cleared and the enabled purchase
        // controls are swapped for the disabled ones.
        if (Singleton<HdEnergyManager>.Instance.CurrentEnergy == Singleton<HdEnergyManager>.Instance.MaxEnergy)
        {
            popUp.SetUserText(string.Empty);
            comp.mCost.enabled = false;
            comp.mGoldIcon.enabled = false;
            comp.mOverlay.enabled = false;
            comp.mPurchaseEnabled.gameObject.SetActive(false);
            comp.mPurchaseDisabled.gameObject.SetActive(true);
            comp.mPurchaseDisabledText.Text = LocaleManager.GetString("energy_full_caps");
        }
        else
        {
            popUp.SetYesText(LocaleManager.GetString("energy_refill_now"));
            comp.mCost.enabled = true;
            comp.mCost.Text = Main.Instance.Settings.GetInt("EnergyCostHardCurrency").ToString();
            comp.mGoldIcon.enabled = true;
            comp.mOverlay.enabled = true;
            comp.mPurchaseEnabled.gameObject.SetActive(true);
            comp.mPurchaseDisabled.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Closes the top pop-up and clears the energy manager's full-refill callback.
    /// </summary>
    private static void CancelEnergy(System.Object obj)
    {
        Main.Instance.PopUpUIManager.DestroyTOS();
        Singleton<HdEnergyManager>.Instance.OnFullyReplenished = null;
    }

    /// <summary>
    /// Buys full amount of energy
    /// </summary>
    /// <param name="obj"></param>
    private static void BuyEnergy(System.Object obj)
    {
        Main.Instance.PopUpUIManager.DestroyTOS();

        int energyCost = Main.Instance.Settings.GetInt("EnergyCostHardCurrency").Value;
        if (energyCost > Main.Instance.playerProfile.CurrentHardCurrency)
        {
            PluginUtils.TrackInsufficientFundsHc();
            // Subscribed before the store opens so that a completed purchase can finish the
            // refill. OnIAPCompleted removes itself afterwards.
            Main.Instance.playerProfile.eventOnIAPCompleted += OnIAPCompleted;

            // The world map opens its own store panel. Any other game mode uses the in-game store,
            // and closing that store hides the top bar and shows the pre-result screen again.
            FrontEndWorldMap worldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
            if (worldMap != null)
            {
                worldMap.WorldMapUIManager.SetVisibilityOfTOS(false);
                worldMap.WorldMapUIManager.InitializeStorePanel(UIState.BANK);
            }
            else
            {
                Main.Instance.PreResultScreenUIManager.SetVisibilityOfTOS(false);
                Main.Instance.GamePlayUIManager.DestroyStack();
                StorePanelUI store = Main.Instance.GamePlayUIManager.InitializeInGameStorePanel();
                store.SetCloseDelegate(() =>
                {
                    Main.Instance.UITopBar.Visible = false;
                    Main.Instance.PreResultScreenUIManager.SetVisibilityOfTOS(true);
                    Main.Instance.GamePlayUIManager.DestroyStack();
                });
            }
        }
        else
        {
            PopUpTwoButton popUp = Main.Instance.PopUpUIManager.InitializePopUpTwoButton();
            popUp.SetTitle(LocaleManager.GetString("buy_confirmation"));
            string text = string.Format(LocaleManager.GetString("buy_user_data"), LocaleManager.GetString("energy"));
            popUp.SetUserText(text);
            // Yes closes the confirmation and spends the cost read above. No only closes it.
            popUp.SetDelegates((System.Object o) =>
            {
                Main.Instance.PopUpUIManager.DestroyTOS();
                CompleteEnergyPurchase(energyCost);
            },
            (System.Object o) =>
            {
                Main.Instance.PopUpUIManager.DestroyTOS();
            },
            null, null);
        }
    }

    /// <summary>
    /// The result argument is not checked; only the new balance decides whether the refill happens.
    /// It then unsubscribes, so it runs once for each subscription.
    /// </summary>
    private static void OnIAPCompleted(string packIAPId, PluginIap.Result result)
    {
        int energyCost = Main.Instance.Settings.GetInt("EnergyCostHardCurrency").Value;
        if (energyCost <= Main.Instance.playerProfile.CurrentHardCurrency)
        {
            CompleteEnergyPurchase(energyCost);
        }

        Main.Instance.playerProfile.eventOnIAPCompleted -= OnIAPCompleted;
    }

    private static void CompleteEnergyPurchase(int energyCostHardCurrency)
    {
        // Deducts the cost by adding its negative, then refills energy and saves the profile.
        Main.Instance.playerProfile.AddHardCurrency(-energyCostHardCurrency, PlayerClientProfile.EconomyType.Mission, "Energy", "Energy", false);
        Singleton<HdEnergyManager>.Instance.FullyReplenish();
        Main.Instance.playerProfile.Save();
    }
}
