/*
 * Builds the leaderboard and streak panel shown before the battle result, and handles its buttons.
 * Start fills a grid with one item per fighting-pit stage and looks up the streak leaderboard for
 * the current battle. It then shows cached scores at once and subscribes to HdGameCenter events
 * that refresh the friend cards and world rank when newer data arrives. Button presses go through
 * ProcessButton, which can advance to the next pit stage or cash out and load the world map.
 * OnDestroy removes the event handlers and destroys the avatar materials that applyImage created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PreResultLeaderboardScreen : MonoBehaviour
{
    /// <summary>
    /// Score cards filled by OnAllScoresLoaded; the code indexes them from 0 to 4, so the list
    /// needs at least five entries.
    /// </summary>
    public List<GameObject> mFriendScoreCard;
    public List<UIImageButton> mAllButtons;
    /// <summary>
    /// Button currently shown as selected; ProcessButton clears it when another button is pressed.
    /// </summary>
    UIImageButton mPreviousButton;
    /// <summary>
    /// Name of the streak leaderboard whose EventId matches the current battle; stays empty when no
    /// leaderboard matches or the mission is not a fighting pit.
    /// </summary>
    string mSelectedPit;
    private FightingPitScore.LeaderBoardScoreData mAnimScoreData;
    /// <summary>
    /// Materials instantiated by applyImage for avatar textures, kept so OnDestroy can destroy
    /// them.
    /// </summary>
    private List<Material> mAvatarMaterials = new List<Material>();

    /// <summary>
    /// Set by OnPressWorldMap so the world map scene is requested only once.
    /// </summary>
    private bool mGoingToWorldMap;

    public UISysFontLabel mWorldRank;
    public UISysFontLabel mWorldRankText;
    public UISysFontLabel mStreakCount;

    public UISysFontLabel mCurrentWinning;
    public UISysFontLabel mNextStreakReward;
    public UISysFontLabel mNextStreak;
    public UIGrid mStreakInfoGrid;

    /// <summary>
    /// Number of streaks already completed in the current fighting pit, read in Start.
    /// </summary>
    int mCurrentStage;
    /// <summary>
    /// True when every allowed stage is completed; Next is then hidden and cash-out needs no
    /// confirmation.
    /// </summary>
    bool mIsLastStage;

    void Start()
    {
        mGoingToWorldMap = false;
        for (int i = 0; i < mAllButtons.Count; i++)
        {
            // Each button's GameObject name is passed as the user data that ProcessButton switches
            // on.
            mAllButtons[i].SetOnReleased(ProcessButton,mAllButtons[i].gameObject.name);
            if(mAllButtons[i].gameObject.name == "FriendButton")
            {
                // The friend button starts selected only for a logged-in player, and only then
                // becomes the tracked previous button.
                if(Singleton<HdGameCenter>.Instance.IsLoggedIn())
                {
                    mAllButtons[i].Selected = true;
                    mPreviousButton = mAllButtons[i];
                }
                else
                {
                    mAllButtons[i].Selected = false;
                }
            }
        }
        mSelectedPit = string.Empty;
        if(Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
        {
            // Searches for a PlayerStreak achievement whose EventId equals the current battle name
            // and keeps the first match.
            for(int i=0; i<Main.Instance.playerProfile.LeaderboardManager.LeaderboardList.Count; i++)
            {
                if(Main.Instance.playerProfile.LeaderboardManager.LeaderboardList[i].GetAchievementType() == HdAchievementData.Type.PlayerStreak)
                {
                    HdAchievementPlayerStreak achievement = (HdAchievementPlayerStreak)Main.Instance.playerProfile.LeaderboardManager.LeaderboardList[i];
                    if(((HdAchievementPlayerStreakData)achievement.GetData()).EventId == Main.Instance.playerProfile.LabourManager.CurrentBattleData.Name)
                    {
                        mSelectedPit = achievement.GetData().AchievementName;
                        break;
                    }
                }
            }

            mCurrentStage = Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().StreaksCompleted;
            FightingPitScore data = Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().ScoreData;

            mCurrentWinning.Text = data.CurrentScore().ToString();

            GameObject streak = Resources.Load("Core/Prefabs/PreResultScreen/Streak") as GameObject;
            // Adds one grid item per allowed stage. For example, with 2 streaks completed and 5
            // allowed stages, items 0 and 1 show the Completed sprite and hide their earnings,
            // while items 2 to 4 show the best possible score for stages 3, 4 and 5.
            for(int i=0; i<Singleton<HdFightingPitEventDataManager>.Instance.MaxAllowedStages; i++)
            {
                GameObject streakInfo = Object.Instantiate(streak) as GameObject;
                streakInfo.name = "Streak" + i;
                Utils.SetParent(streakInfo.transform,mStreakInfoGrid.transform);
                streakInfo.transform.localScale = new Vector3(1f,1f,1f);
                streakInfo.transform.localPosition = new Vector3(0f,0f, 0f);

                UISysFontLabel label = streakInfo.transform.FindChild("StreakValue").GetComponent<UISysFontLabel>();
                if(label!=null)
                {
                    label.Text = (i+1).ToString();
                }

                UISprite done = streakInfo.transform.FindChild("Completed").GetComponent<UISprite>();
                if(done!=null)
                {
                    if(i < mCurrentStage)
                    {
                        done.enabled =true;
                    }
                    else
                    {
                        done.enabled = false;
                    }
                }

                UISysFontLabel reward = streakInfo.transform.FindChild("Earnings").GetComponent<UISysFontLabel>();
                if(reward!=null)
                {
                    if(i >= mCurrentStage)
                    {
                        reward.Text = data.GetBestPossibleScoreForStage(i+1).ToString();
                    }
                    else
                    {
                        reward.enabled=false;
                    }
                }

                // Any UIPanel on the instantiated item is removed, so the item has no panel of its
                // own under the grid.
                UIPanel panel = streakInfo.GetComponent<UIPanel>();
                if(panel != null)
                {
                    Destroy(panel);
                }

                // The grid is repositioned after every item is added, not only once after the
                // loop.
                mStreakInfoGrid.Reposition();
                mStreakInfoGrid.ResetGrid();
            }

            mIsLastStage = mCurrentStage >= Singleton<HdFightingPitEventDataManager>.Instance.MaxAllowedStages;
            // On the last stage CashOut takes the place of the hidden Next button, and the
            // next-streak labels are turned off.
            if(mIsLastStage)
            {
                GameObject next = GetButton("Next").gameObject;
                if(next!=null)
                {
                    next.SetActive(false);
                }

                GameObject cashout = GetButton("CashOut").gameObject;
                if(cashout != null && next!=null)
                {
                    cashout.transform.position = next.transform.position;
                }

                mNextStreakReward.enabled = false;
                mNextStreak.enabled = false;

            }
            else
            {
                // Stage numbers are 1-based, so the next stage is mCurrentStage + 1.
                mNextStreakReward.Text = data.GetBestPossibleScoreForStage(mCurrentStage+1).ToString();
                mNextStreak.Text = LocaleManager.GetString("next") + " "+ LocaleManager.GetString("streak")+ ": " + (mCurrentStage+1).ToString();
            }
        }

        // All five score cards start hidden; OnAllScoresLoaded shows only the cards it fills.
        for (int i = 0; i < 5; i++)
        {
            NGUITools.SetActive(mFriendScoreCard[i].gameObject, false);
        }


        // Cached scores are shown right away. The handler is subscribed afterwards, and a
        // friends-only reload is requested so the cards refresh when new scores arrive.
        OnAllScoresLoaded(Singleton<HdGameCenter>.Instance.ScoreBoard);

        Singleton<HdGameCenter>.Instance.onWorldRankReceived +=OnWorldRankReceived;
        Singleton<HdGameCenter>.Instance.UIManager.LoadPlayerWorldRank(mSelectedPit);

        Singleton<HdGameCenter>.Instance.onScoreRetrieved += OnAllScoresLoaded;
        Main.Instance.PreResultScreenUIManager.LoadAllScores(true, mSelectedPit);

        if(CombatController.Instance != null)
        {
            CombatController.Instance.GameplaySounds.OnResultScreen();
        }

        if (Singleton<HdGameCenter>.Instance.IsPlayerAuthenticated)
        {
            
            NGUITools.SetActive(GetButton("GlobalButton").gameObject, true);
            NGUITools.SetActive(GetButton("FriendButton").gameObject, true);
        }
        else
        {
            // Until the player authenticates, the leaderboard buttons and world rank stay hidden;
            // OnLogIn shows the buttons again.
            Singleton<HdGameCenter>.Instance.onPlayerLoggedIn += OnLogIn;
            NGUITools.SetActive(GetButton("GlobalButton").gameObject, false);
            NGUITools.SetActive(GetButton("FriendButton").gameObject, false);
            
            NGUITools.SetActive(mWorldRankText.gameObject, false);
            mWorldRank.Text = string.Empty;
            mWorldRank.ForceUpdate = false;
        }

        // Scrolls the streak grid after a short delay.
        StartCoroutine(DragToCurrentStreakItem());

        GameObject gameCenter = GameObject.Find("GameCenter");
        if(gameCenter != null)
        {
            HdDebug.Log("DDD: Removing GameCenter Button from Results Screen.");
            gameCenter.SetActive(false);
        }
        else
        {
            HdDebug.Error("DDD: GameCenter Button not found");
        }
        
        // In a fighting pit the friend and global leaderboard parts are hidden and the camera is
        // shifted. A failure here, such as GameObject.Find returning null, is logged and the rest
        // of Start still runs.
        try
        {
            if(Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
            {
                NGUITools.SetActive(GetButton("FriendButton").gameObject, false);
                GameObject.Find("FriendScore").SetActive(false);

                NGUITools.SetActive(GetButton("GlobalButton").gameObject, false);
                GameObject.Find("LeftTitle").SetActive(false);
                GameObject.Find("PlayerRank").SetActive(false);

                Camera.main.transform.localPosition = new Vector3(-1.63f, Camera.main.transform.localPosition.y, Camera.main.transform.localPosition.z);
            }
        }
        catch(System.Exception e)
        {
            HdDebug.Error("DDD: Failed to hide items of move camera. " + e);
        }
        //results screen update for challenges

        Main.Instance.playerProfile.ChallengeSystem.UpdateGoogleAchievements();
        Main.Instance.playerProfile.ChallengeSystem.UpdateTopFighterLeaderBoard();
    }

    /// <summary>
    /// Waits half a second, then scrolls the grid to the item before the current stage, never below
    /// index 1. For example, 0 completed gives -1, which becomes 1, and 4 completed gives 3.
    /// </summary>
    public System.Collections.IEnumerator DragToCurrentStreakItem()
    {
        yield return new WaitForSeconds(0.5f);

        if(mStreakInfoGrid != null)
        {
            int indexToDrag = mCurrentStage - 1;
            if(indexToDrag < 1)
            {
                indexToDrag = 1;
            }
            mStreakInfoGrid.DragToItem(indexToDrag, 2f);
        }
    }

    /// <summary>
    /// Every frame, places each grid item's StreakValue label 0.2 units right of its Streak label,
    /// offset further by that label's x scale.
    /// </summary>
    void Update()
    {
        for(int i=0; i< mStreakInfoGrid.gameObject.transform.childCount; i++)
        {
            GameObject child = mStreakInfoGrid.gameObject.transform.GetChild(i).gameObject;

            UISysFontLabel text = child.transform.FindChild("Streak").GetComponent<UISysFontLabel>();
            UISysFontLabel value = child.transform.FindChild("StreakValue").GetComponent<UISysFontLabel>();

            if(value != null && text!=null)
            {
                Vector3 newPos = value.gameObject.transform.localPosition;
                newPos.x = text.gameObject.transform.localPosition.x + text.gameObject.transform.localScale.x + 0.2f;
                value.gameObject.transform.localPosition = newPos;
            }
        }
    }

    /// <summary>
    /// Removes every HdGameCenter handler this screen may have added. OnLogIn is removed as well,
    /// even when it was never added.
    /// </summary>
    void OnDestroy()
    {
        //remove all the delegates.
        Singleton<HdGameCenter>.Instance.onWorldRankReceived -=OnWorldRankReceived;
        Singleton<HdGameCenter>.Instance.onScoreRetrieved -= OnAllScoresLoaded;
        Singleton<HdGameCenter>.Instance.onPlayerLoggedIn -= OnLogIn;
        for (int i = 0; i < mAvatarMaterials.Count; i++)
        {
            if (mAvatarMaterials[i] != null)
                Destroy(mAvatarMaterials[i]);
        }
        mAvatarMaterials.Clear();
    }

    /// <summary>
    /// Shows the leaderboard buttons after login and unsubscribes itself, so it runs only once per
    /// subscription.
    /// </summary>
    void OnLogIn()
    {
        NGUITools.SetActive(GetButton("GlobalButton").gameObject, true);
        NGUITools.SetActive(GetButton("FriendButton").gameObject, true);
        Singleton<HdGameCenter>.Instance.onPlayerLoggedIn -= OnLogIn;
    }


    /// <summary>
    /// Every button whose name is not "GameCenterButton" takes the selected state from the previous
    /// one before its action runs.
    /// </summary>
    void ProcessButton(UIImageButton button, string userData)
    {
        if(userData != "GameCenterButton")
        {
            if(mPreviousButton != null)
            {
                mPreviousButton.Selected = false;
            }
            button.Selected = true;
            mPreviousButton = button;
        }
        switch(userData)
        {
            
            case "GameCenter":
            {
                // Opens the matching leaderboard when a pit leaderboard was found, otherwise all
                // leaderboards. An unauthenticated player gets the logged-out layout and a login
                // attempt, with OnLogIn waiting for the result.
                if (Singleton<HdGameCenter>.Instance.IsPlayerAuthenticated)
                {
                    AnalyticsEvents.EnteredSocial();
                    if(!string.IsNullOrEmpty(mSelectedPit))
                        Singleton<HdGameCenter>.Instance.ShowLeaderboard(mSelectedPit);
                    else
                        Singleton<HdGameCenter>.Instance.ShowAllLeaderboard();
                }
                else
                {
                    Singleton<HdGameCenter>.Instance.onPlayerLoggedIn += OnLogIn;
                    NGUITools.SetActive(GetButton("GlobalButton").gameObject, false);
                    NGUITools.SetActive(GetButton("FriendButton").gameObject, false);
                    mWorldRankText.gameObject.SetActive(false);
                    mWorldRank.Text = string.Empty;
                    mWorldRank.ForceUpdate = false;
                    Singleton<HdGameCenter>.Instance.AuthenticatePlayer();
                }
            }
            break;

            case "Next":
            {
                // The popup, gameplay and pre-result UI stacks are cleared before the combat
                // controller moves to the next pit stage.
                if(Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
                {
                    Main.Instance.PopUpUIManager.DestroyStack();
                    Main.Instance.GamePlayUIManager.DestroyStack();
                    Main.Instance.PreResultScreenUIManager.DestroyStack();
                    
                    
                    CombatController.Instance.ProceedToNextFightingPitStage();
                    Main.Instance.UITopBar.Visible=false;
                }
            }
            break;

            case "CashOut":
            {
                if(Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
                {
                    OnCashoutPressed();
                }
            }
            break;

            // Global and friend buttons reload scores with friendsOnly false or true. Both buttons
            // are hidden until OnAllScoresLoaded shows them again.
            case "GlobalButton":
            {
                Main.Instance.PreResultScreenUIManager.LoadAllScores(false, mSelectedPit);
                NGUITools.SetActive(GetButton("GlobalButton").gameObject, false);
                NGUITools.SetActive(GetButton("FriendButton").gameObject, false);
            }
            break;
            
            case "FriendButton":
            {
                Main.Instance.PreResultScreenUIManager.LoadAllScores(true, mSelectedPit);
                NGUITools.SetActive(GetButton("GlobalButton").gameObject, false);
                NGUITools.SetActive(GetButton("FriendButton").gameObject, false);
            }
            break;

        }
    }

    /// <summary>
    /// The terms overlay is hidden first. On the last stage the cash-out happens directly;
    /// otherwise a confirmation popup calls OnOkPressed or OnCancelPressed.
    /// </summary>
    void OnCashoutPressed()
    {
        Main.Instance.PreResultScreenUIManager.SetVisibilityOfTOS(false);
        if(mIsLastStage)
        {
            OnOkPressed(null);
        }
        else
        {
            PopUpTwoButton popUp = Main.Instance.PreResultScreenUIManager.InitializePopUpTwoButton();
            popUp.SetTitle(LocaleManager.GetString("warning"));
            string msg = LocaleManager.GetString("cash_out_confirmation");
            popUp.SetUserText(msg);
            popUp.SetDelegates(OnOkPressed,OnCancelPressed,null,null);
        }
    }

    /// <summary>
    /// The order matters: report analytics, unstack players, cash out earnings, clear the
    /// pre-result stack, then go to the world map.
    /// </summary>
    void OnOkPressed(object userData)
    {
        AnalyticsEvents.PitFinished();

        Main.Instance.playerProfile.PlayerManager.UnstackPlayersIfStacked();
        CashOutAllFightingPitEarnings();
        Main.Instance.PreResultScreenUIManager.DestroyStack();
        OnPressWorldMap();
    }

    /// <summary>
    /// Cancel makes the overlay visible again, then calls DestroyTOS.
    /// </summary>
    void OnCancelPressed(object userData)
    {
        Main.Instance.PreResultScreenUIManager.SetVisibilityOfTOS(true);
        Main.Instance.PreResultScreenUIManager.DestroyTOS();
    }

    void CashOutAllFightingPitEarnings()
    {
        Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CashOutAllRewardsForFightingPit();
        Main.Instance.PreLoadedSounds.GameplaySounds.OnPurchaseSuccess();
    }

    /// <summary>
    /// The guard flag means repeated presses load the world map scene only once.
    /// </summary>
    void OnPressWorldMap()
    {
        if(mGoingToWorldMap)
        {
            return;
        }
        
        mGoingToWorldMap = true;
        CombatController.Instance.PlayerControllerWrapper.ClearDamageTexture();
        Main.Instance.LoadWorldMapScene();
    }



    /// <summary>
    /// Fills up to five cards with the leaderboard rows around the local player. A logged-out
    /// player gets all cards hidden. Nothing changes when the scores are null, empty or lack the
    /// selected pit's leaderboard.
    /// </summary>
    void OnAllScoresLoaded(Dictionary<string,HdScoreboard> allScores)
    {
        // The player may have logged out before the results showed :)
        if(!Singleton<HdGameCenter>.Instance.IsLoggedIn())
        {
            for (int i = 0; i < 5; i++)
            {
                NGUITools.SetActive(mFriendScoreCard[i], false);
            }

            return;
        }

        if(allScores == null || allScores.Count == 0)
        {
            return;
        }

        if(!allScores.ContainsKey(mSelectedPit))
        {
            return;
        }
        
        HdScoreboard scoreboard = allScores[mSelectedPit];
        
        int numEntry = scoreboard.AllScore.Count;

        //Find my rank
        int playerEntry = 0;
        // When the local player is not found, playerEntry stays 0 and the window starts at the
        // top.
        for (int i = 0; i < numEntry; i++)
        {
            HdScoreEntry entry = scoreboard.AllScore[i];
            
            if(entry != null && entry.PlayerId == Singleton<HdGameCenter>.Instance.LocalPlayerId)
            {
                playerEntry = i;
                break;
            }
        }

        //show -+2 index
        int startPlayer = playerEntry - 2;
        if (startPlayer < 0)
            startPlayer = 0;

        int endPlayer = startPlayer + 4;

        if (endPlayer >= numEntry)
            endPlayer = numEntry-1;

        Debug.Log(string.Format("Player Position:{0} , StartId :{1} , EndId :{2} Score Count:{3} ", playerEntry, startPlayer, endPlayer, numEntry));
        int j = 0;
        // j counts filled cards, so a null entry is skipped without using up a card.
        for (int i = startPlayer; i <= endPlayer; i++)
        {
            HdScoreEntry entry = scoreboard.AllScore[i];
            if (entry == null)
                continue;

            GameObject prefab = mFriendScoreCard[j++];
            if (prefab == null)
                break;

            prefab.SetActive(true);
            
            UISysFontLabel rank = HdGameObjectUtils.FindChildRecursively(prefab, "rank").GetComponent<UISysFontLabel>();
            if (rank != null)
            {
                rank.Text = entry.Rank.ToString();
                rank.ForceUpdate = false;
            }
            UISysFontLabel name = HdGameObjectUtils.FindChildRecursively(prefab, "name").GetComponent<UISysFontLabel>();
            if (name != null)
            {
                name.Text = entry.User;
                name.ForceUpdate = false;
            }
            UISysFontLabel score = HdGameObjectUtils.FindChildRecursively(prefab, "score").GetComponent<UISysFontLabel>();
            if (score != null)
            {
                score.Text = entry.Score.ToString();
                score.ForceUpdate = false;
            }
            UITexture image = HdGameObjectUtils.FindChildRecursively(prefab, "Image").GetComponent<UITexture>();
            if (image != null)
            {
                // The avatar loads asynchronously and is applied later through applyImage.
                Singleton<HdGameCenter>.Instance.LoadAvatarImage(entry.PlayerId,image,applyImage);
            }
        }

        // The leaderboard buttons are shown again after a successful fill, undoing the hiding done
        // in ProcessButton.
        if (GetButton("GlobalButton") != null)
        {
            NGUITools.SetActive(GetButton("GlobalButton").gameObject, true);
        }

        if (GetButton("FriendButton") != null)
        {
            NGUITools.SetActive(GetButton("FriendButton").gameObject, true);
        }
    }

    /// <summary>
    /// Shows the world rank label and sets it to the received rank.
    /// </summary>
    void OnWorldRankReceived(int rank, int score)
    {
        if (mWorldRankText != null && mWorldRankText.gameObject != null)
        {
            NGUITools.SetActive(mWorldRankText.gameObject, true);
            if (mWorldRank != null)
            {
                mWorldRank.Text = rank.ToString();
                mWorldRank.ForceUpdate = false;
            }
        }
    }

    /// <summary>
    /// The first time a UITexture gets an avatar, it receives its own copy of the profile material,
    /// recorded in mAvatarMaterials. Later avatars for the same texture reuse that copy.
    /// </summary>
    void applyImage(Texture2D texture, UITexture image, HdFriend friend)
    {
        if(texture != null && image != null)
        {
            if (!mAvatarMaterials.Contains(image.material))
            {
                image.material = Object.Instantiate(Resources.Load("Material/FriendProfileImage", typeof(Material))) as Material;
                mAvatarMaterials.Add(image.material);
            }
            image.material.mainTexture = texture;
        }
    }

    /// <summary>
    /// Linear search by GameObject name that skips null entries and returns null when no button has
    /// that name.
    /// </summary>
    UIImageButton GetButton(string name)
    {
        for (int i = 0; i < mAllButtons.Count; i++)
        {
            UIImageButton obj = mAllButtons[i];
            if(obj == null)
                continue;

            GameObject go = obj.gameObject;
            
            if(go == null)
                continue;

            if(go.name == name)
                return obj;
            
        }
        return null;
    }
}
