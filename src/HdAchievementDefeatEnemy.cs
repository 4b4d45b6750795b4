/*
 * Counts enemy kills toward one kill-type achievement or challenge. SetDelegate subscribes Update
 * to the combat controller's kill event, and Destroy removes that subscription. A kill counts only
 * when the enemy and every combat-stat condition match the definition. Progress is saved and
 * restored as a "count" element beside the root data written by CreateRootNode. A challenge
 * finishes when the count reaches mTargetForChallenges, while leaderboard entries keep counting
 * and are never marked finished here.
 */
using System;
using System.Xml;

public class HdAchievementDefeatEnemy : HdAchievementRunTimeData
{
	private HdAchievementDefeatEnemyData mData;
    private int mCurrentCount;
	
    public HdAchievementDefeatEnemy(HdAchievementDefeatEnemyData data)
    {
		mData = data;
    }

    public override void ParseNode(XmlNode node)
    {
        ParseRootNode(node);
        mCurrentCount = HdXmlUtils.GetInt(node, "count", 0);
    }

    public override XmlNode CreateNode(XmlDocument doc)
    {
        XmlNode rootNode = CreateRootNode(doc, mData);

        XmlNode counterNode = doc.CreateElement("count");
        counterNode.InnerXml = mCurrentCount.ToString();
        rootNode.AppendChild(counterNode);

        return rootNode;
    }

	public override void SetDelegate()
	{
		if (CombatController.Instance != null)
		{
			CombatController.Instance.onEnemyGotKilled += new CombatController.OnEnemyGotKilled(Update);	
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

    public override void Reset()
    {
		mCurrentCount = 0;
		mIsTimeOut = false;
		mIsActive = false;
		mAchievementCompleted = false;
		mShowedToPlayer = false;
    }

    public override string GetDebugData()
    {
		// The maximum shown is TargetCount for leaderboard entries and mTargetForChallenges
		// otherwise, for example "3/10".
		int maxComplete = (mData.IsLeaderboard) ? mData.TargetCount : mTargetForChallenges;
        string data = string.Format("{0}/{1}", mCurrentCount, maxComplete);
        return data;
    }
	
	public override string GetDescription()
	{
		int maxComplete = (mData.IsLeaderboard) ? mData.TargetCount : mTargetForChallenges;
        // The localized description receives that same maximum as its {0} argument.
        string data = string.Format(LocaleManager.GetString(mData.Description), maxComplete);
        return data;
    }
	
	public override void SetDynamicTarget()
	{
        SetDynamicTarget(mData);
	}

	/// <summary>
	/// Forces a challenge straight to its target and marks it complete; leaderboard entries are
	/// left unchanged.
	/// </summary>
	public override void FinishChallenge()
	{
		if (!mData.IsLeaderboard)
		{
			mCurrentCount = mTargetForChallenges;
			mAchievementCompleted = true;
		}
	}

    public override void GiveReward()
    {
        GiveReward(mData);
    }
	
	private bool IsValidEnemy(string enemyId)
	{
		// A null or empty EnemyId accepts every enemy.
		return string.IsNullOrEmpty(mData.EnemyId) || enemyId == mData.EnemyId;
	}
	
	private bool IsValidRage(ExtraStatsRegardingCombat combatStats)
	{
		return CheckStatValidity(combatStats.RageCount, mData.TargetRageCount);
	}
	
	private bool IsValidParry(ExtraStatsRegardingCombat combatStats)
	{
		return CheckStatValidity(combatStats.ParryCount, mData.TargetParryCount);
	}
	
	private bool IsValidBlock(ExtraStatsRegardingCombat combatStats)
	{
		return CheckStatValidity(combatStats.BlockCount, mData.TargetBlockCount);
	}
	
	private bool IsValidTagging(ExtraStatsRegardingCombat combatStats)
	{
		return CheckStatValidity(combatStats.TagCount, mData.TargetTagCount);
	}
	
	private bool IsValidFinalHit(ExtraStatsRegardingCombat combatStats)
	{
		return mData.FinalBlowType == HdAchievementData.FinalBlow.Any || combatStats.FinalBlowType == mData.FinalBlowType;
	}

	private void Update(string enemyId, ExtraStatsRegardingCombat combatStats)
	{
		// Kills made before the tutorial is completed are ignored entirely.
		if (!Singleton<TutorialManager>.Instance.IsCompleted)
			return;

		if (!mAchievementCompleted)
		{
			if (IsValidEnemy(enemyId)       	&&
				IsValidRage(combatStats)    	&&
				IsValidParry(combatStats)   	&&
				IsValidBlock(combatStats)  	&&
				IsValidTagging(combatStats)		&&
				IsValidFinalHit(combatStats))
			{
				mCurrentCount++;
			}
            // The finish check runs after every kill, including kills that did not count. Without
            // the maxComplete > 0 guard, a challenge with a zero target would finish on the first
            // kill. With a count of 10 and a target of 10, MarkAsFinished receives 10.
            int maxComplete = (mData.IsLeaderboard) ? mData.TargetCount : mTargetForChallenges;
			if (mCurrentCount >= maxComplete && maxComplete > 0 && !mData.IsLeaderboard)
			{
				MarkAsFinished(mData, maxComplete);
			}
		}
	}
	
	public void Destroy()
	{
		if (CombatController.Instance != null)
		{
			// A new delegate for the same method and instance compares equal to the subscribed
			// one, so this removes the earlier subscription.
			CombatController.Instance.onEnemyGotKilled -= new CombatController.OnEnemyGotKilled(Update);
		}	
	}
	
	~HdAchievementDefeatEnemy()
	{
	}
}
