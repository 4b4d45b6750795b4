/*
 * Counts player victories that meet a challenge's conditions and saves the count as XML.
 * SetDelegate hooks combat start and victory events, and player hit-point events when a damage
 * target is set. Combat start resets the timer and hit counter that Update later checks. Each
 * victory must pass the Is-Valid tests for hero, time, hits taken, rage, parry, block, tag and
 * team size before the count rises. For non-leaderboard entries the count is compared with
 * mTargetForChallenges, which SetDynamicTarget must have filled. Reaching it posts a notification
 * and marks completion, and the count round-trips through CreateNode and ParseNode with the
 * base-class flags.
 */
using System;
using System.Xml;


public class HdAchievementPlayerVictory : HdAchievementRunTimeData
{
    HdAchievementPlayerVictoryData  mData;
    /// <summary>
    /// Wins that passed every condition; the only value this class adds to the saved XML, under
    /// "count".
    /// </summary>
    private int mCurrentWinCount;
	/// <summary>
	/// Number of hit-point reduction events since combat start, not the damage total; reset in
	/// OnBattleStarted.
	/// </summary>
	private int mCurrentDamageCount;
	/// <summary>
	/// Set at combat start and measured against TargetTime in IsValidTargetTime.
	/// </summary>
	private DateTime mStartTime;
	
    public HdAchievementPlayerVictory(HdAchievementPlayerVictoryData data)
    {
        mData = data;
    }

    public override void ParseNode(XmlNode node)
    {
        // Base fields are read first; a missing count element reads as 0.
        ParseRootNode(node);
        mCurrentWinCount = HdXmlUtils.GetInt(node, "count", 0);
    }

    public override XmlNode CreateNode(XmlDocument doc)
    {
        XmlNode rootNode = CreateRootNode(doc, mData);
        XmlNode countNode = doc.CreateElement("count");
        countNode.InnerXml = mCurrentWinCount.ToString();
        rootNode.AppendChild(countNode);
        return rootNode;

    }
	public override void SetDelegate()
	{
        if(CombatController.Instance != null)
        {
            CombatController.Instance.onPlayerVictory += Update;
			CombatController.Instance.onCombatStart += OnBattleStarted;
			// Hit events are only tracked when a damage target is set; -1 turns that condition
			// off, so no handler is needed then.
			if(mData.TargetDamageTaken >= 0)
			{
				CombatController.Instance.PlayerControllerWrapper.EventReduceHitPoints += UpdateDamage;	
			}
        }

		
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

    /// <summary>
    /// Clears progress and flags but leaves the iteration count, so the next SetDynamicTarget still
    /// builds on earlier rounds.
    /// </summary>
    public override void Reset()
    {
        mCurrentWinCount = 0;
        mIsTimeOut = false;
        mIsActive = false;
        mAchievementCompleted = false;
        mShowedToPlayer = false;
    }

    public override string GetDebugData()
    {
        // Leaderboard entries show their fixed TargetWinCount and challenges show the computed
        // target; e.g. 3 wins of a target of 5 reads 3/5.
        int target = mData.IsLeaderboard ? mData.TargetWinCount : mTargetForChallenges;

        string str;
        str = string.Format("{0}/{1}", mCurrentWinCount, target);
        return str;
    }

    public override string GetDescription()
    {
        int target = mData.IsLeaderboard ? mData.TargetWinCount : mTargetForChallenges;

        HeroData heroData = Singleton<HdHeroDataManager>.Instance.GetDataById(mData.PlayerName);
        string heroName = string.Empty;
        if (heroData != null)
            heroName = LocaleManager.GetString(heroData.DisplayName);

        string str;
        // Format arguments: {0} target, {1} localized hero name (empty when PlayerName matches no
        // hero), {2} and {3} the two team sizes.
        str = string.Format(LocaleManager.GetString(mData.Description), target, heroName, mData.TeamSize.x, mData.TeamSize.y);
        return str;
    }
    public override void SetDynamicTarget()
    {
        base.SetDynamicTarget(mData);
    }
    
    public override void FinishChallenge()
    {
        // Forces completion without posting a notification; leaderboard entries are left
        // untouched.
        if ( ! mData.IsLeaderboard)
        {
            mCurrentWinCount = mTargetForChallenges;
            mAchievementCompleted = true;
        }
    }

    public override void GiveReward()
    {
        base.GiveReward(mData);
    }

    public override void MarkAsFinished(HdAchievementData data, int target)
    {
        // Falls back to the normal description when no completion text is given.
        string msg = string.IsNullOrEmpty(data.DescOnCompletion) ? data.Description : data.DescOnCompletion;

        HeroData heroData = Singleton<HdHeroDataManager>.Instance.GetDataById(mData.PlayerName);
        string heroName = string.Empty;
        if (heroData != null)
            heroName = LocaleManager.GetString(heroData.DisplayName);

        string completeMsg = string.Format(LocaleManager.GetString(msg), target, heroName, mData.TeamSize.x, mData.TeamSize.y);
        Singleton<HdInGameNotification>.Instance.AddNotication(completeMsg, true, Notification.Type.Challenges);
        mAchievementCompleted = true;
    }
	
	#endregion
	
	private void OnBattleStarted()
	{
        // Before the tutorial is done the timer and hit counter are not restarted.
        if ( ! Singleton<TutorialManager>.Instance.IsCompleted) 
            return;
		
        mStartTime = DateTime.Now;
        mCurrentDamageCount = 0;
	}
	
	private void UpdateDamage(float amount)
	{
		// Adds one per event whatever the amount, so two hits of any size count as 2.
		mCurrentDamageCount++;
	}
	
	private bool IsValidName(string playerName)
	{
		// An empty PlayerName accepts any hero.
		return string.IsNullOrEmpty(mData.PlayerName) || mData.PlayerName == playerName;
	}
	
	private bool IsValidTargetTime()
	{
		TimeSpan availableTime = DateTime.Now - mStartTime ;
		// TargetTime is in seconds; e.g. 90 allows a win up to 1:30 after combat start, and -1
		// skips the check.
		TimeSpan dataTime = new TimeSpan (0,0,mData.TargetTime);
		
		return mData.TargetTime == -1 || availableTime.Ticks <= dataTime.Ticks;
	}
	
	private bool IsValidDamageTaken()
	{
		// Needs an exact match: with a target of 0 a single hit fails, and with a target of 2 only
		// exactly two hits pass.
		return mData.TargetDamageTaken == -1 || mCurrentDamageCount == mData.TargetDamageTaken;
	}
	
	private bool IsValidRage(ExtraStatsRegardingCombat combatStats)
	{
		// Passing -99999 makes CheckStatValidity switch on the target itself, so -1 disables the
		// check, 0 needs none and a positive value needs at least that many.
		return CheckStatValidity(combatStats.RageCount,mData.TargetRageCount, -99999);
	}
	
	private bool IsValidParry( ExtraStatsRegardingCombat combatStats)
	{
		return CheckStatValidity(combatStats.ParryCount,mData.TargetParryCount, -99999);
	}
	
	private bool IsValidBlock( ExtraStatsRegardingCombat combatStats)
	{
		return CheckStatValidity(combatStats.BlockCount,mData.TargetBlockCount, -99999);
	}
	
	private bool IsValidTagging( ExtraStatsRegardingCombat combatStats)
	{
		return CheckStatValidity(combatStats.TagCount,mData.TargetTagCount, -99999);
	}

    private bool IsValidTeamSize(ExtraStatsRegardingCombat combatStats)
    {
        bool isValid;
        // A team size of (0,0) accepts any fight; otherwise both sides must match, e.g. (1,3)
        // means one hero against three enemies.
        if (mData.TeamSize.x != 0 || mData.TeamSize.y != 0)
            isValid = (combatStats.HeroTeamSize == mData.TeamSize.x) && (combatStats.EnemyTeamSize == mData.TeamSize.y);
        else
            isValid = true;

        return isValid;
    }
	
    private void Update(string playerName, ExtraStatsRegardingCombat combatStats)
    {
		// Victories before the tutorial is completed are ignored.
		if(! Singleton<TutorialManager>.Instance.IsCompleted) 
			return;
		
		if(! mAchievementCompleted)
		{
			if(IsValidName(playerName)
				&& IsValidTargetTime()
				&& IsValidDamageTaken()
				&& IsValidRage	(combatStats)
				&& IsValidParry	(combatStats)
				&& IsValidBlock	(combatStats)
				&& IsValidTagging(combatStats)
                && IsValidTeamSize(combatStats))
			{
				// For a no-damage target a win counts only if the player was not revived in that
				// fight.
				if ( mData.TargetDamageTaken== 0 ) 
				{ 
					if (!CombatController.Instance.IsPlayerRevived) { mCurrentWinCount++; } 
				}
				else { mCurrentWinCount++; }
			}
			
			// The completion check runs on every victory even when the conditions failed;
			// leaderboard entries never complete here.
			int target = mData.IsLeaderboard ? mData.TargetWinCount : mTargetForChallenges;
	        if (mCurrentWinCount >= target && ! mData.IsLeaderboard)
	        {
	            MarkAsFinished(mData, target);
	        }
        }
    }
	
    
	~HdAchievementPlayerVictory()
	{
        // Removes the same handlers SetDelegate added, under the same damage-target condition.
        if(CombatController.Instance != null)
        {
    		CombatController.Instance.onPlayerVictory -= Update;
			CombatController.Instance.onCombatStart -= OnBattleStarted;
			if(mData.TargetDamageTaken >= 0)
			{
				CombatController.Instance.PlayerControllerWrapper.EventReduceHitPoints -= UpdateDamage;	
			}
        } 
	}
}
