/*
 * Tracks the player's level for a level-up challenge and saves it as a "level" element beside the
 * root data. SetDelegate subscribes Update to XpManager.onLevelUp. Update takes the level it is given rather than
 * counting, and it finishes a non-leaderboard challenge once that level reaches
 * mTargetForChallenges.
 */
using System;
using System.Xml;

public class HdAchievementLevelUp : HdAchievementRunTimeData
{
	private HdAchievementLevelUpData mData;
	private int mCurrentLevel;

    public HdAchievementLevelUp(HdAchievementLevelUpData data)
    {
		mData = data;
    }

    public override void ParseNode(XmlNode node)
    {
        ParseRootNode(node);
        mCurrentLevel = HdXmlUtils.GetInt(node, "level", 0);
    }

    public override XmlNode CreateNode(XmlDocument doc)
    {
        XmlNode rootNode = CreateRootNode(doc, mData);

        XmlNode levelNode = doc.CreateElement("level");
        levelNode.InnerXml = mCurrentLevel.ToString();
        rootNode.AppendChild(levelNode);

        return rootNode;
    }

	public override void SetDelegate()
	{
		Singleton<XpManager>.Instance.onLevelUp -= Update;
		Singleton<XpManager>.Instance.onLevelUp += Update;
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
		// The maximum shown is TargetLevel for leaderboard entries and mTargetForChallenges
		// otherwise, for example "4/10".
		int maxLevel = (mData.IsLeaderboard) ? mData.TargetLevel : mTargetForChallenges;
        string data = string.Format("{0}/{1}", mCurrentLevel, maxLevel);
        return data;
    }
	
	public override string GetDescription()
	{
		int maxLevel = (mData.IsLeaderboard) ? mData.TargetLevel : mTargetForChallenges;
        string data = string.Format(LocaleManager.GetString(mData.Description), maxLevel);
        return data;
    }
	
	public override void SetDynamicTarget()
	{
        SetDynamicTarget(mData);
	}
	
    public override void Reset()
    {
		mCurrentLevel = 0;
		mIsTimeOut = false;
		mIsActive = false;
		mAchievementCompleted = false;
		mShowedToPlayer = false;
    }

	public override void FinishChallenge()
	{
		if (!mData.IsLeaderboard)
		{
			// Sets the level to the challenge target and marks it complete; leaderboard entries
			// are left unchanged.
			mCurrentLevel = mTargetForChallenges;
			mAchievementCompleted = true;
		}
	}

    public override void GiveReward()
    {
        GiveReward(mData);
    }

	private void Update(int level)
	{		
		if (!Singleton<TutorialManager>.Instance.IsCompleted)
			return;

		if (!mAchievementCompleted)
		{
			// Overwrites the stored level, so a lower level passed in replaces a higher one.
			mCurrentLevel = level;
			if (!mData.IsLeaderboard)
			{
                // Inside this branch the entry is never a leaderboard, so maxLevel is always
                // mTargetForChallenges. A level of 5 against a target of 5 finishes the challenge;
                // a target of 0 never does.
                int maxLevel = (mData.IsLeaderboard) ? mData.TargetLevel : mTargetForChallenges;
				if (level >= maxLevel && maxLevel > 0 && !mData.IsLeaderboard)
				{
					MarkAsFinished(mData, maxLevel);
				}
			}
		}
	}
	
	~HdAchievementLevelUp()
	{
	}
}
