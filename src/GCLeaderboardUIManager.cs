/*
 * Drives the leaderboard popup. ShowOptionPopUp asks a yes/no question: "yes" opens the Game
 * Center view, and "no" loads data for the in-game popup. During a fighting-pit mission, the
 * leaderboard whose event id matches the current battle name is targeted directly; otherwise all
 * leaderboards are used. Results arrive in OnAllLeaderboardsRetrieved and OnAllScoresLoaded, which
 * create the popup prefab on first use and then fill it. mUIScript links to that popup and is
 * cleared again when the popup's Close button is pressed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class GCLeaderboardUIManager : BasicUIManager
{
    private GCLeaderboardUI mUIScript;
	private string mSelectedPitName = string.Empty;

    public GCLeaderboardUIManager()
    {
    }

    ~GCLeaderboardUIManager()
    {
    }

    public void SetDelegate()
    {
    }

    public void ShowOptionPopUp()
    {
        PopUpTwoButton popUpTwoButton = Main.Instance.PopUpUIManager.InitializePopUpTwoButton();
        popUpTwoButton.SetTitle(LocaleManager.GetString("game_center"));

        string userText = LocaleManager.GetString("gc_body");

        popUpTwoButton.SetUserText(userText);
        // Both buttons route to OnButtonPressed, which tells them apart by their data, "yes" or
        // "no".
        popUpTwoButton.SetDelegates(OnButtonPressed, OnButtonPressed, "yes", "no");
    }

	public void CreateLeaderboard()
	{
		GameObject gameObject = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Core/Prefabs/Social/GCLeaderboard"));
		UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(global::UIAnchor.Side.Center);
		Utils.SetParent(gameObject.transform, uiAnchor.transform);
		gameObject.transform.localScale = new UnityEngine.Vector3(1, 1, 1);
		gameObject.transform.localPosition = new UnityEngine.Vector3(0, 0, -6);
		
		// Pushed onto the inherited stack so that DestroyStack removes it later.
		mStack.Add(gameObject);
		mTopOfStack++;
		mIsUIActive = true;
		
		mUIScript = gameObject.GetComponentInChildren<GCLeaderboardUI>();
	}

	public void GetAllLeaderboards()
	{
		Singleton<HdGameCenter>.Instance.LoadAllLeaderboadrs();
	}

	public void LoadAllScores(bool friendsOnly,string leaderboardId)
	{
		// The flag is cleared before the request is made.
		Singleton<HdGameCenter>.Instance.CacheScoresFromStarting = false;
		Singleton<HdGameCenter>.Instance.CacheScores(friendsOnly, leaderboardId);
	}

	public void LoadPlayerWorldRank(string leaderboard)
	{
		Singleton<HdGameCenter>.Instance.CachesWorldRank(leaderboard);
	}
	                                      
    public GCLeaderboardUI UIScript
    {
        get
        {
            return mUIScript;
        }
        set
        {
            mUIScript = value;
        }
    }

    private void OnButtonPressed(object userData)
    {
        // The question popup is closed first, whichever answer was given.
        Main.Instance.PopUpUIManager.DestroyTOS();

        string data = (string)userData;

		string leaderboardName = string.Empty;
		BattleData battleData = Main.Instance.playerProfile.LabourManager.CurrentBattleData;

		// The lookup runs only for fighting-pit missions. It takes the first PlayerScore
		// achievement whose EventId equals the battle name, and also remembers that achievement's
		// name for OnAllScoresLoaded.
		if(Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
		{
			for (int index = 0; index < Main.Instance.playerProfile.LeaderboardManager.LeaderboardList.Count; ++index)
			{
				if(Main.Instance.playerProfile.LeaderboardManager.LeaderboardList[index].GetAchievementType() == HdAchievementData.Type.PlayerScore)
				{
					HdAchievementPlayerScore playerScoreAchievement = (HdAchievementPlayerScore)Main.Instance.playerProfile.LeaderboardManager.LeaderboardList[index];
					if(((HdAchievementPlayerScoreData)playerScoreAchievement.GetData()).EventId == battleData.Name)
					{
						leaderboardName = ((HdAchievementPlayerScoreData)playerScoreAchievement.GetData()).AchievementName;
						mSelectedPitName = leaderboardName;
						break;
					}
				}
			}
		}

        // "yes" shows the Game Center view, either for the matched board or for all boards.
        if (data == "yes")
        {
			if(!string.IsNullOrEmpty(leaderboardName))
			{
				Singleton<HdGameCenter>.Instance.ShowLeaderboard(leaderboardName);
			}
			else
			{
				Singleton<HdGameCenter>.Instance.ShowAllLeaderboard();
        	}
		}

        // "no" fills the in-game popup, with friend scores for the matched board or with the list
        // of all boards.
        if (data == "no")
        {
			if(!string.IsNullOrEmpty(leaderboardName))
			{
				LoadAllScores(true,leaderboardName);
			}
			else
			{
            	GetAllLeaderboards();
			}
        }
    }

	private void OnAllLeaderboardsRetrieved(List<GameCenterLeaderboard> allLeaderboards)
	{
		if (mUIScript == null)
		{
			CreateLeaderboard();
			mUIScript.ShowLeaderboardList = true;
		}

		mUIScript.InitializeLeaderboadrs(allLeaderboards);
	}

	private void	 OnAllScoresLoaded(Dictionary<string, HdScoreboard> allScores)
	{
		if(mUIScript == null)
		{
			CreateLeaderboard();
			mUIScript.ShowLeaderboardList = false;
            // The remembered pit name is applied only when the popup is created here; an existing
            // popup keeps the selection set by ProcessLeaderboard.
            mUIScript.SelectedLeaderboardName = mSelectedPitName;
		}
		
		// Old rows and avatar materials are cleared before the new score rows are built.
		mUIScript.DestroyAllObjects();
		mUIScript.CreatePlayerButtons(allScores);
	}
	
}
