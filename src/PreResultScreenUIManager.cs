/*
 * Creates the screens and popups that appear around a battle result: result, challenge, level-up,
 * friends leaderboard and a two-button popup. Each comes from a Resources prefab and is parented
 * under the center UI anchor. It is then pushed onto the inherited mStack, with mTopOfStack
 * incremented and the UI marked active, so the base class's stack handling owns it. References to
 * the created panel components are kept for the properties at the end. Score and world-rank
 * loading is passed on to the HdGameCenter singleton, whose events the leaderboard screen listens
 * to.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PreResultScreenUIManager : BasicUIManager
{
    PreResultLeaderboardScreen mLeaderboardPanelUI;
    PreResultChallengeScreen mChallengePanelUI;
    ResultScreenUI mResultScreen;

    public PreResultScreenUIManager()
    {
        // -1 means no pending level-up; CreateLevelUpPopUp does nothing in that case.
        LevelledUpTo = -1;
    }

    ~PreResultScreenUIManager()
    {
    }

    public void SetDelegate()
    {
    }

    public void CreateResultScreen(ResultData data)
    {
        SetVisibilityOfTOS(false);
        Debug.Log("Creating Results screen ");
        GameObject wrapper = null;
        // Four prefabs are possible, chosen by win or loss and by whether the selected mission is
        // a fighting pit.
        if(data.IsWon)
        {
            if(Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
            {
                wrapper = Object.Instantiate(Resources.Load("Core/Prefabs/FightScene/BattleResult/FPResultScreenVictory")) as GameObject;
            }
            else
            {
                wrapper = Object.Instantiate(Resources.Load("Core/Prefabs/FightScene/BattleResult/ResultScreenVictory")) as GameObject;
            }
        }
        else
        {
            if(Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
            {
                wrapper = Object.Instantiate(Resources.Load("Core/Prefabs/FightScene/BattleResult/FPResultScreenDefeat")) as GameObject;
            }
            else
            {
                wrapper = Object.Instantiate(Resources.Load("Core/Prefabs/FightScene/BattleResult/ResultScreenDefeat")) as GameObject;
            }
        }
        
        UIAnchor anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        Utils.SetParent(wrapper.transform, anchor.transform);
        wrapper.transform.localScale = new Vector3(1, 1, 1);
        // Screens sit at z -6 under the anchor, while InitializePopUpTwoButton uses y 50 and z
        // -20.
        wrapper.transform.localPosition = new Vector3(0, 0, -6);
               
        //Add Object to Stack
        mStack.Add(wrapper);
        mTopOfStack++;
        mIsUIActive = true;

        // The result data is handed over only when the prefab contains a ResultScreenUI.
        mResultScreen = wrapper.GetComponentInChildren<ResultScreenUI>();
        if(mResultScreen != null)
        {
            mResultScreen.ResultData = data;
        }

    }


    public void CreateChallengeScreen()
    {
        // No screen is created when the current challenge set is empty or the challenge system
        // declines to generate one.
        if(Main.Instance.playerProfile.ChallengeSystem.CurrentChallengeSet.Count <= 0)
        {
            // no challenge to display
            return;
        }

        if (!Main.Instance.playerProfile.ChallengeSystem.ShouldGenerateUIScreen())
        {
            return;
        }
        
        SetVisibilityOfTOS(false);
        Debug.Log("GC: Creating challenge screen ");
        GameObject wrapper = Object.Instantiate(Resources.Load("Core/Prefabs/PreResultScreen/PreResultChallengeScreen")) as GameObject;
        
        UIAnchor anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        Utils.SetParent(wrapper.transform, anchor.transform);
        wrapper.transform.localScale = new Vector3(1, 1, 1);
        wrapper.transform.localPosition = new Vector3(0, 0, -6);
               
        //Add Object to Stack
        mStack.Add(wrapper);
        mTopOfStack++;
        mIsUIActive = true;

        

        mChallengePanelUI = wrapper.GetComponentInChildren<PreResultChallengeScreen>(); 
        // The created screen is marked as shown as part of the result flow.
        mChallengePanelUI.IsResultScreen = true;
        
    }

    public int LevelledUpTo
    {
        get;
        set;
    }

    /// <summary>
    /// Shows the level reached and plays the level-up sound. The popup's first delegate clears the
    /// overlay and resets LevelledUpTo to -1, so the popup is not created again for the same level.
    /// </summary>
    public void CreateLevelUpPopUp()
    {
        if(LevelledUpTo == -1)
            return;
        
        SetVisibilityOfTOS(false);
        GameObject wrapper = Object.Instantiate(Resources.Load("Core/Prefabs/Popups/LevelUpPopUp")) as GameObject;

        
        UIAnchor anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        Utils.SetParent(wrapper.transform, anchor.transform);
        wrapper.transform.localScale = new Vector3(1, 1, 1);
        wrapper.transform.localPosition = new Vector3(0, 0, -6);
               
        //Add Object to Stack
        mStack.Add(wrapper);
        mTopOfStack++;
        mIsUIActive = true;

        wrapper.transform.FindChild("Level").GetComponent<UISysFontLabel>().Text = LevelledUpTo.ToString();

        wrapper.GetComponent<PopUpTwoButton>().SetDelegates(
        (System.Object foo) =>{   
                        DestroyTOS();
                        LevelledUpTo = -1;
                    },
            null,null,null);
        Main.Instance.PreLoadedSounds.GameplaySounds.OnPlayerLevelUp();
    }

    public void CreateFriendsLeaderboard()
    {
        SetVisibilityOfTOS(false);
        Debug.Log("GC: Creating leaderboard screen ");
        GameObject wrapper = Object.Instantiate(Resources.Load("Core/Prefabs/PreResultScreen/PreResultLeaderboardScreen")) as GameObject;
        
        UIAnchor anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        Utils.SetParent(wrapper.transform, anchor.transform);
        wrapper.transform.localScale = new Vector3(1, 1, 1);
        wrapper.transform.localPosition = new Vector3(0, 0, -6);
               
        //Add Object to Stack
        mStack.Add(wrapper);
        mTopOfStack++;
        mIsUIActive = true;

        mLeaderboardPanelUI = wrapper.GetComponentInChildren<PreResultLeaderboardScreen>(); 
    }

    

    /// <summary>
    /// Pushes the popup like the other screens and returns its PopUpTwoButton, which the caller
    /// must wire with SetDelegates.
    /// </summary>
    public PopUpTwoButton InitializePopUpTwoButton()
    {
        GameObject wrapper = Object.Instantiate(Resources.Load("Core/Prefabs/Popups/PopUpTwoButton")) as GameObject;
        
        UIAnchor anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        Utils.SetParent(wrapper.transform, anchor.transform);
        wrapper.transform.localScale = new Vector3(1, 1, 1);
        wrapper.transform.localPosition = new Vector3(0, 50, -20);
               
        //Add Object to Stack
        mStack.Add(wrapper);
        mTopOfStack++;
        mIsUIActive = true;

        PopUpTwoButton popUp = wrapper.GetComponentInChildren<PopUpTwoButton>();
        return popUp;
    }

    public void GetAllLeaderboards()
    {
        Singleton<HdGameCenter>.Instance.LoadAllLeaderboadrs();   
    }
    
    /// <summary>
    /// CacheScoresFromStarting is cleared before the scores for the leaderboard are cached, with
    /// friendsOnly choosing friends or global scores.
    /// </summary>
    public void LoadAllScores(bool friendsOnly, string leaderboardId)
    {
        Singleton<HdGameCenter>.Instance.CacheScoresFromStarting = false;
        
        Singleton<HdGameCenter>.Instance.CacheScores(friendsOnly, leaderboardId);
    }


    void OnAllScoresLoaded(Dictionary<string,HdScoreboard> allScores)
    {
    }

    /// <summary>
    /// The result comes back through HdGameCenter's world-rank event rather than as a return value.
    /// </summary>
    public void LoadPlayerWorldRank(string leaderboard)
    {
        Singleton<HdGameCenter>.Instance.CachesWorldRank(leaderboard);
    }

    public PreResultLeaderboardScreen LeaderboardPanel
    {
        get
        {
            return mLeaderboardPanelUI;
        }
    }

    public PreResultChallengeScreen ChallengePanel
    {
        get
        {
            return mChallengePanelUI;
        }
    }

    public ResultScreenUI ResultScreen
    {
        get
        {
            return mResultScreen;
        }
    }
}
