/*
 * Accumulates experience points toward a challenge target and saves the running total as XML
 * beside the base-class flags. Update adds an amount, and once a non-leaderboard total reaches the
 * target from SetDynamicTarget it calls MarkAsFinished, which posts a notification; SetDelegate
 * subscribes Update to XpManager.onXpAdded.
 */
using System.Xml;


public class HdAchievementPlayerXP : HdAchievementRunTimeData
{
    HdAchievementPlayerXPData mData;
    private int mCurrentXP;

    public HdAchievementPlayerXP(HdAchievementPlayerXPData data)
    {
        mData = data;
    }

    public override void ParseNode(XmlNode node)
    {
        ParseRootNode(node);
        // A missing xp element restarts the total at 0.
        mCurrentXP = HdXmlUtils.GetInt(node, "xp", 0);
    }

    public override XmlNode CreateNode(XmlDocument doc)
    {
        XmlNode rootNode = CreateRootNode(doc, mData);
        XmlNode xpNode = doc.CreateElement("xp");
        xpNode.InnerXml = mCurrentXP.ToString();
        rootNode.AppendChild(xpNode);
        return rootNode;
    }
	
	public override void SetDelegate()
	{
        Singleton<XpManager>.Instance.onXpAdded -= Update;
        Singleton<XpManager>.Instance.onXpAdded += Update;
	}
	
    #region Data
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
        int target = mData.IsLeaderboard ? mData.TargetXP : mTargetForChallenges;

        string str;
        str = string.Format("{0}/{1}", mCurrentXP, target);
        return str;
    }

    public override string GetDescription()
    {
        int target = mData.IsLeaderboard ? mData.TargetXP : mTargetForChallenges;

        string str;
        str = string.Format(LocaleManager.GetString(mData.Description), target);
        return str;
    }
	
    public override void Reset()
    {
        mCurrentXP = 0;
        mIsTimeOut = false;
        mIsActive = false;
        mAchievementCompleted = false;
        mShowedToPlayer = false;
    }

    public override void SetDynamicTarget()
    {
        base.SetDynamicTarget(mData);
    }
    
    public override void FinishChallenge()
    {
        if ( ! mData.IsLeaderboard)
        {
            // Sets the total to the target so the debug text reads as full, e.g. 500/500; no
            // notification is posted.
            mCurrentXP = mTargetForChallenges;
            mAchievementCompleted = true;
        }
    }

    public override void GiveReward()
    {
        base.GiveReward(mData);
    }
    #endregion
    private void Update(int amount )
    {
		// XP earned before the tutorial is done is dropped.
		if(! Singleton<TutorialManager>.Instance.IsCompleted)
		{return;}			
		
		if(! mAchievementCompleted)
		{
	        mCurrentXP += amount;
	        int target = mData.IsLeaderboard ? mData.TargetXP : mTargetForChallenges;
	        // The target > 0 guard keeps a zero or unset target from completing at once;
	        // leaderboard entries only accumulate.
	        if (mCurrentXP >= target && target > 0 && ! mData.IsLeaderboard)
	        {
	            MarkAsFinished(mData, target);
	        }
        }
        
    }
	
	~HdAchievementPlayerXP()
	{
	}
}
