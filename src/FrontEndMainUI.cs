/*
 * Builds and runs the front-end main menu: it wires the menu buttons to a name-based dispatcher,
 * adds the Google Play Games sign-in, leaderboards, achievements and user-name buttons, and keeps
 * them in step with the sign-in state on every frame. Start does the one-time setup, in an order
 * that matters. OnEnable reapplies the top bar, camera and music each time the menu is shown.
 * Update polls for the option panel closing, rechecks sign-in and fills in the player name. Static
 * flags and Main's static fields carry state between frames and between instances.
 */
using UnityEngine;
using System.Collections.Generic;
using static AJavaTools;
using Zenmetor.Plugins.AInAppPurchase;
using Zenmetor.Plugins.ASocial;

public class FrontEndMainUI : MonoBehaviour
{
    public List<UIImageButton> mAllButtons;
    public GameObject mOptionPanel;
	public GameObject mMoreGameBadge;
    public GameObject mBottomAnchorObjects;
    public UISysFontLabel mTeamHerculesText;

	// Social Buttons
	public UIImageButton _buttonSocialSignIn;
	public UIImageButton _buttonLeaderboards;
	public UIImageButton _buttonAchievements;
	public UIImageButton _buttonUserName;

	/// <summary>
	/// Set to true at the start of CheckGoogleSignInButtonState and back to false at its end; while
	/// it is true, further calls return at once.
	/// </summary>
	public static bool _checkGoogleSignInButtonStateInProgress;
	/// <summary>
	/// While this is true, UpdateGooglePlayerName keeps trying to read the display name. It is
	/// cleared once a non-empty name has been shown. CheckGoogleSignInButtonState sets it back to
	/// true on every call while the player is signed in.
	/// </summary>
	public static bool _updatePlayerName=true;
	
    private static FrontEndMainUI _instance;
    /// <summary>
    /// Static, so the "game_launch" placement in Start is shown only once for all instances of this
    /// menu.
    /// </summary>
    private static bool msShownGameLaunch = false;
	
	private UISysFontLabel mBadgeText;
    private OptionPanelUI mOptionPanelUI;
    /// <summary>
    /// Set when an option-style button takes over the screen. Update then waits for mOptionPanel to
    /// become inactive before it restores camera touch and the bottom buttons.
    /// </summary>
    private bool mOptionButtonClicked = false;
	
	
    /// <summary>
    /// Falls back to a scene search when no instance has been cached yet. Start overwrites the
    /// cache with this component.
    /// </summary>
    public static FrontEndMainUI Instance {
        get {
            if(_instance == null)
            {
                _instance = (FrontEndMainUI) FindObjectOfType(typeof(FrontEndMainUI));
            }
            return _instance;
        }

    }
	
	/// <summary>
	/// Runs each time the menu is enabled, so returning to it restores the top bar, the main-screen
	/// camera and the menu music. UITopBar is null-checked here because Start only calls
	/// InitializeMainUITopBar after this first runs.
	/// </summary>
	void OnEnable()
	{
		if(Main.Instance.UITopBar != null)
		{
			Main.Instance.UITopBar.Visible = true;
			Main.Instance.UITopBar.SetStatusForBackButton(false);
			Main.Instance.UITopBar.SetBankButtonDelegate(ProcessBankButton);
		}
		
		// Camera and screen state are only touched when the current game mode really is a
		// FrontEndWorldMap; for any other mode this step is skipped.
		FrontEndWorldMap lMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
		if(lMap != null)
		{
			lMap.CurrentScreen = FrontEndWorldMap.eScreen.Main;
			lMap.SetToFrontEndCamera();
			FrontEndMainUI.SetCameraUsesTouch(true);
		}
		Singleton<SoundManager>.Instance.PlayMenuBGM(0.35f);

		AnalyticsEvents.EnteredMainScreen();
		if(Main.Instance.UITopBar != null)
		{
			Main.Instance.UITopBar.SetStateForMoreGameButtons(false);
		}
	}

	/// <summary>
	/// Does nothing unless the camera controller's behaviour is a CameraPathFreeLookBehaviour.
	/// </summary>
	private static void SetCameraUsesTouch(bool useTouch)
	{
		var behaviour = Main.Instance.CameraController.Behaviour as CameraPathFreeLookBehaviour;
		if(behaviour != null)
		{
			behaviour.CanUseTouch = useTouch;
		}
	}
	
    // Use this for initialization
    void Start () {

		// Hide Alert UI to show the Logo ( OK, YES, NO, Later )
		GameObject lGO = GameObject.Find("Alert");
		lGO.SetActive( false );
		
		// Update IAP items list.
		Singleton<PluginManager>.Instance.Iap.QueryOwnedItems();
		
        // Cached before InitSocialButton, which reads mAllButtons through Instance.
        _instance = this;
        
        // Must run before the loop below: it appends the three Google Play buttons to mAllButtons,
        // so they also get ProcessButton as their release handler.
        InitSocialButton();
        
        mBadgeText = mMoreGameBadge.GetComponentInChildren<UISysFontLabel>();
        for(int i = 0; i < mAllButtons.Count; ++i)
        {
            // The GameObject name is passed as userData, and ProcessButton switches on it.
            // Renaming a button in the scene therefore breaks its case.
            mAllButtons[i].SetOnReleased(ProcessButton, mAllButtons[i].gameObject.name);
        }
        mOptionPanel.SetActive(false);
        
        // Pins the bottom button group to the screen's bottom anchor.
        UIAnchor lAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom);
        mBottomAnchorObjects.transform.position = lAnchor.gameObject.transform.position;

		Main.Instance.InitializeMainUITopBar();
		Main.Instance.UITopBar.Visible = true;
		Main.Instance.UITopBar.SetStatusForBackButton(false);
		Main.Instance.UITopBar.SetBankButtonDelegate(ProcessBankButton);
		
		if( !Marketplace.IsSupported(StoreCapability.MoreGames) )
		{
			RemoveMoreGames();
		}
		
		if( !msShownGameLaunch )
		{
			PluginUtils.ShowPlacement("game_launch");
			msShownGameLaunch = true;
		}
		
		Main.Instance.UITopBar.SetStateForMoreGameButtons(false);
		
		// Set Team Hercules Web site
		if(Main.Instance.Settings != null)
		{
			// The "team_hercules" setting, when present, replaces the text of mTeamHerculesText.
			SettingsString lTeamHercWebsite = Main.Instance.Settings.GetString("team_hercules");
			if(lTeamHercWebsite != null)
			{
				mTeamHerculesText.Text = lTeamHercWebsite.Value;
				mTeamHerculesText.ForceUpdate = false;
			}
		}
			
		// UpdateGooglePlayerName does nothing until this flag is set.
		Main._loaded = true;
		
		Main.Instance.UpdateGoogleAchievementsFromSaveData ();
    }
	
    // Update is called once per frame
    void Update () 
    {
        // Polls each frame. For example, after "TeamHercButton" the panel is never opened, so on
        // the next frame touch and buttons come straight back.
        if (mOptionButtonClicked == true && mOptionPanel.activeSelf == false)
        {
            mOptionButtonClicked = false;
			FrontEndMainUI.SetCameraUsesTouch(true);
            ActivateAllButtons(true);
        }
        
        CheckGoogleSignInButtonState();
        
        // Since updating the Player Name takes a few frames, we set this to true on MainMenu creation
        // then update the Player Name over the next few frames
        UpdateGooglePlayerName();
		
    }
	
	/// <summary>
	/// A count of 0 or less hides the badge and clears its text. A count of 3 shows the badge with
	/// "3".
	/// </summary>
	public void SetNewGamesText(int count)
	{
		if(count > 0)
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
    /// Only toggles the bottom-anchored group, not each entry of mAllButtons.
    /// </summary>
    public void ActivateAllButtons(bool state)
    {
        mBottomAnchorObjects.SetActive(state);
    }



	
	
	
	
	/////////////////////
	// Google Play stuff
	/////////////////////

    private void InitSocialButton()
    {
        UIImageButton lTempButton = null;
        // Each button is created from its own prefab and is then placed relative to the
        // "MoreGamesButton" entry of mAllButtons.
        _buttonSocialSignIn = HdResources.InstantiateAndGetComponent<UIImageButton> ("UI/Android/GPGS/Prefabs/Button_PGS_SignIn");
		_buttonLeaderboards = HdResources.InstantiateAndGetComponent<UIImageButton> ("UI/Android/GPGS/Prefabs/Button_PGS_Leaderboards");
		_buttonAchievements = HdResources.InstantiateAndGetComponent<UIImageButton> ("UI/Android/GPGS/Prefabs/Button_PGS_Achievements");
		_buttonUserName     = HdResources.InstantiateAndGetComponent<UIImageButton> ("UI/Android/GPGS/Prefabs/Button_PGS_UserName");
		
		LocalizeGoogleSignInButton();
		
        // Find mMoreButton
        foreach(UIImageButton lButton in FrontEndMainUI.Instance.mAllButtons)
        {
            if(lButton.name == "MoreGamesButton")
            {
                lTempButton = lButton;
                break;
            }
        }
        // If we don't find the control, this is a code bug, so log an error and skip the placement
        if (lTempButton==null)
        {
            UnityEngine.Debug.LogError("DDD: MoreGamesButton could not be found in FrontEndMainUI.mAllButtons.");
        }
        else
        {
		    // Set Parent.
            _buttonSocialSignIn.transform.parent = lTempButton.transform.parent;
		    _buttonLeaderboards.transform.parent = lTempButton.transform.parent;
		    _buttonAchievements.transform.parent = lTempButton.transform.parent;
		    _buttonUserName.transform.parent     = lTempButton.transform.parent;
		
            // Set Position
            _buttonSocialSignIn.transform.position = lTempButton.transform.position;
            // These offsets are added to the position of the "MoreGamesButton" entry. Sign-in and
            // user name share nearly the same spot and are never both active, while leaderboards
            // and achievements sit further to the right.
            _buttonSocialSignIn.transform.position += new Vector3(0.25f, 0.35f, 0.3f);

		    _buttonLeaderboards.transform.position = lTempButton.transform.position;
            _buttonLeaderboards.transform.position += new Vector3(0.7f, 0.36f, 0.3f);
		
		    _buttonAchievements.transform.position = lTempButton.transform.position;
            _buttonAchievements.transform.position += new Vector3(0.95f, 0.36f, 0.3f);
		
		    _buttonUserName.transform.position     = lTempButton.transform.position;
            _buttonUserName.transform.position     += new Vector3(0.15f, 0.35f, 0.3f);
        }
		
        _buttonUserName.GetComponentInChildren<UILabel>().shrinkToFit = true;
		
		// Set name
        _buttonSocialSignIn.gameObject.name  = "Button_PGS_SignIn";
		_buttonLeaderboards.gameObject.name  = "Button_PGS_Leaderboards";
		_buttonAchievements.gameObject.name  = "Button_PGS_Achievements";
		
        // Add to List (called by ProcessButton)
        mAllButtons.Add(_buttonSocialSignIn);
		mAllButtons.Add(_buttonLeaderboards);
		mAllButtons.Add(_buttonAchievements);
			
        CheckGoogleSignInButtonState();
    }
	
	private void LocalizeGoogleSignInButton()
	{
		string locale = AJavaTools.DeviceInfo.GetDeviceLocale(); // "Chinese", "French", "German", "Italian" , "Japanese", "Korean", "Portuguese", "Russian", "Spanish"
		
		// Only "en" and the locales listed in the switch change the sprites. Every other locale
		// keeps the prefab's default art.
		if (locale.Equals("en"))
		{
			return;
		}
		
		string buttonBase = "Button_GooglePlus_SignIn_";
		
		switch (locale)
		{
		// Both Chinese locale codes share the simplified-Chinese sprite.
		case "zhcn":
		case "zhhk":
			buttonBase += "Chinese_Simplified";
			break;
		case "French":
			buttonBase += "French";
			break;
		case "German":
			buttonBase += "German";
			break;
		case "Italian":
			buttonBase += "Italian";
			break;
		case "Japanese":
			buttonBase += "Japanese";
			break;
		case "Korean":
			buttonBase += "Korean";
			break;
		case "Portuguese":
			buttonBase += "Portuguese";
			break;
		case "Russian":
			buttonBase += "Russian";
			break;
		case "Spanish":
			buttonBase += "Spanish";
			break;				
		default:
			return;
		}
		
		// For "French" this gives "Button_GooglePlus_SignIn_French.png" and
		// "Button_GooglePlus_SignIn_French_Pressed.png".
		_buttonSocialSignIn.normalSprite  = buttonBase + ".png";
		_buttonSocialSignIn.pressedSprite = buttonBase + "_Pressed.png";
	}
	
	
	
    // Determines what Buttons to show depending on whether we are signed in or not
	public void CheckGoogleSignInButtonState ()
	{
		// Don't use Google Play on Amazon, so return
		if(AJavaTools.Properties.IsBuildAmazon()==true)
		{
			return;
		}

		//Only allow this funcion to run one at a time
		if(_checkGoogleSignInButtonStateInProgress==true)
		{
			return;
		}

		_checkGoogleSignInButtonStateInProgress = true;
		
		// If we're in the MainMenu and not logged in, make sure we show the Sign In Button
		// and  hide the others that we can't actually use until signed in
		if(PlayGameServices.IsSignedIn==true)
		{
			// Signed in: the sign-in button is swapped for the leaderboards, achievements and
			// user-name buttons. Not signed in: the reverse.
			_buttonSocialSignIn.gameObject.SetActive(false);
			_buttonLeaderboards.gameObject.SetActive(true);
			_buttonAchievements.gameObject.SetActive(true);
			_buttonUserName.gameObject.SetActive(true);
			
			// If signed in, Query PlayGameServices Display Name (asynchronously
			//  -- it will take a few frames for the result to be available)
			_updatePlayerName = true;
		}
		// else Hide them if not signed in
		else
		{
			_buttonSocialSignIn.gameObject.SetActive(true);
			_buttonLeaderboards.gameObject.SetActive(false);
			_buttonAchievements.gameObject.SetActive(false);
			_buttonUserName.gameObject.SetActive(false);
		}
		
		_checkGoogleSignInButtonStateInProgress = false;
	}



    // Update the Google PlayerName button if we're logged in and
    //  the internet is available. Show initial value of "Loading..."
    private void UpdateGooglePlayerName()
    {
        // All six conditions must hold. The name is not read while offline, before Main._loaded is
        // set, while the user-name button is hidden or while the option panel is open.
        if(Application.internetReachability != NetworkReachability.NotReachable &&
		   Main._loaded==true &&
		   _updatePlayerName==true && 
		   _buttonUserName.gameObject.activeSelf==true &&
		   mOptionPanel.activeSelf == false && 
		   PlayGameServices.IsSignedIn==true)
        {
			try
			{
				Main._playerName = PlayGameServices.GetDisplayName();
				if (!string.IsNullOrEmpty(Main._playerName))
				{
	                // Names longer than 14 characters are cut to their first 14 characters.
	                if(Main._playerName.Length > 14)
	                {
	                    Main._playerName = Main._playerName.Remove(14);
	                }
	                _buttonUserName.GetComponentInChildren<UILabel>().text       = Main._playerName;
	                _buttonUserName.GetComponentInChildren<UILabel>().shrinkToFit = true;
	                _buttonUserName.GetComponentInChildren<UILabel>().lineWidth   = 0;
	                // The label's x scale shrinks by 0.0075 for each character past 8. A
	                // 12-character name gives 0.13 - 4 × 0.0075 = 0.10, and the 14-character
	                // maximum gives 0.085.
	                if (Main._playerName.Length > 8)
	                {
	                    _buttonUserName.GetComponentInChildren<UILabel>().transform.localScale = 
						new Vector3((0.13f - ((Main._playerName.Length - 8.0f) * 0.0075f )), 0.5f, 1);
	                }

	                // Cleared only after a non-empty name has been shown, so an empty result is
	                // retried on later frames.
	                _updatePlayerName=false;
				}
				else
				{
					// An empty result stores the placeholder "Loading..." in Main._playerName but
					// leaves the label unchanged.
					Main._playerName = "Loading...";
				}
			}
			catch(System.Exception ex)
			{
				HdDebug.Error("DDD: Failed to update Player Name. " + ex);
			}
        }
    }


	/// <summary>
	/// Registered as the top bar's bank delegate in both Start and OnEnable. It hides the TOS
	/// panel, refreshes IAP prices and then opens the store panel in the BANK state.
	/// </summary>
	void ProcessBankButton(UIImageButton button, string userData)
	{
		Main.Instance.IsLastMapAMultiplayerEvent = false;

		var map = Main.Instance.CurrentGameMode as FrontEndWorldMap;
		map.WorldMapUIManager.SetVisibilityOfTOS(false);
		
		Main.Instance.SetIAPPrices();
		map.WorldMapUIManager.InitializeStorePanel(UIState.BANK);
	}

	
	
	/// <summary>
	/// userData is the button's GameObject name given in Start. Names without a case are ignored.
	/// </summary>
	void ProcessButton(UIImageButton button, string userData)
	{
		switch (userData)
		{
		case "NextButton":
			mOptionButtonClicked = false;
			
			//LoadWorldMapMenu
			var map = Main.Instance.CurrentGameMode as FrontEndWorldMap;
			map.WorldMapUIManager.SetVisibilityOfTOS(false);
			map.LoadWorldMapMenu();
			Main.Instance.UITopBar.SetStateForMoreGameButtons(true);
			break;
		case "HeroButton":
            Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
			mOptionButtonClicked = false;
			var map2 = Main.Instance.CurrentGameMode as FrontEndWorldMap;
			map2.WorldMapUIManager.SetVisibilityOfTOS(false);
			map2.LoadAllHeroStoreScreen();
			Main.Instance.UITopBar.SetStateForMoreGameButtons(true);
			break;
		case "MoreGamesButton":
            Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
			mOptionButtonClicked = false;
			mOptionPanel.SetActive(false);
			Marketplace.LaunchGetMoreGames();
			AnalyticsEvents.EnteredMoreGames();
			break;
		// Turns camera touch off and hides the bottom buttons through ShowOptionPanel. Update
		// restores both once the panel is deactivated.
		case "OptionButton":
            Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
			mOptionButtonClicked = true;
			FrontEndMainUI.SetCameraUsesTouch(false);
            ShowOptionPanel();
			break;
		case "TeamHercButton":
			Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
			mOptionButtonClicked = true;
			FrontEndMainUI.SetCameraUsesTouch(false);
			HdUtils.GoToTeamHercPage();
			break;
		// On an Amazon build this calls Amazon.ShowLeaderBoards instead of signing in. The
		// leaderboards and achievements cases do nothing on such builds.
		case "Button_PGS_SignIn":
			if(AJavaTools.Properties.IsBuildAmazon()==true)
			{
				Amazon.ShowLeaderBoards();
			}
			else
			{
				PlayGameServices.SignIn();
			}
			break;
		case "Button_PGS_Leaderboards":
			if(AJavaTools.Properties.IsBuildAmazon()==false)
			{
				PlayGameServices.ShowLeaderboards();
			}
            break;
		case "Button_PGS_Achievements":
			if(AJavaTools.Properties.IsBuildAmazon()==false)
			{
				PlayGameServices.ShowAchievements();
			}
			break;
		}
	}
	
    public void OnYesButtonPressed(object userData)
    {
        Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
        Main.Instance.GamePlayUIManager.DestroyTOS();
    }

    private void ShowPopUp() 
    {
        // Shows a one-button popup with the localized "rewards" title and "no_reward" text.
        // OnOkButtonPressed closes it.
        PopUpTwoButton lPopUp = Main.Instance.PopUpUIManager.InitializePopUpOkButton();
        lPopUp.SetTitle(LocaleManager.GetString("rewards"));
        string lFormattedText = LocaleManager.GetString("no_reward");
        
        lPopUp.SetUserText(lFormattedText);
        lPopUp.SetDelegates(OnOkButtonPressed);
        
    }
    
    private void OnOkButtonPressed(object userData)
    {
        Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
        Main.Instance.PopUpUIManager.DestroyTOS();
    }

    /// <summary>
    /// Hides the TOS panel, loads the multiplayer panel and marks MultiPlayer as the current
    /// screen.
    /// </summary>
    private void LoadMultiplayerPanel()
    {
		var map = Main.Instance.CurrentGameMode as FrontEndWorldMap;
		map.WorldMapUIManager.SetVisibilityOfTOS(false);
		map.LoadMultiplayerPanel();
		
		map.CurrentScreen = FrontEndWorldMap.eScreen.MultiPlayer;
    }
    
    /// <summary>
    /// The screen is marked as Options before the panel is shown, centred and has its
    /// OptionPanelUI.Show called.
    /// </summary>
    private void ShowOptionPanel()
    {
		var map = Main.Instance.CurrentGameMode as FrontEndWorldMap;
		map.CurrentScreen = FrontEndWorldMap.eScreen.Options;
		
        mOptionPanel.SetActive(true);
        ActivateAllButtons(false);
        UIAnchor lAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        mOptionPanel.transform.position = lAnchor.gameObject.transform.position;
        mOptionPanelUI = mOptionPanel.gameObject.GetComponentInChildren<OptionPanelUI>();
        mOptionPanelUI.Show();
    }
	
	/// <summary>
	/// Found by scene object name. The Option button takes the hidden MoreGames button's x, and the
	/// Hero button is placed 0.81 to the right of it, which closes the gap.
	/// </summary>
	public void RemoveMoreGames()
	{
		GameObject lMoreGamesButton = GameObject.Find ("MoreGames");
		lMoreGamesButton.SetActive( false );
		
		GameObject lOptionButton = GameObject.Find ("Option");
		lOptionButton.transform.position = new Vector3(lMoreGamesButton.transform.position.x,
		                                               lOptionButton.transform.position.y,
		                                               lOptionButton.transform.position.z);
		
		GameObject lHeroButton = GameObject.Find ("Hero");
		lHeroButton.transform.position = new Vector3(lOptionButton.transform.position.x+0.81f,
		                                               lHeroButton.transform.position.y,
		                                               lHeroButton.transform.position.z);
	}
}
