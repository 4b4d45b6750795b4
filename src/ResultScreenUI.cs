/*
 * Runs the end-of-battle result screen. ResultData must be assigned before Start, because Start
 * reads IsWon and IsTimeOut from it. Start hides the intro counters, snaps the panels to screen
 * anchors, wires each button to ProcessButton using its GameObject name as the key, builds the
 * hero row and the reward panel, sets the defeat texts, starts the particles and updates
 * achievements. Buttons then continue a won fighting pit or go to the world map. Restart either
 * retries for energy or, in a fighting pit, cashes out behind a confirmation pop-up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResultScreenUI : MonoBehaviour
{
    /// <summary>
    /// Panels moved in Start to the world positions of the matching Main UI anchors.
    /// </summary>
    public GameObject							mRightPanel;
	public GameObject							mCenterPanle;
	public GameObject							mBottomLeftPanel;
	public GameObject							mBottomRightPanel;
	public GameObject							mHeroAnchorPoint;
	public GameObject							mHeroPrefab;
	
	public UISysFontLabel						mSCRewardData;
	public UISysFontLabel						mHCRewardData;
	public UISysFontLabel						mUnlockedHeroName;
	
	public UISysFontLabel						mNextButtonText;
	public UISysFontLabel						mRestartButtonText;
	public UISysFontLabel						mEnergyCostText;
	
	public GameObject							mUnlockedHeroRoot;
	public GameObject							mHCRoot;
	public GameObject							mSCRoot;
	public GameObject							mRewardTitle;
	
	public UISysFontLabel						mDefeatDesc;
	public UISysFontLabel						mDefeatTitle;
	public UISysFontLabel						mTimeOutTitle;
	
	/// <summary>
	/// Each button's GameObject name is passed as user data and used as the switch key in
	/// ProcessButton, so names must match the case labels.
	/// </summary>
	public List<UIImageButton> mAllButtons;
	
	public UISysFontLabel mBadgeText;
	public GameObject mMoreGameBadge;
	
	public List<GameObject>						mEmitters;
	
	public UISysFontLabel mTeamHerculesText;
	
	/// <summary>
	/// Assigned through the ResultData property before Start runs.
	/// </summary>
	private ResultData                          mResultData;
	
	/// <summary>
	/// Stops a second press from starting another world map load.
	/// </summary>
	private bool								mGoingToWorldMap;

	private void Start()
	{
		//Hide the intro.
		GameObject lGO = GameObject.Find("Count");
		// GameObject.Find only returns active objects, so both intro objects must exist and be
		// active when the screen starts.
		lGO.SetActive(false);
		
		lGO = GameObject.Find("CountBg");
		lGO.SetActive(false);
		
		mGoingToWorldMap = false;
		
		UIAnchor lAnchorRight = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Right);
		mRightPanel.transform.position = lAnchorRight.gameObject.transform.position;
		
		UIAnchor lAnchorCenter = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
		mCenterPanle.transform.position = lAnchorCenter.gameObject.transform.position;
	
		UIAnchor lAnchorBottomLeft = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomLeft);
		mBottomLeftPanel.transform.position = lAnchorBottomLeft.gameObject.transform.position;
		
		UIAnchor lAnchorBottomRight = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomRight);
		mBottomRightPanel.transform.position = lAnchorBottomRight.gameObject.transform.position;
		
		for(int i = 0; i < mAllButtons.Count; ++i)
		{
			mAllButtons[i].SetOnReleased(ProcessButton, mAllButtons[i].gameObject.name);
		}
		
		SetHeroData();
		SetReward();
		if(mEnergyCostText != null)
		{
			// The cost shown is the energy needed for the selected mission's type, the same value
			// Restart checks.
			mEnergyCostText.Text = HdEnergyManager.GetEnergyRequirementForMissionType(Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentMissionData.MissionType).ToString();
			mEnergyCostText.ForceUpdate = false;
		}
		
		if(CombatController.Instance != null)
			CombatController.Instance.GameplaySounds.OnResultScreen();
		
		if(mResultData.IsWon == false)
		{
			PluginUtils.TrackMissionFailed();
			
			// The defeat texts are set only when all three labels are assigned. Time-out shows its
			// own title; any other loss shows the defeat title.
			if(mDefeatDesc != null && mDefeatTitle != null && mTimeOutTitle != null)
			{
				if(mResultData.IsTimeOut)
				{
					mDefeatDesc.Text = LocaleManager.GetString("defeat_time_out");
					mDefeatDesc.ForceUpdate = false;
					
					mDefeatTitle.gameObject.SetActive(false);
					mTimeOutTitle.gameObject.SetActive(true);
					
					mTimeOutTitle.Text = LocaleManager.GetString("time_out_title");
					mTimeOutTitle.ForceUpdate = false;
				}
				else
				{
					mDefeatDesc.Text = LocaleManager.GetString("defeat_desc");
					mDefeatDesc.ForceUpdate = false;
					
					mDefeatTitle.Text = LocaleManager.GetString("defeat_title");
					mDefeatTitle.ForceUpdate = false;
					
					mDefeatTitle.gameObject.SetActive(true);
					mTimeOutTitle.gameObject.SetActive(false);
					
					mDefeatTitle.Text = LocaleManager.GetString("defeat_title");
					mDefeatTitle.ForceUpdate = false;
				}
			}
		}
		
		for(int i = 0; i < mEmitters.Count; ++i)
		{
			if(mEmitters[i] != null)
			{
				// Plays the first ParticleSystem found under each emitter.
				ParticleSystem lListPS = mEmitters[i].GetComponentInChildren<ParticleSystem>();
				if(lListPS != null && lListPS.particleSystem != null)
				{
					lListPS.particleSystem.Play();
				}
			}
		}
		
		if(Main.Instance.Settings != null)
		{
			// The text is filled only if the setting exists; otherwise the label keeps its
			// authored text.
			SettingsString lMessage = Main.Instance.Settings.GetString("team_hercules");
			if(lMessage != null)
			{
				mTeamHerculesText.Text = lMessage.Value;
				mTeamHerculesText.ForceUpdate = false;
			}
		}
		
		Main.Instance.playerProfile.ChallengeSystem.UpdateGoogleAchievements();
		Main.Instance.playerProfile.ChallengeSystem.UpdateTopFighterLeaderBoard();
	}
	
	private void Update()
	{
	}
	
	/// <summary>
	/// A positive count shows the badge with the number. Zero or a negative count hides the badge
	/// and clears its text.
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
		
		mBadgeText.ForceUpdate = false;
	}

    /// <summary>
    /// Lays out the selected heroes left to right under the anchor, 100 units apart. The start x
    /// depends on the count: 1 hero sits at 135 (350/2-40); 2 heroes at about 86.7 and 186.7
    /// (350/3-30); 3 heroes at 30, 130 and 230. Any other count starts at 0.
    /// </summary>
    public void SetHeroData()
	{
		PlayerInfoData[] lSelectedPlayers = Main.Instance.playerProfile.PlayerManager.SelectedPlayers;
		
		Vector3 lHeroPosition = Vector3.zero;
		Vector3 lDifferenceVector = new Vector3(100.0f, 0.0f, 0.0f);
		float width = 350.0f;
		int lSize = lSelectedPlayers.Length;
		
		if(lSize == 1)
		{
			lHeroPosition = new Vector3(width/2.0f - 40.0f, 0.0f, 0.0f);
		}
		else if(lSize == 2)
		{
			lHeroPosition = new Vector3(width/3.0f - 30.0f, 0.0f, 0.0f);
		}
		else if(lSize == 3)
		{
			lHeroPosition = new Vector3(30.0f, 0.0f, 0.0f);;
		}

		for(int i = 0; i < lSize; ++i)
		{
			GameObject lButton = Object.Instantiate(mHeroPrefab) as GameObject;
			lButton.SetActive(true);
			
			HeroItemUI lHeroUI = lButton.GetComponent<HeroItemUI>();
			if(lHeroUI != null)
			{
				lHeroUI.HeroData = lSelectedPlayers[i].HeroData;
			}
			
			lButton.transform.parent = mHeroAnchorPoint.transform;
			lButton.transform.localPosition = lHeroPosition;
			lButton.transform.localScale = Vector3.one;
			lHeroPosition += lDifferenceVector;
		}
	}
	
	/// <summary>
	/// Fills button labels and reward amounts from the current battle and mission. A won fighting
	/// pit shows leaderboard total points as soft currency and no hard currency. Other wins hide
	/// Restart and show the mission reward. A defeat shows zero in pit and contract fights,
	/// otherwise a consolation amount.
	/// </summary>
	public void SetReward()
	{
		HdReward lMissionReward = Main.Instance.playerProfile.LabourManager.CurrentBattleData.Reward;
		HdReward lConsolationReward = Main.Instance.playerProfile.LabourManager.CurrentBattleData.ConsolationReward;
		MissionData lMissionData = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentMissionData;

		int lSCRewardValue = 0;
		int lHCRewardValue = 0;
		if(mResultData.IsWon)
		{
			if(lMissionData.MissionType == eMissionType.FightingPit)
			{
				mNextButtonText.Text = LocaleManager.GetString("next");
				mNextButtonText.ForceUpdate = false;
				
				mRestartButtonText.Text = LocaleManager.GetString("cashOutText");
				mRestartButtonText.ForceUpdate = false;
				
				FightingPitScore.LeaderBoardScoreData lLeaderboardScoreData = Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().ScoreData.GetScoreForLeaderboard();
				lSCRewardValue = lLeaderboardScoreData.TotalPoints;
				lHCRewardValue = 0;
			}
			else
			{
				// Any non-pit win hides Restart; the pit keeps it, relabelled as cash out.
				UIImageButton lRestartButton = GetButton("RestartButton");
				if(lRestartButton != null)
				{
					lRestartButton.gameObject.SetActive(false);
				}
				
				lSCRewardValue = lMissionReward.SoftCurrency;
				lHCRewardValue = lMissionReward.HardCurrency;
			}
			
			if(lMissionData.MissionType == eMissionType.ContractFight)
			{
				mNextButtonText.Text = LocaleManager.GetString("worldmap");
				mNextButtonText.ForceUpdate = false;
			}
			
			// A hero is shown as unlocked only when the mission reward names one.
			if(lMissionReward != null && !string.IsNullOrEmpty(lMissionReward.HeroName))
			{
				mUnlockedHeroRoot.SetActive(true);
				
				HeroData lHeroData = Singleton<HdHeroDataManager>.Instance.GetDataById(lMissionReward.HeroName);
				HeroItemUI lHeroUI = mUnlockedHeroRoot.GetComponentInChildren<HeroItemUI>();
				
				if(lHeroUI != null)
				{
					lHeroUI.HeroData = lHeroData;
				}
				
				mUnlockedHeroName.Text = LocaleManager.GetString(lHeroData.DisplayName);
				mUnlockedHeroName.ForceUpdate = false;
			}
			else
			{
				mUnlockedHeroRoot.SetActive(false);
				mUnlockedHeroName.Text = string.Empty;
				mUnlockedHeroName.ForceUpdate = false;
			}
			
			// On a win the soft currency label is updated only for a positive value; otherwise it
			// keeps its existing text.
			if(lSCRewardValue > 0)
			{
				mSCRewardData.Text = HdUtils.GetStringForCostAmount(lSCRewardValue);
				mSCRewardData.ForceUpdate = false;
			}
			
			if(lHCRewardValue > 0)
			{
				mHCRoot.SetActive(true);
				mHCRewardData.Text = HdUtils.GetStringForCostAmount(lHCRewardValue);
				mHCRewardData.ForceUpdate = false;
			}
			else
			{
				mHCRoot.SetActive(false);
			}
		}
		else
		{
			mUnlockedHeroRoot.SetActive(false);
			mNextButtonText.Text = LocaleManager.GetString("next");
			mNextButtonText.ForceUpdate = false;
			
			if(lMissionData.MissionType == eMissionType.FightingPit)
			{
				lSCRewardValue = 0;
				lHCRewardValue = 0;
				mSCRewardData.Text = HdUtils.GetStringForCostAmount(lSCRewardValue);
				mSCRewardData.ForceUpdate = false;
				
				UIImageButton lRestartButton = GetButton("RestartButton");
				if(lRestartButton != null)
				{
					lRestartButton.gameObject.SetActive(false);
				}
			}
			else if(lMissionData.MissionType == eMissionType.ContractFight)
			{
				lSCRewardValue = 0;
				lHCRewardValue = 0;
				mSCRewardData.Text = HdUtils.GetStringForCostAmount(lSCRewardValue);
				mSCRewardData.ForceUpdate = false;
				
				mNextButtonText.Text = LocaleManager.GetString("worldmap");
				mNextButtonText.ForceUpdate = false;
			}
			else if(lConsolationReward != null)
			{
				lSCRewardValue = lConsolationReward.SoftCurrency;
				lHCRewardValue = lConsolationReward.HardCurrency;
			}
			else
			{
				SettingsFloat lSCConsolationSetting = Main.Instance.Settings.GetFloat("SCConsolation");
				if(lSCConsolationSetting != null)
				{
					// The product is truncated by the int cast. For example, 333 soft currency
					// with a multiplier of 0.1 gives 33.3, shown as 33. A missing setting leaves
					// the value at 0.
					lSCRewardValue = (int)((float)lMissionReward.SoftCurrency * lSCConsolationSetting.Value);
				}
				
				SettingsFloat lHCConsolationSetting = Main.Instance.Settings.GetFloat("HCConsolation");
				if(lHCConsolationSetting != null)
				{
					lHCRewardValue = (int)((float)lMissionReward.HardCurrency * lHCConsolationSetting.Value);
				}
			}
			mRewardTitle.gameObject.SetActive(true);
			// After a defeat the soft currency row is always shown, even when the value is 0. The
			// hard currency row appears only for a positive value.
			mSCRoot.SetActive(true);
			mSCRewardData.Text = HdUtils.GetStringForCostAmount(lSCRewardValue);
			mSCRewardData.ForceUpdate = false;
			
			if(lHCRewardValue > 0)
			{
				mRewardTitle.gameObject.SetActive(true);
				mHCRoot.SetActive(true);
				mHCRewardData.Text = HdUtils.GetStringForCostAmount(lHCRewardValue);
				mHCRewardData.ForceUpdate = false;
			}
			else
			{
				mHCRoot.SetActive(false);
			}
		}
	}
	
	public ResultData ResultData
	{ 
		get
		{
			return mResultData;
		}
		set
		{
			mResultData = value;
		}
	}
	
	/// <summary>
	/// Only Next is honoured from this path; any other key is ignored.
	/// </summary>
	public void ProcessAndroidButton(UIImageButton button, string userData)
	{
		switch(userData)
		{
		case "NextButton":
			ProcessButton(button, userData);
			break;
		default:
			break;
		}
	}

    private void ProcessButton(UIImageButton button, string userData)
	{
		// The click sound plays for every button, including unknown keys.
		Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
		
		switch(userData)
		{
		case "NextButton":
		{
			Main.Instance.playerProfile.PlayerManager.UnstackPlayersIfStacked();
			// A won fighting pit stays in combat: it clears the pop-up, gameplay and pre-result
			// stacks and moves to the next stage. Every other case leaves for the world map.
			if(Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit && mResultData.IsWon == true)
			{
				Main.Instance.PopUpUIManager.DestroyStack();
				Main.Instance.GamePlayUIManager.DestroyStack();
				Main.Instance.PreResultScreenUIManager.DestroyStack();
				CombatController.Instance.ProceedToNextFightingPitStage();
				Main.Instance.UITopBar.Visible = false;
			}
			else
			{
				Main.Instance.PreResultScreenUIManager.DestroyStack();
				OnPressWorldMap();
			}
		}
		break;

		case "MoreGamesButton":
			Zenmetor.Plugins.AInAppPurchase.Marketplace.LaunchGetMoreGames();
			AnalyticsEvents.EnteredMoreGames();
			break;
		case "TeamHerc":
			HdUtils.GoToTeamHercPage();
			break;
		case "RestartButton":
		{
			// Outside a fighting pit, restarting costs energy. With enough energy it restarts at
			// once. Otherwise it registers a one-shot callback that clears itself and then
			// restarts once energy is fully replenished, and shows the energy pop-up. In a pit
			// this button is cash out.
			if(!Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
			{
				int lEnergyRequirement = HdEnergyManager.GetEnergyRequirementForMissionType(Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentMissionData.MissionType);
				if(lEnergyRequirement <= Singleton<HdEnergyManager>.Instance.CurrentEnergy)
				{
					Main.Instance.StartCoroutine(DoRestartCo());
				}
				else
				{
					Singleton<HdEnergyManager>.Instance.OnFullyReplenished = delegate
					{
						Singleton<HdEnergyManager>.Instance.OnFullyReplenished = null;
						Main.Instance.StartCoroutine(DoRestartCo());
					};
					
					MainUITopBar.ShowEnergyPopUp(null, string.Empty);
				}
			}
			else
			{
				OnCashoutPressed();
			}
		}
		
		break;
		}
	}
	
	/// <summary>
	/// Hides the TOS while the confirmation is up; both answers restore its visibility and then
	/// destroy it.
	/// </summary>
	private void OnCashoutPressed()
	{
		Main.Instance.PreResultScreenUIManager.SetVisibilityOfTOS(false);
		PopUpTwoButton lConfirmationPopup = Main.Instance.PreResultScreenUIManager.InitializePopUpTwoButton();
		lConfirmationPopup.SetTitle(LocaleManager.GetString("warning"));

		string lText = LocaleManager.GetString("cash_out_confirmation");
		lConfirmationPopup.SetUserText(lText);
		lConfirmationPopup.SetDelegates(OnOkPressed, OnCancelPressed, null, null);
	}
	
	/// <summary>
	/// Records the analytics, cashes out, then replaces the TOS with the friends leaderboard.
	/// </summary>
	private void OnOkPressed(object userData)
	{
		Main.Instance.PreResultScreenUIManager.SetVisibilityOfTOS(true);
		AnalyticsEvents.PitFinished();
		CashOutAllFightingPitEarnings();
		Main.Instance.PreResultScreenUIManager.DestroyTOS();
		Main.Instance.PreResultScreenUIManager.CreateFriendsLeaderboard();
		
		PluginUtils.TrackMissionCompleted();
	}
	
	private void OnCancelPressed(object userData)
	{
		Main.Instance.PreResultScreenUIManager.SetVisibilityOfTOS(true);
		Main.Instance.PreResultScreenUIManager.DestroyTOS();
	}
	
	private void CashOutAllFightingPitEarnings()
	{
		Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CashOutAllRewardsForFightingPit();
		Main.Instance.PreLoadedSounds.GameplaySounds.OnPurchaseSuccess();
	}
	
	/// <summary>
	/// Started on Main, so it keeps running regardless of this component. It waits for the energy
	/// deduction to finish before clearing the pre-result stack and restarting combat.
	/// </summary>
	IEnumerator DoRestartCo()
	{
		Main.Instance.PopUpUIManager.DestroyStack();
		Main.Instance.GamePlayUIManager.DestroyStack();
		
		int lEnergyRequirement = HdEnergyManager.GetEnergyRequirementForMissionType(Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentMissionData.MissionType);

		yield return Main.Instance.StartCoroutine(Singleton<HdEnergyManager>.Instance.DeductEnergyCo(lEnergyRequirement, false));
		
		Main.Instance.PreResultScreenUIManager.DestroyStack();

		CombatController.Instance.RestartFromResult();
		
		Main.Instance.UITopBar.Visible = false;
	}
	
	private void OnPressWorldMap()
	{
		if(mGoingToWorldMap)
		{
			return;
		}
		
		mGoingToWorldMap = true;
		Main.Instance.LoadWorldMapScene();
	}
	
	/// <summary>
	/// Looks a button up by its GameObject name and returns null when none matches.
	/// </summary>
	private UIImageButton GetButton(string name)
	{
		for(int i = 0; i < mAllButtons.Count; ++i)
		{
			if(mAllButtons[i].gameObject.name == name)
			{
				return mAllButtons[i];
			}
		}
		
		return null;
	}
}
