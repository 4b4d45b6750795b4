/*
 * Fills the victory result screen of a fighting pit. Start places four panels on Main's screen
 * anchors and wires each button to ProcessButton by its GameObject name. It then has
 * SetupFightingPitScoreData write the streak count and the leaderboard score breakdown into
 * labels, and fills the team text from Settings when that entry exists. The title shows the
 * new-high-score text and plays its position tween only when the score data flags a new high
 * score. Next does not load a scene: it shows and then destroys the TOS, opens the friends
 * leaderboard and tracks the mission as completed.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Plugins.AInAppPurchase;

//////////////////////////////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// This class is to hold the FightingPit ResultScreen GUI elements and handle their logic.
/// </summary>

public class FightingPitResultScreenUI : MonoBehaviour 
{
	// GO references -----------------------------------------
	public GameObject mRightPanel;
	public GameObject mCenterPanle;
	public GameObject mBottomLeftPanel;
	public GameObject mBottomRightPanel;
	
	public List<UISysFontLabel> mFightingPitScores;
	public UISysFontLabel mStreakCount;
	public UISysFontLabel mTitle;
	
	public List<UIImageButton> mAllButtons;
	
	public UISysFontLabel mTeamHerculesText;
	
	private FightingPitScore.LeaderBoardScoreData mStreakScoreData;
	public UISysFontLabel mBadgeText;
	public GameObject mMoreGameBadge;

	// Use this for initialization
	private void Start() 
	{
		UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Right);
		mRightPanel.transform.position = uiAnchor.gameObject.transform.position;
		
		UIAnchor uiActionAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
		mCenterPanle.transform.position = uiActionAnchor.gameObject.transform.position;
		
		UIAnchor uiRightAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomLeft);
		mBottomLeftPanel.transform.position = uiRightAnchor.gameObject.transform.position;
		
		UIAnchor uiBottomRightAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomRight);
		mBottomRightPanel.transform.position = uiBottomRightAnchor.gameObject.transform.position;
		
		for (int count = 0; count < mAllButtons.Count; count++)
		{
			// The button's GameObject name becomes userData, so scene names must match the case
			// labels in ProcessButton.
			mAllButtons[count].SetOnReleased(ProcessButton, mAllButtons[count].gameObject.name);
		}
		
		SetupFightingPitScoreData();
		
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
		// The ": " is appended before formatting and the format adds another space, so a streak
		// count of 3 reads as the localized "streak" text, then ":  3" with two spaces.
		mStreakCount.Text = string.Format("{0} {1}", LocaleManager.GetString("streak") + ": ", 
			Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().StreaksCompleted);
		mStreakCount.ForceUpdate = false;
		// A right pivot anchors the label at its right edge, so the text grows leftward as the
		// streak count gets longer.
		mStreakCount.pivot = UIWidget.Pivot.Right;
		
		mStreakScoreData = Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().ScoreData.GetScoreForLeaderboard();
		// The inspector order of mFightingPitScores fixes each label's meaning: index 0 streak
		// bonus, 1 health, 2 time, 3 enemy hits, 4 combo hits, 5 last streak, 6 total. Entries
		// past index 6 fall to default and are left unchanged.
		for(int count = 0; count < mFightingPitScores.Count; count++)
		{
			switch(count)
			{
			case 0 :
				mFightingPitScores[count].Text = mStreakScoreData.StreakBonus.ToString();
				break;
			case 1 :
				mFightingPitScores[count].Text = mStreakScoreData.HealthBonus.ToString();
				break;
			case 2 :
				mFightingPitScores[count].Text = mStreakScoreData.TimeBonus.ToString();
				break;
			case 3 :
				mFightingPitScores[count].Text = mStreakScoreData.EnemyHitPoints.ToString();
				break;
			case 4 :
				mFightingPitScores[count].Text = mStreakScoreData.ComboHitPoints.ToString();
				break;
			case 5 :
				mFightingPitScores[count].Text = mStreakScoreData.LastStreakPoints.ToString();
				break;
			case 6 :
				mFightingPitScores[count].Text = mStreakScoreData.TotalPoints.ToString();
				break;
			default :
				break;
			}
		}
		// Both branches below use this component, so mTitle must carry a TweenPosition.
		TweenPosition tweenPosition = mTitle.GetComponent<TweenPosition>();
		if(mStreakScoreData.NewHighScore == true)
		{
			tweenPosition.enabled = true;
			mTitle.Text = LocaleManager.GetString("new_high_score");
			// Play(true) runs the tween forward from its start, so the high-score title slides
			// into place.
			tweenPosition.Play(true);
		}
		else
		{
			mTitle.Text = LocaleManager.GetString("feedbackPlayerVictory");
			// Turning the tween off keeps the plain victory title from moving.
			tweenPosition.enabled = false;
		}
	}
	
	private void ProcessButton(UIImageButton button, string userData)
	{
		Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
		
		switch(userData)
		{
		// Here TOS visibility is set before the TOS is destroyed, and the friends leaderboard is
		// created after it.
		case "NextButton":
			Main.Instance.playerProfile.PlayerManager.UnstackPlayersIfStacked();
			Main.Instance.PreResultScreenUIManager.SetVisibilityOfTOS(true);
			Main.Instance.PreResultScreenUIManager.DestroyTOS();
			Main.Instance.PreResultScreenUIManager.CreateFriendsLeaderboard();
			PluginUtils.TrackMissionCompleted();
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
}
