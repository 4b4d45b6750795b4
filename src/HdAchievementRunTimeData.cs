/*
 * Holds the progress state shared by every achievement kind: completion, activity, shown and
 * per-platform counters, plus the iteration that scales challenge targets. Subclasses override the
 * virtual members and call CreateRootNode and ParseRootNode to save and load these shared fields
 * ahead of their own. They also call the GiveReward, SetDynamicTarget and MarkAsFinished overloads
 * that take their own data object. The dynamic target is never stored; it is recomputed from the
 * saved iteration through SetDynamicTarget. CheckStatValidity gives the shared rule for optional
 * per-fight stat targets.
 */
using UnityEngine;
using System.Xml;
public class HdAchievementRunTimeData  
{
    protected bool mAchievementCompleted;
    protected float mPercentageOfCompletion;
    protected bool mIsActive;
    protected bool mNotificationAdded;
    protected bool mAchievementModified;
    protected string mStatusOutput;   
    protected bool mIsTimeOut;    
    protected bool mShowedToPlayer;
    /// <summary>
    /// Target for the current round of a repeated challenge; rebuilt by SetDynamicTarget and not
    /// saved.
    /// </summary>
    protected int mTargetForChallenges; 
    /// <summary>
    /// How many rounds of the challenge have been done; saved, and raises the next target.
    /// </summary>
    protected int mIterationForChallenges; 
	protected int _googleCount;
	protected bool _googleAchievementComplete;
	protected int _googlePercentComplete;
    public HdAchievementRunTimeData()
    {
        mAchievementCompleted = false;
        mPercentageOfCompletion = 0;
        mIsActive = false;
        mNotificationAdded = false;
        mAchievementModified = false;  
        mIsTimeOut = false;
		_googleCount = 0;
		_googleAchievementComplete = false;
		_googlePercentComplete = 0;
    }
    /// <summary>
    /// Writes the common fields as child elements of one achievement element; type and name are
    /// written for matching on load, and booleans are written as True or False.
    /// </summary>
    public XmlNode CreateRootNode(XmlDocument doc, HdAchievementData data)
    {
        XmlNode rootNode = doc.CreateElement("achievement");

        XmlNode typeNode = doc.CreateElement("type");
        typeNode.InnerXml = data.AchievementType.ToString();
        rootNode.AppendChild(typeNode);

        XmlNode nameNode = doc.CreateElement("name");
        nameNode.InnerXml = data.AchievementName;
        rootNode.AppendChild(nameNode);

        XmlNode isCompletedNode = doc.CreateElement("is_completed");
        isCompletedNode.InnerXml = mAchievementCompleted.ToString();
        rootNode.AppendChild(isCompletedNode);

        XmlNode isActiveNode = doc.CreateElement("is_active");
        isActiveNode.InnerXml = mIsActive.ToString();
        rootNode.AppendChild(isActiveNode);

        XmlNode showedToPlayerNode = doc.CreateElement("showed_to_player");
        showedToPlayerNode.InnerXml = mShowedToPlayer.ToString();
		rootNode.AppendChild(showedToPlayerNode);

        XmlNode iterationNode = doc.CreateElement("iteration");
        iterationNode.InnerXml = mIterationForChallenges.ToString();
        rootNode.AppendChild(iterationNode);

		XmlNode googleCountNode = doc.CreateElement ("googleCount");
		googleCountNode.InnerXml = _googleCount.ToString ();
		rootNode.AppendChild (googleCountNode);

		XmlNode googleCompleteNode = doc.CreateElement("googleAchievementComplete");
		googleCompleteNode.InnerXml = _googleAchievementComplete.ToString();
		rootNode.AppendChild(googleCompleteNode);

		XmlNode googleNormalNode = doc.CreateElement ("googlePercentComplete");
		googleNormalNode.InnerXml = _googlePercentComplete.ToString ();
		rootNode.AppendChild (googleNormalNode);


        return rootNode;
    }

    /// <summary>
    /// Returns null here; each saved kind overrides it to produce its own element.
    /// </summary>
    public virtual XmlNode CreateNode(XmlDocument doc)
    {
        return null;
    }

    public void ParseRootNode(XmlNode node)
    {
        // Every element falls back to false or 0 when absent. Type and name are not read back
        // here, because the manager uses the name to pick this object before ParseNode runs.
        mAchievementCompleted = HdXmlUtils.GetBool(node, "is_completed", false);
        mIsActive = HdXmlUtils.GetBool(node, "is_active", false);
        mShowedToPlayer = HdXmlUtils.GetBool(node, "showed_to_player", false);
        mIterationForChallenges = HdXmlUtils.GetInt(node, "iteration", 0);
		_googleCount = HdXmlUtils.GetInt(node, "googleCount", 0);
		_googleAchievementComplete = HdXmlUtils.GetBool(node, "googleAchievementComplete", false);
		_googlePercentComplete = HdXmlUtils.GetInt(node, "googlePercentComplete", 0);
    }
    public void GiveReward(HdAchievementData data)
    {
        // Entries without a reward give nothing.
        if (data.Reward != null)
        {
            // Soft currency scales with the labour index plus one; e.g. a reward of 100 at index 2
            // pays 300. XP is added unscaled.
            Main.Instance.playerProfile.AddSoftCurrency(data.Reward.SoftCurrency * (Main.Instance.playerProfile.LabourManager.CurrentLabourIndex + 1),
                PlayerClientProfile.EconomyType.Mission, "Reward", "MissionReward", false);

            Singleton<XpManager>.Instance.AddXp(data.Reward.RewardXp);
        }
    }

    public void SetDynamicTarget(HdAchievementData data)
    {
        // Grows linearly and is capped; e.g. MinTarget 5, Increament 2 and iteration 3 give 11, or
        // 10 if MaxTarget is 10.
        mTargetForChallenges = data.MinTarget + (mIterationForChallenges * data.Increament);
        if (mTargetForChallenges > data.MaxTarget)
        {
            mTargetForChallenges = data.MaxTarget;
        }
    }
    public void IncreaseIterationCount()
    {
        // SetDynamicTarget must run afterwards for the new round to change the target.
        mIterationForChallenges ++;
    }
    public virtual void MarkAsFinished(HdAchievementData data, int target)
    {
        string msg = string.IsNullOrEmpty(data.DescOnCompletion) ? data.Description : data.DescOnCompletion;
        // The description is formatted with the target only; subclasses that need more arguments
        // override this.
        string completeMsg = string.Format(LocaleManager.GetString(msg), target);
        Singleton<HdInGameNotification>.Instance.AddNotication(completeMsg, true, Notification.Type.Challenges);
        mAchievementCompleted = true;
    }

    public virtual void GiveReward()
    {
    }

    public virtual void ParseNode(XmlNode node)
    {
    }


    public virtual void SetDelegate()
    {
    }

    //Data
    public virtual void Reset()
    {
    }
    public virtual HdAchievementData.Type GetAchievementType()
    {
        return HdAchievementData.Type.None;
    }
    public virtual HdAchievementData GetData()
    {
        return null;
    }

    public virtual string GetDebugData()
    {
        return string.Empty;
    }

    public virtual string GetDescription()
    {
        return string.Empty;
    }
    public virtual void SetDynamicTarget()
    {
    }
    public virtual void FinishChallenge()
    {
    }

    public bool AchievementCompleted
    {
        get { return mAchievementCompleted; }
        set { mAchievementCompleted = value; }
    }                            
    
    public bool IsTimedOut
    {
        get { return mIsTimeOut; }
        set { mIsTimeOut = value; }
    }

    public float PercentageOfCompletion
    {
        get { return mPercentageOfCompletion; }
    }

    public bool IsActive
    {
        get { return mIsActive; }
        set { mIsActive = value; }
    }

    public bool NotificationAdded
    {
        get { return mNotificationAdded; }
        set { mNotificationAdded = value; }
    }
    public bool AchievementModified
    {
        get { return mAchievementModified; }
    }

    public bool ShowedToPlayer
    {
        get { return mShowedToPlayer; }
        set { mShowedToPlayer = value; }
    }
    
    public int DynamicTargetForChallenges
    {
        get { return mTargetForChallenges; }
        set { mTargetForChallenges = value; }
    }

    public int IterationForChallenges
    {
        get { return mIterationForChallenges; }
        set { mIterationForChallenges = value; }
    }

    /// <summary>
    /// A defaultTarget of -99999 means the target itself is the switch. Then -1 accepts anything, 0
    /// needs the stat to be exactly 0, a positive target needs at least that many, and any other
    /// negative target always fails; e.g. target 3 fails with current 2 and passes with 4.
    /// </summary>
    public static bool CheckStatValidity(int current, int target, int defaultTarget = -99999) 
    {
        if (defaultTarget == -99999) { defaultTarget = target; }
        if (defaultTarget == -1) { return true; }
        if (target == 0 && current == 0) { return true; }
        if (target > 0 && current >= target) { return true; } 
        return false;
    }

	public bool GoogleAchievementComplete{
		get {return _googleAchievementComplete;}
		set {_googleAchievementComplete = value;}
	}

	public int GoogleCount{
		get {return _googleCount;}
		set {_googleCount = value;}
	}

	public int GoogleAchievementPercentage{
		get {return _googlePercentComplete;}
		set {_googlePercentComplete = value;}
	}

}
