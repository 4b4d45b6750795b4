/*
 * Runs the options screen, with its settings, help, about and credits panels, a privacy link and a
 * customer-care button showing a notification badge. Start registers ProcessButton as the release
 * handler of every button, copies the profile's music and sound flags into the platform and the
 * checkboxes, fills the about and help labels, and asks for the credits text; when it arrives,
 * OnCreditLoadedBatchText splits it into cloned labels under the credits grid. ProcessButton
 * clears every selection, marks the pressed button, then hides all panels through
 * SetAllPanelsActiveState(false) before activating one. Update refreshes the badge each frame from
 * Main.numberOfNotifs, so InitCustomerCare must have created the badge first.
 */
using System.Collections.Generic;
using UnityEngine;

public class OptionPanelUI : MonoBehaviour
{
	#region Member Variables

	private static OptionPanelUI m_Instance = null;
	/// <summary>
	/// Falls back to searching the scene for the first OptionPanelUI when no instance is stored
	/// yet; Start overwrites it with this component.
	/// </summary>
	public static OptionPanelUI Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType(typeof(OptionPanelUI)) as OptionPanelUI;
			}
		
			return (m_Instance);
		}
	}

	/// <summary>
	/// Each button's GameObject name is passed to ProcessButton as userData, so these names must
	/// match the cases of its switch.
	/// </summary>
	public List<UIImageButton> mAllButtons;
	/// <summary>
	/// Checkboxes are looked up by GameObject name, "Music" and "Sfx" in Start and through
	/// GetSettingButton.
	/// </summary>
	public List<GameObject> mAllCheckboxes;

	public GameObject mSettingsPanel;
	public GameObject mAboutPanel;
	public GameObject mHelpPanel;
	public GameObject mCreditsPanel;

	public UIGrid mAboutGrid;
	public UIGrid mHelpGrid;
	public UIGrid mCreditGrid;

	public UISysFontLabel mTitle;
	
	/// <summary>
	/// Last selected button; stays null until a button is pressed or the settings panel is first
	/// activated.
	/// </summary>
	private UIImageButton mPrevButton;

	private UISysFontLabel mAboutText;
	private UISysFontLabel mHelpText;
	private UISysFontLabel mCreditsText;
	private UISysFontLabel mPotionText;

	private UISprite mCustomerCareIcon;
	private UISysFontLabel mCustomerCareIconText;

	/// <summary>
	/// These three flags start false on every enable and are set only after the first matching
	/// press has activated its panel, so the grid is reset and repositioned from the second press
	/// onwards.
	/// </summary>
	private bool mCreditButtonPressed;
	private bool mHelpButtonPressed;
	private bool mAboutButtonPressed;
	/// <summary>
	/// Set on the first frame with a touch and never cleared here.
	/// </summary>
	private bool mIsTouched;
	
	#endregion
	
	// Use this for initialization
	void Start()
	{
		m_Instance = this;

		Zenmetor.Plugins.ACustomerSupport.CustomerSupport.QueryNotifications();
		// Must run before the first Update, because UpdateCustomerIcon uses the badge objects
		// created here.
		InitCustomerCare();

		for (int i = 0; i < mAllButtons.Count; i++)
		{
			// The button's own name becomes the userData that ProcessButton switches on.
			mAllButtons[i].SetOnReleased(ProcessButton, mAllButtons[i].gameObject.name);
		}

		// setting on/off
		for (int i = 0; i < mAllCheckboxes.Count; i++)
		{
			// Music button setting
			if(mAllCheckboxes[i].gameObject.name == "Music")
			{
				// The profile stores the flag as an int; only 1 counts as on, any other value is
				// off.
				bool isMusicOn = (Main.Instance.playerProfile.musicEnable == 1 ? true : false);
				Singleton<HdPlatform>.Instance.BGMEnabled = isMusicOn;
				
				SettingsButtonUI button = mAllCheckboxes[i].gameObject.GetComponent<SettingsButtonUI>();
				if(button != null)
				{
					// The key passed here is the same string ProcessButton receives for this
					// checkbox.
					button.SetState("MusicButton", isMusicOn);
				}
			}

			// SFX button setting
			if(mAllCheckboxes[i].gameObject.name == "Sfx")
			{
				bool isSfxOn = (Main.Instance.playerProfile.audioEnable == 1 ? true : false);
				Singleton<HdPlatform>.Instance.SFXEnabled = isSfxOn;
				
				SettingsButtonUI button = mAllCheckboxes[i].gameObject.GetComponent<SettingsButtonUI>();
				if(button != null)
				{
					button.SetState("SfxButton", isSfxOn);
				}
			}
		}

		string aboutText = LocaleManager.GetString("about_text");
		SetAboutText(aboutText);

		string helpText = LocaleManager.GetString("help_text");
		SetHelpText(helpText);
		
		// Credits Text parsing...
		BundleManager.Instance.LoadTextAsync(GameUtils.getConfigPath("ConfigFrontEnd/Credits.txt"),
		                               				new BundleManager.LoadAssetCallback(OnCreditLoadedBatchText),
		                               				BundleJob.AssetType.Config);

		// GameObject.Find searches the whole active scene by name, and the button found is
		// relabelled as customer care.
		GameObject gameCenterButton = GameObject.Find("GameCenterButton");
		if(gameCenterButton != null)
		{
			UISysFontLabel buttonLabel = gameCenterButton.GetComponentInChildren<UISysFontLabel>();
			buttonLabel.Text = LocaleManager.GetString("customer_care");
			buttonLabel.FontSize = 16;
		}
	}
	
	/// <summary>
	/// Clears the press flags so the first Help, Credits or About press after reopening skips the
	/// grid reset.
	/// </summary>
	void OnEnable()
	{
		mCreditButtonPressed = false;
		mAboutButtonPressed = false;
		mHelpButtonPressed = false;
	}

	private void Update()
	{
		// Called every frame, so a change to Main.numberOfNotifs shows on the badge by the next
		// frame.
		UpdateCustomerIcon(Main.numberOfNotifs);
		if(Input.touchCount >= 1)
		{
			mIsTouched = true;
		} else {
			
			// After any touch has been seen, selection is reapplied on every frame without a
			// touch.
			if(mIsTouched)
			{
				SetProperSelectedItem();
			}
		}
	}

	/// <summary>
	/// Matches by GameObject name, so each button sharing mPrevButton's name ends up selected and
	/// all others deselected; does nothing while mPrevButton is null.
	/// </summary>
	public void SetProperSelectedItem()
	{
		if(mPrevButton != null)
		{
			for (int i = 0; i < mAllButtons.Count; i++)
			{
				if(mAllButtons[i].gameObject.name != mPrevButton.gameObject.name)
				{
					mAllButtons[i].Selected = false;
				} else {
					mAllButtons[i].Selected = true;
				}
			}
		}
	}

	/// <summary>
	/// Activates the panel only around the lookup and label write, and always leaves it inactive.
	/// </summary>
	private void SetAboutText(string text)
	{
		mAboutPanel.SetActive(true);

		GameObject obj = HdGameObjectUtils.FindChildRecursively(mAboutPanel, "Text");
		if(obj != null)
		{
			mAboutText = obj.GetComponent<UISysFontLabel>();

			// Stays empty, so the [build_info] placeholder is simply removed.
			string build_info = string.Empty;

			string playerId = Singleton<HdServer>.Instance.PlayerId;
			string changelist = (HdBuildInfo.kChangelist == "unknown") ? "?" : HdBuildInfo.kChangelist;
			
			// Without a CacheManager the version is 0, so an unknown changelist yields "(?/0)".
			int manifestVersion = 0;
			if (Singleton<CacheManager>.Exists)
			{
				CacheManager cacheManager = Singleton<CacheManager>.Instance;
				manifestVersion = cacheManager.GetServerManifestVersion();
			}
			string changelistManifest = string.Format("({0}/{1})", changelist, manifestVersion);

			// Localized strings carry a literal backslash-n sequence, turned here into real
			// newlines.
			text = text.Replace("\\n", "\n");
			text = text.Replace("[version]", AJavaTools.GameInfo.GetVersionName());
			
			// Amazon builds keep the server player id; otherwise a signed-in Play Games display
			// name replaces it, and failing that an error is logged and the server id kept.
			if(AJavaTools.Properties.IsBuildAmazon()) // Amazon doesn't support Device IDs yet
			{
			}
			else if(Zenmetor.Plugins.ASocial.PlayGameServices.IsSignedIn &&
				!string.IsNullOrEmpty(Zenmetor.Plugins.ASocial.PlayGameServices.GetDisplayName()))
			{
				playerId = Zenmetor.Plugins.ASocial.PlayGameServices.GetDisplayName();
			}
			else
			{
				HdDebug.Error("DDD: Failed to update PlayerId. GetDisplayName() = " + Zenmetor.Plugins.ASocial.PlayGameServices.GetDisplayName());
			}
			
			text = text.Replace("[changelist]", changelistManifest);
			text = text.Replace("[buildtime]", HdBuildInfo.kPstTime);
			text = text.Replace("[builddate]", HdBuildInfo.kPstDate);
			text = text.Replace("[playerid]", playerId);
			text = text.Replace("[build_info]", build_info);
			// The build tag is appended after all placeholders are replaced, not substituted.
			text += AJavaTools.Properties.GetBuildTag();
				
			mAboutText.Text = text;
		}
		mAboutPanel.SetActive(false);
	}

	/// <summary>
	/// Same activate, fill, deactivate pattern as SetAboutText, with only newline conversion.
	/// </summary>
	private void SetHelpText(string text)
	{
		mHelpPanel.SetActive(true);

		GameObject obj = HdGameObjectUtils.FindChildRecursively(mHelpPanel, "Text");
		if(obj != null)
		{
			mHelpText = obj.GetComponent<UISysFontLabel>();
			mHelpText.Text = text.Replace("\\n", "\n");
		}
		mHelpPanel.SetActive(false);
	}
	
	/// <summary>
	/// Splits the credits into lines at each carriage return, skipping the first two characters of
	/// the asset, and packs them into labels of at most 16 lines. Example: "..ab\r\ncd\r\n\r\nef"
	/// gives "ab", then "cd" plus a blank line because four break characters follow it, then "ef",
	/// so one final label reads "ab\ncd\n\nef".
	/// </summary>
	private void OnCreditLoadedBatchText(object assetData, string filePath, string assetID)
	{
		TextAsset asset = assetData as TextAsset;
		mCreditsPanel.SetActive(true);
		
		mCreditGrid.IsVariableHeight = true;
		
		GameObject obj = HdGameObjectUtils.FindChildRecursively(mCreditsPanel, "Text");
		if(obj != null)
		{
			mCreditsText = obj.GetComponent<UISysFontLabel>();
			// Clones are copied from this template, so they inherit the 400 pixel limit; the
			// template itself is hidden and only clones appear.
			mCreditsText.MaxHeightPixels = 400;
			obj.SetActive(false);

			string text = asset.text;

			int start = 2;
			int count = 0;

			int lineCount = 0;
			// Blank lines added for paragraph breaks also count toward this limit.
			int maximum = 16;

			string buffer = string.Empty;
			GameObject secondObject = null;
			UISysFontLabel newText = null;

			// Lines ending in a bare newline without a carriage return are not split and stay
			// inside the count.
			for (int i = 2; i < text.Length; i++)
			{
				string str = text.Substring(i, 1);
				if (str != "\r")
				{
					count++;
				}
				else
				{
					// Counts carriage returns and newlines among the next four characters,
					// starting at this one, to learn how much to skip.
					int lineBreakChars = 0;
					for (int j = i; (j < (i + 4)) && (j < text.Length); j++)
					{
						str = text.Substring(j, 1);
						if ((str == "\r") || (str == "\n"))
						{
							lineBreakChars++;
						}
					}
					if (buffer.Length != 0)
					{
						buffer += "\n";
					}

					buffer += text.Substring(start, count);
					// Moves start past the line and its break characters, so the next line begins
					// right after them.
					start = start + count + lineBreakChars;
					count = 0;

					// Minus one because the loop's own increment supplies the last step.
					i += lineBreakChars - 1;
					lineCount++;

					// More than two break characters means an empty line followed, e.g. "\r\n\r\n"
					// gives four.
					if(lineBreakChars > 2) // acts as a new line
					{
						buffer += "\n";
						lineCount++;
					}
				}

				// time to get a new UI element - to prevent lag
				if(lineCount >= maximum)
				{
					// Flushes the 16 lines gathered so far into a new label, keeping each label
					// small.
					secondObject = GameObject.Instantiate(mCreditsText.gameObject) as GameObject;
					secondObject.SetActive(true);
					newText = secondObject.GetComponent<UISysFontLabel>();
					if(newText != null)
					{
						newText.Text = buffer;
						newText.ForceUpdate = false;
						lineCount = 0;
						buffer = string.Empty;
					}
					secondObject.transform.parent = mCreditGrid.gameObject.transform;
					secondObject.transform.localScale = Vector3.one;
					// Placed at z of -2 inside the grid; the grid's Reposition sets the layout
					// later.
					secondObject.transform.localPosition = new Vector3(0,0,-2);
				}
			}

			// Text after the last carriage return is flushed here, since no break ended it.
			if (count > 0)
			{
				if (buffer.Length != 0)
				{
					buffer += "\n";
				}
				buffer += text.Substring(start, count);
			}

			// A final label is always created, even when the last chunk flushed exactly at the
			// limit and the buffer is empty.
			secondObject = GameObject.Instantiate(mCreditsText.gameObject) as GameObject;
			secondObject.SetActive(true);
			newText = secondObject.GetComponent<UISysFontLabel>();
			if(newText != null)
			{
				newText.Text = buffer;
				newText.ForceUpdate = false;
				lineCount = 0;
				buffer = string.Empty;
			}
			secondObject.transform.parent = mCreditGrid.gameObject.transform;
			secondObject.transform.localScale = Vector3.one;
			secondObject.transform.localPosition = new Vector3(0,0,-2);
		}
		// The grid was set to variable height because chunk labels differ in height.
		mCreditGrid.Reposition();
		mCreditsPanel.SetActive(false);
	}
	/// <summary>
	/// Uses the same scan as OnCreditLoadedBatchText but creates one label per line, plus a label
	/// holding a single space for each blank line, in a fixed-height grid.
	/// </summary>
	private void OnCreditLoaded(object assetData, string filePath, string assetID)
	{
		TextAsset asset = assetData as TextAsset;
		mCreditsPanel.SetActive(true);
		mCreditGrid.IsVariableHeight = false;
		
		GameObject obj = HdGameObjectUtils.FindChildRecursively(mCreditsPanel, "Text");
		if(obj != null)
		{
			mCreditsText = obj.GetComponent<UISysFontLabel>();
			obj.SetActive(false);

			string text = asset.text;
			
			int start = 2;
			int count = 0;
			for (int i = 2; i < text.Length; i++)
			{
				string str = text.Substring(i, 1);
				if (str != "\r")
				{
					count++;
				}
				else
				{
					int lineBreakChars = 0;
					for (int j = i; (j < (i + 4)) && (j < text.Length); j++)
					{
						str = text.Substring(j, 1);
						if ((str == "\r") || (str == "\n"))
						{
							lineBreakChars++;
						}
					}

					GameObject instance = GameObject.Instantiate(mCreditsText.gameObject) as GameObject;
					instance.SetActive(true);
					UISysFontLabel script = instance.GetComponent<UISysFontLabel>();
					if(script != null)
					{
						script.Text = text.Substring(start, count);
						script.ForceUpdate = false;
						start = start + count + lineBreakChars;
						count = 0;
						
						// Start and the index only advance when the clone has a label component.
						i += lineBreakChars - 1;
					}
					instance.transform.parent = mCreditGrid.gameObject.transform;
					instance.transform.localScale = Vector3.one;
					instance.transform.localPosition = new Vector3(0,0,-2);

					if(lineBreakChars > 2)
					{	// acts as a new line...
						instance = GameObject.Instantiate(mCreditsText.gameObject) as GameObject;
						instance.SetActive(true);
						script = instance.GetComponent<UISysFontLabel>();
						if(script != null)
						{
							script.Text = " ";
							script.ForceUpdate = false;
						}
						instance.transform.parent = mCreditGrid.gameObject.transform;
						instance.transform.localScale = Vector3.one;
						instance.transform.localPosition = new Vector3(0,0,-2);
					}
				}
			}
		}
		mCreditGrid.Reposition();
		mCreditsPanel.SetActive(false);
	}

	/// <summary>
	/// Hides all four panels, then shows only settings.
	/// </summary>
	public void Show()
	{
		SetAllPanelsActiveState(false);
		ActivateSettingsPanel(true);
	}

	public void ActivateSettingsPanel(bool state)
	{
		if(mSettingsPanel != null)
		{
			mSettingsPanel.SetActive(state);
		}

		// On the first activation no button is selected yet, so the settings button becomes the
		// selection.
		if(state && mPrevButton == null)
		{	// first time, set the correction button...
			for (int i = 0; i < mAllButtons.Count; i++)
			{
				if(mAllButtons[i].gameObject.name == "SettingsButton")
				{
					mAllButtons[i].Selected = true;
					mPrevButton = mAllButtons[i];
					break;
				}
			}
		}

		if(state)
		{	// set the title text
			mTitle.Text = LocaleManager.GetString("optionssettings");
			mTitle.ForceUpdate = false;
		}
	}

	public void ActivateHelpPanel (bool state)
	{
		if(mHelpPanel != null)
		{
			mHelpPanel.SetActive(state);

			if(state && mHelpButtonPressed)
			{
				mHelpGrid.ResetGrid();
				mHelpGrid.Reposition();
			}
		}

		if(state)
		{	// set the title text
			mTitle.Text = LocaleManager.GetString("optionshelp");
			mTitle.ForceUpdate = false;
		}
	}

	public void ActivateCreditsPanel (bool state)
	{
		if(mCreditsPanel != null)
		{
			mCreditsPanel.SetActive(state);

			// Finds any active object named "Text" in the scene, and runs whether state is true or
			// false.
			GameObject obj = GameObject.Find("Text");
			if(obj != null)
			{
				obj.transform.localScale = new Vector3(obj.transform.localScale.x, 2300, obj.transform.localScale.z);
				obj.GetComponent<UISysFontLabel>().MaxHeightPixels = 2300;
			}

			if(state && mCreditButtonPressed)
			{
				mCreditGrid.ResetGrid();
				mCreditGrid.Reposition();
			}
		}

		if(state)
		{	// set the title text
			mTitle.Text = LocaleManager.GetString("optionsCredits");
			mTitle.ForceUpdate = false;
		}
	}

	public void ActivateAboutPanel (bool state)
	{
		if(mAboutPanel != null)
		{
			mAboutPanel.SetActive(state);

			if(state && mAboutButtonPressed)
			{
				mAboutGrid.ResetGrid();
				mAboutGrid.Reposition();
			}
		}

		if(state)
		{	// set the title text
			mTitle.Text = LocaleManager.GetString("optionsabout");
			mTitle.ForceUpdate = false;
		}
	}

	/// <summary>
	/// Calls with false never change the title, so a title set beforehand survives.
	/// </summary>
	private void SetAllPanelsActiveState(bool state)
	{
		ActivateSettingsPanel(state);
		ActivateAboutPanel(state);
		ActivateHelpPanel(state);
		ActivateCreditsPanel(state);
	}

	/// <summary>
	/// Collects the credits grid's children and grandchildren, detaches each and destroys it in
	/// reverse order; detaching takes them out of the grid at once, since Unity destroys objects
	/// only at the end of the frame.
	/// </summary>
	private void DestroyAllChildren()
	{
		List<GameObject > allChildren = new List<GameObject >();
		
		foreach (Transform childTransform in mCreditGrid.transform)
		{
       		GameObject child = childTransform.gameObject;
			allChildren.Add(child);

			foreach (Transform grandchildTransform in child.transform)
			{
       			GameObject grandchild = grandchildTransform.gameObject;
				allChildren.Add(grandchild);
			}
		}
		
		for (int i = allChildren.Count - 1; i >= 0; i--)
		{
			if(allChildren[i] != null)
			{
		    	allChildren[i].transform.parent = null;
		    	GameObject.Destroy(allChildren[i]);
			}
		}
		allChildren.Clear(); 
	}

	#region GUI Event Handlers

	/// <summary>
	/// Only the close button is forwarded; any other key is ignored.
	/// </summary>
	public void ProcessAndroidButton(UIImageButton button, string userData)
	{
		switch(userData)
		{
		case "CloseButton":
			ProcessButton(button, userData);
			break;
		default:
			break;
		}
	}

	private void ProcessButton(UIImageButton button, string userData)
	{
		// Every button except the audio one plays the click sound.
		if(userData != "AudioButton")
		{
			Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
		}
		
		for (int i = 0; i < mAllButtons.Count; i++)
		{
			mAllButtons[i].Selected = false;
		}
		
		button.Selected = true;
		mPrevButton = button;
	
		switch(userData)
		{
		case "CloseButton":
			// Hides the whole options object; enabling it again runs OnEnable and clears the press
			// flags.
			gameObject.SetActive(false);
			break;
		case "SettingsButton":
			SetAllPanelsActiveState(false);
			ActivateSettingsPanel(true);
			break;
		case "HelpButton":		
			SetAllPanelsActiveState(false);
			ActivateHelpPanel(true);
			// Set after activation, so the first press skips the grid reset.
			mHelpButtonPressed = true;
			break;
		case "CreditButton":		
			SetAllPanelsActiveState(false);
			ActivateCreditsPanel(true);
			mCreditButtonPressed = true;
			break;
		case "AboutButton":
			SetAllPanelsActiveState(false);
			ActivateAboutPanel(true);
			mAboutButtonPressed = true;
			break;
		case "PrivacyButton":
			// The title is set before hiding the panels, which is safe because the false calls
			// leave the title alone.
			mTitle.Text = LocaleManager.GetString("optionsprivacy");
			mTitle.ForceUpdate = false;
			SetAllPanelsActiveState(false);
			ShowPrivacy();
			break;
		case "GameCenterButton":
			mTitle.Text = LocaleManager.GetString("customer_care");
			mTitle.ForceUpdate = false;
			SetAllPanelsActiveState(false);
			Zenmetor.Plugins.ACustomerSupport.CustomerSupport.Launch();
			// Clearing the count hides the badge on the next Update.
			Main.numberOfNotifs = 0;
			break;
		case "MusicButton":
			GameObject musicButton = GetSettingButton("Music");
			SettingsButtonUI musicButtonUI = musicButton.GetComponent<SettingsButtonUI>();
			if(musicButtonUI != null)
			{
				// Forwards the key to the checkbox's own SettingsButtonUI.
				musicButtonUI.SetData(userData);
			}
			break;
		case "SfxButton":
			GameObject sfxButton = GetSettingButton("Sfx");
			SettingsButtonUI sfxButtonUI = sfxButton.GetComponent<SettingsButtonUI>();
			if(sfxButtonUI != null)
			{
				sfxButtonUI.SetData(userData);
			}
			break;
		}
	}

	/// <summary>
	/// Shows the leaderboard when logged in, otherwise starts authentication.
	/// </summary>
	private void OnGameCenterPressed()
	{
		if(Singleton<HdGameCenter>.Instance.IsLoggedIn())
		{
			Singleton<HdGameCenter>.Instance.ShowLeaderboard("HERCULES_TOP_FIGHTERS");
		} else {
			Singleton<HdGameCenter>.Instance.AuthenticatePlayer();
		}
	}

	/// <summary>
	/// Opens privacy_url from the settings only when it exists and is not empty; otherwise it only
	/// logs.
	/// </summary>
	private void ShowPrivacy()
	{
		// Get the URL from server settings.
		Settings settings = Main.Instance.Settings;
		SettingsString urlSetting = settings.GetString("privacy_url");
		if (urlSetting != null)
		{
			string url = urlSetting.Value;
			if (string.IsNullOrEmpty(url) == false)
			{
				Application.OpenURL(url);
				HdDebug.Log(string.Format("Opened url '{0}'.", url));
			}
			else
			{
				HdDebug.Log("Privacy url is empty.");
			}
		}
		else
		{
			HdDebug.Log("privacy_url missing from settings.xml.");
		}
	}

	/// <summary>
	/// Returns the first checkbox with that name, or null when none matches.
	/// </summary>
	private GameObject GetSettingButton(string name)
	{
		for (int i = 0; i < mAllCheckboxes.Count; i++)
		{
			if(mAllCheckboxes[i].gameObject.name == name)
			{
				return mAllCheckboxes[i].gameObject;
			}
		}
		return null;
	}

	#endregion
	
	/// <summary>
	/// Creates the badge sprite and count label from resources and attaches them to the button
	/// named GameCenterButton; with no such button they remain unparented, but UpdateCustomerIcon
	/// still toggles them.
	/// </summary>
	public void InitCustomerCare()
	{
		UIImageButton gameCenterButton = null;
		mCustomerCareIcon = HdResources.InstantiateAndGetComponent<UISprite>("Core/GUI/CountBg");
		mCustomerCareIconText = HdResources.InstantiateAndGetComponent<UISysFontLabel>("Core/GUI/SysLabel");

		foreach(UIImageButton button in mAllButtons)
		{
			if(button.name == "GameCenterButton")
			{
				gameCenterButton = button;
				break;
			}
		}

		if(gameCenterButton != null)
		{
			mCustomerCareIcon.transform.parent = gameCenterButton.transform;
			mCustomerCareIcon.transform.position = gameCenterButton.transform.position;
			mCustomerCareIcon.transform.localScale = new Vector3(40,40, 1);
			// After matching the button's world position the local position is zero, so the badge
			// sits at local (80, 21, 0).
			mCustomerCareIcon.transform.localPosition += (new Vector3(80,21, 0));
			
			mCustomerCareIconText.transform.parent = gameCenterButton.transform;
			// One unit lower in z than the sprite, so the count is drawn in front of it.
			mCustomerCareIconText.transform.position = new Vector3(mCustomerCareIcon.transform.position.x, mCustomerCareIcon.transform.position.y, mCustomerCareIcon.transform.position.z - 1);
			mCustomerCareIconText.Text = Main.numberOfNotifs.ToString();
			
			UpdateCustomerIcon(Main.numberOfNotifs);
		}
	}
	
	/// <summary>
	/// Shows the badge with the count when it is above zero; zero or a negative count hides it.
	/// </summary>
	public void UpdateCustomerIcon(int count)
	{
		if(count > 0)
		{
			mCustomerCareIconText.Text = count.ToString();
			mCustomerCareIconText.gameObject.SetActive(true);
			mCustomerCareIcon.gameObject.SetActive(true);
		} else {
			mCustomerCareIconText.gameObject.SetActive(false);
			mCustomerCareIcon.gameObject.SetActive(false);
		}
	}
}
