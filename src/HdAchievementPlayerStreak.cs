/*
 * Accumulates streak points for one fighting-pit event. SetDelegate subscribes Update to the
 * combat-end event. After a win in the battle whose name equals EventId, the new points from the
 * current fighting pit's leaderboard score data are added to the running total, which is then
 * posted to the leaderboard named by AchievementName. The total is saved as a "streak_count"
 * element beside the root data.
 */
using System;
using System.Xml;

public class HdAchievementPlayerStreak : HdAchievementRunTimeData
{
	private int mCurrentStreak;
	private HdAchievementPlayerStreakData mData;

    public HdAchievementPlayerStreak(HdAchievementPlayerStreakData data)
    {
		mCurrentStreak = 0;
		mData = data;
    }

    public override void ParseNode(XmlNode node)
    {
        mCurrentStreak = HdXmlUtils.GetInt(node, "streak_count", 0);
        ParseRootNode(node);
    }

    public override XmlNode CreateNode(XmlDocument doc)
    {
        XmlNode rootNode = CreateRootNode(doc, mData);
        XmlNode streakCountNode = doc.CreateElement("streak_count");
        streakCountNode.InnerXml = mCurrentStreak.ToString();
        rootNode.AppendChild(streakCountNode);

        return rootNode;
    }
	
	public override void SetDelegate()
	{
		if (CombatController.Instance != null)
		{
			CombatController.Instance.onCombatEnd += new CombatController.OnCombatEnd(Update);	
		}
	}
	
    public override HdAchievementData.Type GetAchievementType()
    {
        return mData.AchievementType;
    }

    public override HdAchievementData GetData()
    {
        return mData;
    }

    public override string GetDebugData()
    {
		int maxComplete = (mData.IsLeaderboard) ? mData.TargetStreak : mTargetForChallenges;
        string data = string.Format("{0}/{1}", mCurrentStreak, maxComplete);
        return data;
    }
	
	public override string GetDescription()
	{
		int maxComplete = (mData.IsLeaderboard) ? mData.TargetStreak : mTargetForChallenges;
        string data = string.Format(LocaleManager.GetString(mData.Description), maxComplete);
        return data;
    }
	
    public override void Reset()
    {
		mCurrentStreak = 0;
		mIsTimeOut = false;
		mIsActive = false;
		mAchievementCompleted = false;
		mShowedToPlayer = false;
    }
	
	public override void SetDynamicTarget()
	{
        SetDynamicTarget(mData);
	}

	public override void FinishChallenge()
	{
		if (!mData.IsLeaderboard)
		{
			// Sets the streak to the challenge target and marks it complete; leaderboard entries
			// are left unchanged.
			mCurrentStreak = mTargetForChallenges;
			mAchievementCompleted = true;
		}
	}

    public override void GiveReward()
    {
        GiveReward(mData);
    }
	
	public int CurrentStreak {
		get {
			return this.mCurrentStreak;
		}
	}

	private void Update(bool heroWon)
	{		
		if (!Singleton<TutorialManager>.Instance.IsCompleted)
			return;

		if (!mAchievementCompleted)
		{
			// Losses and battles in other events add nothing, and nothing in this method lowers
			// the streak.
			if(heroWon && Main.Instance.playerProfile.LabourManager.CurrentBattleData.Name == mData.EventId)
            {
				FightingPitScore.LeaderBoardScoreData scoreData = Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().ScoreData.GetScoreForLeaderboard();
                // Only the points gained since the last streak are added. With TotalPoints 150 and
                // LastStreakPoints 120, the streak grows by 30.
                mCurrentStreak += scoreData.TotalPoints - scoreData.LastStreakPoints;
                Singleton<HdGameCenter>.Instance.SetScore(mData.AchievementName, mCurrentStreak);
            }
			// The finish check runs after every combat end, including ones that added nothing. A
			// streak of 30 against a target of 30 finishes the challenge.
			int maxStreak = (mData.IsLeaderboard) ? mData.TargetStreak : mTargetForChallenges;
            if (mCurrentStreak >= maxStreak && maxStreak > 0 && !mData.IsLeaderboard)
			{
				MarkAsFinished(mData, maxStreak);
			}
		}
	}
}
