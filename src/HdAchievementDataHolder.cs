/*
 * Defines the per-goal configuration read from XML and the runtime trackers that count player
 * actions during combat, one tracker per goal kind. Each tracker wraps its config object, restores
 * and saves its progress as a "count" element (the block tracker also saves "battle_count"), and
 * subscribes to combat or player events in SetDelegate. Every event handler does nothing until the
 * tutorial is completed or once the goal is completed. A leaderboard goal only keeps counting. Any
 * other goal is marked finished when its count reaches the challenge target. A leaderboard goal
 * compares against the config's TargetCount; any other goal compares against the inherited
 * challenge target.
 */
using UnityEngine;
using System.Text;
using System.Xml;
using System;

/// <summary>
/// Block goal config: how many blocks to reach and within how many battles they must happen, with 0
/// and 100 used when the XML omits them.
/// </summary>
public class HdAchievementPlayerBlockData : HdAchievementData
{
    private int mTargetCount;
    private int mTargetBattleCount;

    public HdAchievementPlayerBlockData(XmlNode node)
        : base(node)
    {
        mTargetCount = HdXmlUtils.GetInt(node, "target_count", 0);
        // The battle window is compared against the tracker's battle counter both when deciding
        // completion and when restarting progress.
        mTargetBattleCount = HdXmlUtils.GetInt(node, "target_battle", 100);
    }

    public int TargetCount
    {
        get
        {
            return mTargetCount;
        }
    }

    public int TargetBattleCount
    {
        get
        {
            return mTargetBattleCount;
        }
    }
}

public class HdAchievementPlayerDodgeData : HdAchievementData
{
    private int mTargetCount;

    public HdAchievementPlayerDodgeData(XmlNode node)
        : base(node)
    {
        // Falls back to 1000 when the node has no target_count child.
        mTargetCount = HdXmlUtils.GetInt(node, "target_count", 1000);
    }

    public int TargetCount
    {
        get
        {
            return mTargetCount;
        }
    }
}

public class HdAchievementPlayerParryData : HdAchievementData
{
    private int mTargetCount;
    private string mTargetPlayerName;

    public HdAchievementPlayerParryData(XmlNode node)
        : base(node)
    {
        mTargetCount = HdXmlUtils.GetInt(node, "target_count", 0);
        // An empty name makes the parry tracker count parries from any player; a non-empty name
        // restricts counting to that exact player name.
        mTargetPlayerName = HdXmlUtils.GetString(node, "player_name", string.Empty);
    }

    public int TargetCount
    {
        get
        {
            return mTargetCount;
        }
    }

    public string PlayerName
    {
        get
        {
            return mTargetPlayerName;
        }
    }
}

public class HdAchievementSlashEnemyData : HdAchievementData
{
    private int mTargetCount;

    public HdAchievementSlashEnemyData(XmlNode node)
        : base(node)
    {
        // Falls back to 1000 when the node has no target_count child.
        mTargetCount = HdXmlUtils.GetInt(node, "target_count", 1000);
    }

    public int TargetCount
    {
        get
        {
            return mTargetCount;
        }
    }
}

/// <summary>
/// Single-battle win config: the win must meet every condition at once, and a -1 limit is treated
/// as no limit by the time and health checks.
/// </summary>
public class HdAchievementWinSingleBattleData : HdAchievementData
{
    private int mTargetWinCount;
    private int mTargetDamageTaken;
    private int mTargetTime;
    private string mTargetPlayerName;
    private string mTargetProperty;

    public HdAchievementWinSingleBattleData(XmlNode node)
        : base(node)
    {
        // Always one win, so a single qualifying victory completes the goal.
        mTargetWinCount = 1;
        // A damage limit of -1 also stops the tracker from subscribing to the hit-point event, so
        // hits are not counted at all.
        mTargetDamageTaken = HdXmlUtils.GetInt(node, "target_damage_taken", -1);
        mTargetTime = HdXmlUtils.GetInt(node, "target_time_in_sec", -1);
        mTargetPlayerName = HdXmlUtils.GetString(node, "player_name", string.Empty);
        // Names which condition scales with the challenge iteration; the tracker compares it with
        // each condition's element name, such as "target_time_in_sec" or "rage".
        mTargetProperty = HdXmlUtils.GetString(node, "target_property", string.Empty);

        // Registered under the same keys as the XML elements, so target_property can name either
        // condition.
        mListOfTargetProperties.Add("target_damage_taken", mTargetDamageTaken);
        mListOfTargetProperties.Add("target_time_in_sec", mTargetTime);
    }

    public int TargetWinCount
    {
        get
        {
            return mTargetWinCount;
        }
    }

    public int TargetTime
    {
        get
        {
            return mTargetTime;
        }
    }

    public int TargetDamageTaken
    {
        get
        {
            return mTargetDamageTaken;
        }
    }

    public string PlayerName
    {
        get
        {
            return mTargetPlayerName;
        }
    }

    public string TargetProperty
    {
        get
        {
            return mTargetProperty;
        }
    }
}

/// <summary>
/// Fighting-pit streak tracker: on each player victory inside a fighting-pit mission it copies the
/// pit's streak count instead of counting wins itself.
/// </summary>
public class HdAchievementFPStreak : HdAchievementRunTimeData
{
    private HdAchievementFPStreakData mData;
    private int mCurrentCount;

    public HdAchievementFPStreak(HdAchievementFPStreakData data)
    {
        mData = data;
    }

    public override void ParseNode(XmlNode node)
    {
        // Base fields are restored first, then this tracker's own count, which defaults to 0 in a
        // save that has none.
        ParseRootNode(node);

        mCurrentCount = HdXmlUtils.GetInt(node, "count", 0);
    }

    public override XmlNode CreateNode(XmlDocument doc)
    {
        // Writes the same "count" element that ParseNode reads back, so the two must stay in step.
        XmlNode root = CreateRootNode(doc, mData);

        XmlNode countNode = doc.CreateElement("count");
        countNode.InnerXml = mCurrentCount.ToString();
        root.AppendChild(countNode);

        return root;
    }

    public override void SetDelegate()
    {
        // Without a combat controller no handler is attached and the tracker stays at its saved
        // count.
        if (CombatController.Instance != null)
        {
            CombatController.Instance.onPlayerVictory += Update;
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

    /// <summary>
    /// Clears progress together with the active, time-out, completed and shown flags, so the goal
    /// starts over.
    /// </summary>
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
        // A leaderboard goal shows progress against its fixed TargetCount; a challenge shows it
        // against the inherited challenge target, for example "3/5".
        int targetCount = mData.IsLeaderboard ? mData.TargetCount : mTargetForChallenges;
        string debugData = string.Format("{0}/{1}", mCurrentCount, targetCount);

        return debugData;
    }

    public override string GetDescription()
    {
        int targetCount = mData.IsLeaderboard ? mData.TargetCount : mTargetForChallenges;
        // The localized description is a format string whose {0} placeholder receives the target
        // count.
        string desc = string.Format(LocaleManager.GetString(mData.Description), targetCount);

        return desc;
    }

    public override void SetDynamicTarget()
    {
        SetDynamicTarget(mData);
    }

    public override void FinishChallenge()
    {
        // A leaderboard goal cannot be force-finished; a challenge jumps straight to its target
        // and is flagged complete without calling MarkAsFinished.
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

    private void Update(string playerName, ExtraStatsRegardingCombat combatStats)
    {
        if (!TutorialManager.Instance.IsCompleted)
            return;

        if (!mAchievementCompleted)
        {
            // Victories outside fighting-pit missions leave the count unchanged.
            if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
            {
                // Overwrites rather than adds, so the count mirrors the pit: with 4 streaks
                // completed the count becomes 5, and a target of 5 then finishes the challenge.
                mCurrentCount = HdFightingPitEventDataManager.Instance.GetCurrentFightingPit().StreaksCompleted + 1;
                int targetCount = mData.IsLeaderboard ? mData.TargetCount : mTargetForChallenges;
                // A target of 0 or less never completes; leaderboard goals are never marked
                // finished here.
                if (mCurrentCount >= targetCount && targetCount > 0 && !mData.IsLeaderboard)
                {
                    MarkAsFinished(mData, targetCount);
                }
            }
        }
    }

    /// <summary>
    /// Detaches the victory handler when the tracker is finalized, if a combat controller still
    /// exists.
    /// </summary>
    ~HdAchievementFPStreak()
    {
        if (CombatController.Instance != null)
        {
            CombatController.Instance.onPlayerVictory -= Update;
        }
    }
}

/// <summary>
/// Block tracker: counts blocks and counts battles by combat starts, so the block target has to be
/// met within the configured battle window.
/// </summary>
public class HdAchievementPlayerBlock : HdAchievementRunTimeData
{
    private HdAchievementPlayerBlockData mData;
    private int mCurrentCount;
    /// <summary>
    /// Incremented on each combat start and saved alongside the block count.
    /// </summary>
    private int mCurrentBattleCount;

    public HdAchievementPlayerBlock(HdAchievementPlayerBlockData data)
    {
        mData = data;
    }

    public override void ParseNode(XmlNode node)
    {
        ParseRootNode(node);

        mCurrentCount = HdXmlUtils.GetInt(node, "count", 0);
        // Restores both counters so a battle window in progress continues across saves.
        mCurrentBattleCount = HdXmlUtils.GetInt(node, "battle_count", 0);
    }

    public override XmlNode CreateNode(XmlDocument doc)
    {
        XmlNode root = CreateRootNode(doc, mData);

        XmlNode countNode = doc.CreateElement("count");
        countNode.InnerXml = mCurrentCount.ToString();
        root.AppendChild(countNode);

        XmlNode behaviourNode = doc.CreateElement("battle_count");
        behaviourNode.InnerXml = mCurrentBattleCount.ToString();
        root.AppendChild(behaviourNode);

        return root;
    }

    public override void SetDelegate()
    {
        if (CombatController.Instance != null)
        {
            PlayerController player = CombatController.Instance.PlayerControllerWrapper;
            player.onPlayerBlock += Update;
            // Battle counting relies on the combat-start event; blocks come from the player
            // controller.
            CombatController.Instance.onCombatStart += UpdateBattleCount;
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
        // Clearing the battle counter here lets UpdateBattleCount restart the battle window
        // through Reset.
        mCurrentBattleCount = 0;
    }

    public override string GetDebugData()
    {
        int targetCount = mData.IsLeaderboard ? mData.TargetCount : mTargetForChallenges;
        string debugData = string.Format("{0}/{1}", mCurrentCount, targetCount);

        return debugData;
    }

    public override string GetDescription()
    {
        int targetCount = mData.IsLeaderboard ? mData.TargetCount : mTargetForChallenges;
        string desc = string.Format(LocaleManager.GetString(mData.Description), targetCount);

        return desc;
    }

    public override void SetDynamicTarget()
    {
        SetDynamicTarget(mData);
    }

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

    private void Update()
    {
        if (!TutorialManager.Instance.IsCompleted)
            return;

        if (!mAchievementCompleted)
        {
            mCurrentCount++;

            int targetCount = mData.IsLeaderboard ? mData.TargetCount : mTargetForChallenges;
            // Completion needs the target reached while still inside the battle window; with
            // TargetCount 50 and TargetBattleCount 3, the 50th block in battle 3 finishes it.
            if (mCurrentCount >= targetCount && targetCount > 0 
                && mCurrentBattleCount <= mData.TargetBattleCount
                && !mData.IsLeaderboard)
            {
                MarkAsFinished(mData, targetCount);
            }
        }
    }

    private void UpdateBattleCount()
    {
        mCurrentBattleCount++;

        // On leaving the window all progress is wiped: with TargetBattleCount 3, the fourth combat
        // start raises the counter to 4, progress is cleared and the counter restarts at 1, so
        // blocks in that battle start a new window.
        if (mCurrentBattleCount > mData.TargetBattleCount && !mAchievementCompleted)
        {
            bool wasActive = mIsActive;
            Reset();
            mIsActive = wasActive;
            mCurrentBattleCount = 1;
        }
    }

    ~HdAchievementPlayerBlock()
    {
        if (CombatController.Instance != null)
        {
            PlayerController player = CombatController.Instance.PlayerControllerWrapper;
            player.onPlayerBlock -= Update;
            // Both handlers attached in SetDelegate are removed, if the combat controller still
            // exists.
            CombatController.Instance.onCombatStart -= UpdateBattleCount;
        }
    }
}

public class HdAchievementPlayerDodge : HdAchievementRunTimeData
{
    private HdAchievementPlayerDodgeData mData;
    private int mCurrentCount;

    public HdAchievementPlayerDodge(HdAchievementPlayerDodgeData data)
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
        XmlNode root = CreateRootNode(doc, mData);

        XmlNode countNode = doc.CreateElement("count");
        countNode.InnerXml = mCurrentCount.ToString();
        root.AppendChild(countNode);

        return root;
    }

    public override void SetDelegate()
    {
        if (CombatController.Instance != null)
        {
            PlayerController player = CombatController.Instance.PlayerControllerWrapper;
            // Every time this event fires, Update adds one to the count.
            player.onPlayerDodge += Update;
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
        int targetCount = mData.IsLeaderboard ? mData.TargetCount : mTargetForChallenges;
        string debugData = string.Format("{0}/{1}", mCurrentCount, targetCount);

        return debugData;
    }

    public override string GetDescription()
    {
        int targetCount = mData.IsLeaderboard ? mData.TargetCount : mTargetForChallenges;
        string desc = string.Format(LocaleManager.GetString(mData.Description), targetCount);

        return desc;
    }

    public override void SetDynamicTarget()
    {
        SetDynamicTarget(mData);
    }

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

    private void Update()
    {
        if (!TutorialManager.Instance.IsCompleted)
            return;

        if (!mAchievementCompleted)
        {
            mCurrentCount++;

            int targetCount = mData.IsLeaderboard ? mData.TargetCount : mTargetForChallenges;
            // Same completion rule as the other counters: target above 0, reached or passed, and
            // not a leaderboard goal.
            if (mCurrentCount >= targetCount && targetCount > 0 && !mData.IsLeaderboard)
            {
                MarkAsFinished(mData, targetCount);
            }
        }
    }

    ~HdAchievementPlayerDodge()
    {
        if (CombatController.Instance != null)
        {
            PlayerController player = CombatController.Instance.PlayerControllerWrapper;
            // Removes the same handler that SetDelegate attached.
            player.onPlayerDodge -= Update;
        }
    }
}

/// <summary>
/// Parry tracker: counts parries reported by the player controller, optionally only those by one
/// named player.
/// </summary>
public class HdAchievementPlayerParry : HdAchievementRunTimeData
{
    private HdAchievementPlayerParryData mData;
    private int mCurrentCount;

    public HdAchievementPlayerParry(HdAchievementPlayerParryData data)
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
        XmlNode root = CreateRootNode(doc, mData);

        XmlNode countNode = doc.CreateElement("count");
        countNode.InnerXml = mCurrentCount.ToString();
        root.AppendChild(countNode);

        return root;
    }

    public override void SetDelegate()
    {
        if (CombatController.Instance != null)
        {
            PlayerController player = CombatController.Instance.PlayerControllerWrapper;
            player.onPlayerParry += Update;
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
        int targetCount = mData.IsLeaderboard ? mData.TargetCount : mTargetForChallenges;
        string debugData = string.Format("{0}/{1}", mCurrentCount, targetCount);

        return debugData;
    }

    public override string GetDescription()
    {
        int targetCount = mData.IsLeaderboard ? mData.TargetCount : mTargetForChallenges;
        string desc = string.Format(LocaleManager.GetString(mData.Description), targetCount);

        return desc;
    }

    public override void SetDynamicTarget()
    {
        SetDynamicTarget(mData);
    }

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

    private void Update(string playerName)
    {
        if (!TutorialManager.Instance.IsCompleted)
            return;

        if (!mAchievementCompleted)
        {
            // An empty configured name accepts any player; otherwise the reported name must match
            // exactly, and parries by other players are ignored.
            if (string.IsNullOrEmpty(mData.PlayerName) || mData.PlayerName == playerName)
            {
                mCurrentCount++;
            }

            // The completion check runs even when this parry was not counted, so a target already
            // reached still triggers MarkAsFinished.
            int targetCount = mData.IsLeaderboard ? mData.TargetCount : mTargetForChallenges;
            if (mCurrentCount >= targetCount && targetCount > 0 && !mData.IsLeaderboard)
            {
                MarkAsFinished(mData, targetCount);
            }
        }
    }

    ~HdAchievementPlayerParry()
    {
        if (CombatController.Instance != null)
        {
            PlayerController player = CombatController.Instance.PlayerControllerWrapper;
            player.onPlayerParry -= Update;
        }
    }
}

/// <summary>
/// Slash tracker: adds one for every slash event and finishes a challenge when the target is
/// reached.
/// </summary>
public class HdAchievementSlashEnemy : HdAchievementRunTimeData
{
    private HdAchievementSlashEnemyData mData;
    private int mCurrentCount;

    public HdAchievementSlashEnemy(HdAchievementSlashEnemyData data)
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
        XmlNode root = CreateRootNode(doc, mData);

        XmlNode countNode = doc.CreateElement("count");
        countNode.InnerXml = mCurrentCount.ToString();
        root.AppendChild(countNode);

        return root;
    }

    public override void SetDelegate()
    {
        if (CombatController.Instance != null)
        {
            PlayerController player = CombatController.Instance.PlayerControllerWrapper;
            player.onPlayerSlash += Update;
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
        int targetCount = mData.IsLeaderboard ? mData.TargetCount : mTargetForChallenges;
        string debugData = string.Format("{0}/{1}", mCurrentCount, targetCount);

        return debugData;
    }

    public override string GetDescription()
    {
        int targetCount = mData.IsLeaderboard ? mData.TargetCount : mTargetForChallenges;
        string desc = string.Format(LocaleManager.GetString(mData.Description), targetCount);

        return desc;
    }

    public override void SetDynamicTarget()
    {
        SetDynamicTarget(mData);
    }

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

    private void Update()
    {
        if (!TutorialManager.Instance.IsCompleted)
            return;

        if (!mAchievementCompleted)
        {
            // Every slash counts; there is no player or battle filter.
            mCurrentCount++;

            int targetCount = mData.IsLeaderboard ? mData.TargetCount : mTargetForChallenges;
            if (mCurrentCount >= targetCount && targetCount > 0 && !mData.IsLeaderboard)
            {
                MarkAsFinished(mData, targetCount);
            }
        }
    }

    ~HdAchievementSlashEnemy()
    {}
}

/// <summary>
/// Single-battle win tracker: on each victory it checks every configured condition for that battle
/// and counts the win only if all pass. The one condition chosen by TargetProperty gets a limit
/// that grows with the challenge iteration.
/// </summary>
public class HdAchievementWinSingleBattle : HdAchievementRunTimeData
{
    private HdAchievementWinSingleBattleData mData;
    private int mCurrentWinCount;
    /// <summary>
    /// Set at each combat start and compared with the clock at victory; neither it nor the damage
    /// count is saved, so only the win count survives a save.
    /// </summary>
    private DateTime mStartTime;
    /// <summary>
    /// Counts hit-point reduction events, not the damage amount.
    /// </summary>
    private int mCurrentDamageCount;

    public HdAchievementWinSingleBattle(HdAchievementWinSingleBattleData data)
    {
        mData = data;
    }

    public override void ParseNode(XmlNode node)
    {
        ParseRootNode(node);

        // Only the win count is restored; per-battle timing starts fresh at the next combat start.
        mCurrentWinCount = HdXmlUtils.GetInt(node, "count", 0);
    }

    public override XmlNode CreateNode(XmlDocument doc)
    {
        XmlNode root = CreateRootNode(doc, mData);

        XmlNode countNode = doc.CreateElement("count");
        countNode.InnerXml = mCurrentWinCount.ToString();
        root.AppendChild(countNode);

        return root;
    }

    public override void SetDelegate()
    {
        if (CombatController.Instance != null)
        {
            CombatController.Instance.onPlayerVictory += Update;
            CombatController.Instance.onCombatStart += OnBattleStarted;

            // Hits are only tracked when a damage limit is configured, since the default -1 means
            // no limit.
            if (mData.TargetDamageTaken >= 0)
            {
                PlayerController player = CombatController.Instance.PlayerControllerWrapper;
                player.EventReduceHitPoints += UpdateDamage;
            }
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
        mCurrentWinCount = 0;
        mIsTimeOut = false;
        mIsActive = false;
        mAchievementCompleted = false;
        mShowedToPlayer = false;
    }

    public override string GetDebugData()
    {
        // Always shown out of 1 because a single qualifying win completes the goal.
        string debugData = string.Format("{0}/{1}", mCurrentWinCount, 1);

        return debugData;
    }

    public override string GetDescription()
    {
        // Scaled target: MinTarget 2, Increament 1 and iteration 3 give 5, passed to every
        // placeholder {0} to {3} so the localized text can use it in any position.
        int target = mData.MinTarget + (mIterationForChallenges * mData.Increament);
        string desc = string.Format(
            LocaleManager.GetString(mData.Description), 
            target,
            target,
            target,
            target);

        return desc;
    }

    /// <summary>
    /// Empty: this tracker derives its target from the iteration when it needs one.
    /// </summary>
    public override void SetDynamicTarget()
    {}

    public override void FinishChallenge()
    {
        if (!mData.IsLeaderboard)
        {
            // Forced completion sets the single required win and flags the goal complete without
            // showing a notification.
            mCurrentWinCount = 1;
            mAchievementCompleted = true;
        }
    }

    public override void GiveReward()
    {
        GiveReward(mData);
    }

    public override void MarkAsFinished(HdAchievementData data, int target)
    {
        // Uses the completion text when one is configured, otherwise the normal description, and
        // formats it with the scaled target.
        string description = string.IsNullOrEmpty(data.DescOnCompletion) ? data.Description : data.DescOnCompletion;
        string desc = string.Format(
            LocaleManager.GetString(description), 
            target,
            target,
            target,
            target);

        // Posts the completion as a challenge notification; the completed flag set next stops
        // further updates.
        HdInGameNotification.Instance.AddNotication(desc, true, Notification.Type.Challenges);

        mAchievementCompleted = true;
    }

    private void OnBattleStarted()
    {
        // Timing and damage are not reset during the tutorial, matching the victory handler, which
        // ignores those battles.
        if (!TutorialManager.Instance.IsCompleted)
            return;

        mStartTime = DateTime.Now;
        mCurrentDamageCount = 0;
    }

    private void UpdateDamage(float amount)
    {
        // Each hit adds one whatever its amount, so the damage limit means a number of hits.
        mCurrentDamageCount++;
    }

    bool IsValidName(string playerName)
    {
        // An empty configured name accepts a win by any player.
        return(
            string.IsNullOrEmpty(mData.PlayerName) || mData.PlayerName == playerName
            );
    }

    bool IsValidTargetTime()
    {
        TimeSpan timeStamp = DateTime.Now - mStartTime;
        // The scaled limit applies when TargetProperty selects the time limit; otherwise the fixed
        // time limit from the XML is used.
        if (mData.TargetProperty == "target_time_in_sec")
        {
            int target = mData.MinTarget + (mIterationForChallenges * mData.Increament);
            TimeSpan targetTimeStamp = new TimeSpan(0, 0, target);
            // With MinTarget 60, Increament 10 and iteration 2 the limit is 80 seconds, so a
            // 75-second battle passes; a TargetTime of -1 always passes.
            return (mData.TargetTime == -1 || timeStamp.Ticks < targetTimeStamp.Ticks);
        }
        else
        {
            TimeSpan targetTimeStamp = new TimeSpan(0, 0, mData.TargetTime);
            return (mData.TargetTime == -1 || timeStamp.Ticks < targetTimeStamp.Ticks);
        }

    }

    bool IsValidDamageTaken()
    {
        if (mData.TargetProperty == "target_damage_taken")
        {
            // The scaled target is used when TargetProperty selects the damage condition; the
            // configured damage value is passed as the last argument.
            int target = mData.MinTarget + (mIterationForChallenges * mData.Increament);
            return CheckStatValidity(mCurrentDamageCount, target, mData.TargetDamageTaken);
        }
        else
        {
            // Otherwise the fixed configured limit is checked, with -99999 as the last argument.
            return CheckStatValidity(mCurrentDamageCount, mData.TargetDamageTaken, -99999);
        }
    }

    bool IsValidRage(ExtraStatsRegardingCombat combatStats)
    {
        // Rage, parry, block, scratch, slash and tag checks all follow this pattern: the scaled
        // target when TargetProperty selects that stat, otherwise the fixed value, each read from
        // the victory's combat stats.
        if (mData.TargetProperty == "rage")
        {
            int target = mData.MinTarget + (mIterationForChallenges * mData.Increament);
            return CheckStatValidity(combatStats.RageCount, target, mData.TargetRageCount);
        }
        else
        {
            return CheckStatValidity(combatStats.RageCount, mData.TargetRageCount, -99999);
        }
    }

    bool IsValidParry(ExtraStatsRegardingCombat combatStats)
    {
        if (mData.TargetProperty == "parry")
        {
            int target = mData.MinTarget + (mIterationForChallenges * mData.Increament);
            return CheckStatValidity(combatStats.ParryCount, target, mData.TargetParryCount);
        }
        else
        {
            return CheckStatValidity(combatStats.ParryCount, mData.TargetParryCount, -99999);
        }
    }

    bool IsValidBlock(ExtraStatsRegardingCombat combatStats)
    {
        if (mData.TargetProperty == "block")
        {
            int target = mData.MinTarget + (mIterationForChallenges * mData.Increament);
            return CheckStatValidity(combatStats.BlockCount, target, mData.TargetBlockCount);
        }
        else
        {
            return CheckStatValidity(combatStats.BlockCount, mData.TargetBlockCount, -99999);
        }
    }

    bool IsValidScratch(ExtraStatsRegardingCombat combatStats)
    {
        if (mData.TargetProperty == "scratch")
        {
            int target = mData.MinTarget + (mIterationForChallenges * mData.Increament);
            return CheckStatValidity(combatStats.ScratchCount, target, mData.TargetScratchCount);
        }
        else
        {
            return CheckStatValidity(combatStats.ScratchCount, mData.TargetScratchCount, -99999);
        }
    }

    bool IsValidSlash(ExtraStatsRegardingCombat combatStats)
    {
        if (mData.TargetProperty == "slash")
        {
            int target = mData.MinTarget + (mIterationForChallenges * mData.Increament);
            return CheckStatValidity(combatStats.SlashCount, target, mData.TargetSlashCount);
        }
        else
        {
            return CheckStatValidity(combatStats.SlashCount, mData.TargetSlashCount, -99999);
        }
    }

    bool IsValidTagging(ExtraStatsRegardingCombat combatStats)
    {
        if (mData.TargetProperty == "tagging")
        {
            int target = mData.MinTarget + (mIterationForChallenges * mData.Increament);
            return CheckStatValidity(combatStats.TagCount, target, mData.TargetTagCount);
        }
        else
        {
            return CheckStatValidity(combatStats.TagCount, mData.TargetTagCount, -99999);
        }
    }

    bool IsValidHealth(string playerName, ExtraStatsRegardingCombat combatStats)
    {
        PlayerInfoData player = Main.Instance.playerProfile.PlayerManager.GetPlayerById(playerName);
        // Health as a whole percentage of total HP, truncated: 45 of 150 HP gives 30.
        int playerHealth = (int)((player.CurrentHp / (float)player.Config.Stats.TotalHp) * 100.0f);
        bool result;

        if (mData.TargetProperty == "health")
        {
            int target = mData.MinTarget + (mIterationForChallenges * mData.Increament);
            // Passes when no health limit is set or when health is at or below the limit, so a
            // limit of 30 accepts 30 but rejects 31.
            result = !(mData.TargetHealth != -1 && playerHealth > target);
        }
        else
        {
            result = !(mData.TargetHealth != -1 && playerHealth > mData.TargetHealth);
        }

        return result;
    }

    private void Update(string playerName, ExtraStatsRegardingCombat combatStats)
    {
        if (!TutorialManager.Instance.IsCompleted)
            return;

        if (!mAchievementCompleted)
        {
            // Every condition must pass; the && chain stops at the first failure, so later checks
            // are skipped then.
            bool isValid =
                IsValidName(playerName) &&
                IsValidTargetTime() &&
                IsValidDamageTaken() &&
                IsValidRage(combatStats) &&
                IsValidParry(combatStats) &&
                IsValidBlock(combatStats) &&
                IsValidScratch(combatStats) &&
                IsValidHealth(playerName, combatStats) &&
                IsValidTagging(combatStats) &&
                IsValidSlash(combatStats);

            if (isValid)
            {
                // A damage limit of exactly 0 also requires that the player was not revived in
                // this battle, otherwise the win is not counted.
                if (mData.TargetDamageTaken == 0)
                {
                    if (!CombatController.Instance.IsPlayerRevived)
                    {
                        mCurrentWinCount++;
                    }
                }
                else
                {
                    mCurrentWinCount++;
                }
            }
            
            int target = mData.MinTarget + (mIterationForChallenges * mData.Increament);
            // Completion depends only on the win count; the scaled target is computed just for the
            // completion message.
            if (mCurrentWinCount >= mData.TargetWinCount && !mData.IsLeaderboard)
            {
                MarkAsFinished(mData, target);
            }
        }
    }

    ~HdAchievementWinSingleBattle()
    {
        if (CombatController.Instance != null)
        {
            CombatController.Instance.onPlayerVictory -= Update;
            CombatController.Instance.onCombatStart -= OnBattleStarted;

            // Mirrors the condition in SetDelegate so the hit-point handler is only removed when
            // it was attached.
            if (mData.TargetDamageTaken >= 0)
            {
                PlayerController player = CombatController.Instance.PlayerControllerWrapper;
                player.EventReduceHitPoints -= UpdateDamage;
            }
        }
    }
}
