/*
 * Runs the defeat result screen of a fighting-pit run. Start hides the object named "Alert", moves
 * four panels onto the screen anchors that Main provides, shows the current pit's total
 * leaderboard points and picks a localized failure message. It also sends every button in
 * mAllButtons to ProcessButton, using the button's GameObject name as the key. "NextButton"
 * unstacks players and destroys the pre-result stack, then goes through OnPressWorldMap, where
 * mGoingToWorldMap lets the world map load only once. Other code can call SetNewGamesText to show
 * or hide the more-games badge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Plugins.AInAppPurchase;

//////////////////////////////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// This class is to hold the FightingPit ResultScreen GUI elements and handle their logic.
/// </summary>

public class FightingPitResultScreenDefeatUI : MonoBehaviour
{
	// GO references -----------------------------------------
	public GameObject mRightPanel;
	public GameObject mCenterPanle;
	public GameObject mBottomLeftPanel;
	public GameObject mBottomRightPanel;
	
	public List<UIImageButton> mAllButtons;
	
	public UISysFontLabel mFightingPitScores;
	public UISysFontLabel mRandomMessage;
	public UISysFontLabel mBadgeText;
	public GameObject mMoreGameBadge;
	
	public UISysFontLabel mTeamHerculesText;
	
	private FightingPitScore.LeaderBoardScoreData mStreakScoreData;
	private bool mGoingToWorldMap;
	
	// Use this for initialization
	private void Start() 
	{
		GameObject.Find("Alert").SetActive(false);
		mGoingToWorldMap = false;
		
		UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Right);
		mRightPanel.transform.position = uiAnchor.gameObject.transform.position;
		
		UIAnchor uiActionAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
		mCenterPanle.transform.position = uiActionAnchor.gameObject.transform.position;
		
		UIAnchor uiRightAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomLeft);
		mBottomLeftPanel.transform.position = uiRightAnchor.gameObject.transform.position;
		
		UIAnchor uiBottomRightAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomRight);
		mBottomRightPanel.transform.position = uiBottomRightAnchor.gameObject.transform.position;
		
		SetupFightingPitScoreData();
		
		if(mRandomMessage != null)
		{
			// The integer overload of Random.Range excludes its upper bound, so randomNo is 1 to 4
			// and the key runs from "hero_failure_01" to "hero_failure_04".
			int randomNo = UnityEngine.Random.Range(1,5);
			string code = string.Format("hero_failure_0{0}", randomNo.ToString());
			mRandomMessage.Text = LocaleManager.GetString(code);
		}
		
		for (int count = 0; count < mAllButtons.Count; count++)
		{
			// Each button passes its own GameObject name as userData, so ProcessButton matches on
			// scene object names; a renamed button no longer reaches any case.
			mAllButtons[count].SetOnReleased(ProcessButton, mAllButtons[count].gameObject.name);
		}
		
		if(Main.Instance.Settings != null)
		{
			SettingsString teamHercInfo = Main.Instance.Settings.GetString("team_hercules");
			if(teamHercInfo != null)
			{
				mTeamHerculesText.Text = teamHercInfo.Value;
				mTeamHerculesText.ForceUpdate = false;
			}
		}
	}

	// Update is called once per frame
	private void Update() 
	{
	}
	
	/// <summary>
	/// A count of zero or less hides the badge and clears its text; a count of 3 shows the badge
	/// with "3".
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
	
	private void SetupFightingPitScoreData()
	{
		// Only TotalPoints from the current pit's leaderboard score is shown here; the victory
		// screen shows the full breakdown.
		mStreakScoreData = Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().ScoreData.GetScoreForLeaderboard();
		mFightingPitScores.Text = mStreakScoreData.TotalPoints.ToString();
	}
	
	private void ProcessButton(UIImageButton button, string userData)
	{
		Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
		
		switch(userData)
		{
		// Players are unstacked and the pre-result stack destroyed before the world map load is
		// requested.
		case "NextButton":
			Main.Instance.playerProfile.PlayerManager.UnstackPlayersIfStacked();
			Main.Instance.PreResultScreenUIManager.DestroyStack();
			OnPressWorldMap();
			break;
		case "MoreGamesButton":
			Marketplace.LaunchGetMoreGames();
			AnalyticsEvents.EnteredMoreGames();
			break;
		case "TeamHerc":
			HdUtils.GoToTeamHercPage();
			break;
		}
	}
	
	private void OnPressWorldMap()
	{
		// Repeated presses of Next would otherwise send PitFinished analytics and call
		// LoadWorldMapScene again; the flag is set false only in Start, so later presses return
		// here.
		if(mGoingToWorldMap == true)
		{
			return;
		}
		
		AnalyticsEvents.PitFinished();
		mGoingToWorldMap = true;
		Main.Instance.LoadWorldMapScene();
	}
}
