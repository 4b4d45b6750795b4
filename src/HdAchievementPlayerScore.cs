/*
 * Mirrors the player profile's score for one score achievement or challenge. SetDelegate
 * subscribes Update to the combat-end event. Each combat end copies the profile score, posts it to
 * the leaderboard named by AchievementName and finishes the challenge once the target is reached.
 * The score and fight type are written to the save node.
 */
using System;
using System.Xml;

public class HdAchievementPlayerScore : HdAchievementRunTimeData
{
	private HdAchievementPlayerScoreData mData;
	private int mCurrentScore;

    public HdAchievementPlayerScore(HdAchievementPlayerScoreData data)
    {
		mData = data;
		mCurrentScore = 0;
    }

    public override void ParseNode(XmlNode node)
    {
        ParseRootNode(node);
        mCurrentScore = HdXmlUtils.GetInt(node, "score", 0);
    }

    public override XmlNode CreateNode(XmlDocument doc)
    {
        XmlNode rootNode = CreateRootNode(doc, mData);

        XmlNode scoreNode = doc.CreateElement("score");
        scoreNode.InnerXml = mCurrentScore.ToString();
        rootNode.AppendChild(scoreNode);
		
		// ParseNode reads back only "score", so after loading, FightType still comes from the
		// definition.
		XmlNode fightTypeNode = doc.CreateElement("fight_type");
        fightTypeNode.InnerXml = mData.FightType.ToString();
        rootNode.AppendChild(fightTypeNode);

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
		int maxScore = (mData.IsLeaderboard) ? mData.TargetScore : mTargetForChallenges;
        string data = string.Format("{0}/{1}", mCurrentScore, maxScore);
        return data;
    }
	
	public override string GetDescription()
	{
		int maxScore = (mData.IsLeaderboard) ? mData.TargetScore : mTargetForChallenges;
        string data = string.Format(LocaleManager.GetString(mData.Description), maxScore);
        return data;
    }
	
    public override void Reset()
    {
	    mCurrentScore = 0;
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
			mCurrentScore = mTargetForChallenges;
			mAchievementCompleted = true;
		}
	}

    public override void GiveReward()
    {
        GiveReward(mData);
    }
	
	/// <summary>
	/// A value set here holds only until the next combat end, when Update replaces it with the
	/// profile score.
	/// </summary>
	public int PlayerScore
	{
		get
		{
			return mCurrentScore;
		}
		set
		{
			mCurrentScore = value;
		}
	}

	private void Update(bool heroWon)
	{		
		if (!Singleton<TutorialManager>.Instance.IsCompleted)
			return;

		// Runs whether or not the hero won. A definition whose fight type is None never updates.
		if (!mAchievementCompleted && mData.FightType != BattleType.None)
		{
			// The profile score is copied rather than added, so the value can also go down.
			mCurrentScore = Main.Instance.playerProfile.PlayerScore;
			// The score is posted on every qualifying combat end, for challenges and leaderboard
			// entries alike, even below the target.
			Singleton<HdGameCenter>.Instance.SetScore(mData.AchievementName, mCurrentScore);
			int maxScore = (mData.IsLeaderboard) ? mData.TargetScore : mTargetForChallenges;
			// A score of 500 against a target of 500 finishes the challenge; leaderboard entries
			// never finish here.
			if (mCurrentScore >= maxScore && maxScore > 0 && !mData.IsLeaderboard)
			{
				MarkAsFinished(mData, maxScore);
			}
		}
	}
	
	~HdAchievementPlayerScore()
	{
	}

}
