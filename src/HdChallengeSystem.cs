/*
 * Runs the timed challenge rotation and reports Google Play achievement progress after fights.
 * OnAssetLoaded parses challenge definitions from XML into mAllData and builds one runtime object
 * per definition in mAllChallenges. That pool must exist before LoadFromPlayerProfile or
 * CreateNewChallengeSet draw from it. From the pool, a current set of at most three challenges is
 * kept, one per difficulty level. Update advances a clock that is seeded from server time and
 * latches the reward flag once the period ends or every challenge is done. OnPressCollectButton
 * pays out and rotates the set. Static victory data from VictoryDataUpdate feeds
 * UpdateGoogleAchievements, which clears it afterwards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using static AJavaTools;

// Challenges logic
public class HdChallengeSystem
{
    // Storage of time. mPreviousTime is reference time used to calculate the time out. mCurrentTime represent the server time.
    private DateTime                             mPreviousTime;
    /// <summary>
    /// mCurrentTime is seeded by a valid server time or by LoadDefaultList, then advanced each
    /// frame in Update.
    /// </summary>
    private DateTime                             mCurrentTime;

    // Container for the set of challenges
    private List<HdAchievementData>              mAllData;
    /// <summary>
    /// Runtime challenges in definition order; this is the pool new sets are drawn from and the
    /// list written to the profile.
    /// </summary>
    private List<HdAchievementRunTimeData>       mAllChallenges;
    /// <summary>
    /// Active challenges, filled with at most one pick per difficulty 1, 2 and 3.
    /// </summary>
    private List<HdAchievementRunTimeData>       mCurrentSet;
    /// <summary>
    /// The set that was active before the last rotation, rebuilt on every call to
    /// CreateNewChallengeSet.
    /// </summary>
    private List<HdAchievementRunTimeData>       mOldSet;
    /// <summary>
    /// Scratch list of candidates, cleared at the start of each GetNewChallenge call.
    /// </summary>
    private List<HdAchievementRunTimeData>       mTempSet;


    /// <summary>
    /// Raised after a fresh set is built by LoadDefaultList or OnPressCollectButton; the
    /// profile-loading path does not raise it.
    /// </summary>
    public delegate void OnNewChallengesGenerated();
    public event OnNewChallengesGenerated onNewChallengesGenerated;
    // Time for the current set of challenges to timeout
    private TimeSpan                             mTargetTime;
    /// <summary>
    /// Set when the period ends, which makes ShouldGenerateUIScreen return true until the player
    /// collects.
    /// </summary>
    private bool                                 mTimeOut;
    /// <summary>
    /// Starts true, so Update does nothing until a successful login or a valid server time clears
    /// it.
    /// </summary>
    private bool                                 mIgnoreSystem;
    /// <summary>
    /// Latch that keeps Update from saving more than once per period; it is also saved to and
    /// loaded from the profile.
    /// </summary>
    private bool                                 mRewardIsAvailable;

    // For Google and pre-game achievements
    static List<string> _heros   = new List<string>();
    static bool         _victory = false;
    static bool         _noDamageTaken = false;


    static Dictionary<string, int> sUnitCounts;

    static Dictionary<string, int> sMissionIndices;


    /// <summary>
    /// Subscribes to login and server-time events, so the HdServer singleton must be reachable when
    /// this is constructed.
    /// </summary>
    public HdChallengeSystem()
    {
        mAllData = new List<HdAchievementData>();
        mAllChallenges = new List<HdAchievementRunTimeData>();
        mCurrentSet = new List<HdAchievementRunTimeData>();
        mOldSet = new List<HdAchievementRunTimeData>();
        mTempSet = new List<HdAchievementRunTimeData>();
        mTargetTime = new TimeSpan(0, 0, 0);
        mTimeOut = false;
        mIgnoreSystem = true;
        mRewardIsAvailable = false;

        Singleton<HdServer>.Instance.onLoggedIn += OnLoggedIn;
        Singleton<HdServer>.Instance.onServerTimeChanges += OnServerTimeChanged;
    }

    ~HdChallengeSystem()
    {
        Singleton<HdServer>.Instance.onServerTimeChanges -= OnServerTimeChanged;
    }

    /// <summary>
    /// Only fills in the period when hours, minutes and seconds are all zero, so a later call keeps
    /// the first value. With settings 23, 59 and 0 the period is 23h59m. If all three settings are
    /// zero the span stays zero, and Update then treats every period as already elapsed.
    /// </summary>
    public void SetTargetTime()
    {
        if (mTargetTime.Hours == 0 && mTargetTime.Minutes == 0 && mTargetTime.Seconds == 0)
        {
            int Hr = Main.Instance.Settings.GetInt("ResetChallengeHr").Value;
            int Mn = Main.Instance.Settings.GetInt("ResetChallengeMin").Value;
            int Sc = Main.Instance.Settings.GetInt("ResetChallengeSec").Value;

            mTargetTime = new TimeSpan(Hr, Mn, Sc);
        }
    }

    /// <summary>
    /// A failed login pauses Update; a successful one resumes it even before any server time has
    /// arrived.
    /// </summary>
    public void OnLoggedIn(bool status)
    {
        mIgnoreSystem = !status;
    }

    /// <summary>
    /// Only a valid server time replaces the running clock; an invalid one pauses the system and
    /// keeps the old clock value.
    /// </summary>
    public void OnServerTimeChanged(bool isValid, DateTime time)
    {
        if (isValid)
        {
            mCurrentTime = time;
            mIgnoreSystem = false;
        }
        else
        {
            mIgnoreSystem = true;
        }
    }

    /// <summary>
    /// Expects a TextAsset whose root element is "challenges". Each child's "type" text is mapped
    /// to the enum, and types not handled by the switch are skipped. Both lists are appended to and
    /// never cleared, so a second call adds every definition again.
    /// </summary>
    public void OnAssetLoaded( object assetData, string filePath, string assetID )
    {
        TextAsset txtAsset = assetData as TextAsset;

        HdXmlReader xmlReader = new HdXmlReader( txtAsset, filePath );
        XmlDocument xmlDoc = xmlReader.GetDoc();

        XmlNode node = xmlDoc[ "challenges" ];

        for ( XmlNode xNode = node.FirstChild; xNode != null; xNode = xNode.NextSibling )
        {
            // Starting at None means a type string that fails to parse matches no case and is
            // dropped.
            HdAchievementData.Type type = HdAchievementData.Type.None;		
			HdUtils.stringToEnum(HdXmlUtils.GetString(xNode, "type", "None"), out type);
			
			switch (type)
			{
				case HdAchievementData.Type.KillEnemy:
				{
					HdAchievementDefeatEnemyData info = new HdAchievementDefeatEnemyData(xNode);
					mAllData.Add(info);
				}
				break;
				case HdAchievementData.Type.SlashEnemy:
				{
					HdAchievementSlashEnemyData info = new HdAchievementSlashEnemyData(xNode);
					mAllData.Add(info);
				}
				break;
				case HdAchievementData.Type.PlayerBlock:
				{
					HdAchievementPlayerBlockData info = new HdAchievementPlayerBlockData(xNode);
					mAllData.Add(info);
				}
				break;
				case HdAchievementData.Type.PlayerParry:
				{
					HdAchievementPlayerParryData info = new HdAchievementPlayerParryData(xNode);
					mAllData.Add(info);
				}
				break;
				case HdAchievementData.Type.PlayerVictory:
				{
					HdAchievementPlayerVictoryData info = new HdAchievementPlayerVictoryData(xNode);
					mAllData.Add(info);
				}
				break;
                case HdAchievementData.Type.FPStreak:
                    {
                        HdAchievementFPStreakData info = new HdAchievementFPStreakData(xNode);
                        mAllData.Add(info);
                    }
                    break;
				case HdAchievementData.Type.WinSingleBattle:
				{
					HdAchievementWinSingleBattleData info = new HdAchievementWinSingleBattleData(xNode);
					mAllData.Add(info);
				}
				break;
			}
        }

        // The period is set before the runtime pool is built; both must be done before a profile
        // load or a new set can pick challenges.
        SetTargetTime();
        CreateAllChallenges();
    }

    /// <summary>
    /// Mirrors the parsing switch and casts each definition with "as" to the class that matches its
    /// type, so a definition's type and class must agree.
    /// </summary>
    public void CreateAllChallenges()
    {
        for ( int i = 0; i < mAllData.Count; ++i )
        {
            switch ( mAllData[i].AchievementType )
            {
                case HdAchievementData.Type.KillEnemy:
                {
                    HdAchievementDefeatEnemy data = new HdAchievementDefeatEnemy(mAllData[i] as HdAchievementDefeatEnemyData);
                    mAllChallenges.Add(data);
                }
                break;
                case HdAchievementData.Type.SlashEnemy:
                {
                    HdAchievementSlashEnemy data = new HdAchievementSlashEnemy(mAllData[i] as HdAchievementSlashEnemyData);
                    mAllChallenges.Add(data);
                }
                break;
                case HdAchievementData.Type.PlayerBlock:
                {
                    HdAchievementPlayerBlock data = new HdAchievementPlayerBlock(mAllData[i] as HdAchievementPlayerBlockData);
                    mAllChallenges.Add(data);
                }
                break;
                case HdAchievementData.Type.PlayerParry:
                {
                    HdAchievementPlayerParry data = new HdAchievementPlayerParry(mAllData[i] as HdAchievementPlayerParryData);
                    mAllChallenges.Add(data);
                }
                break;
                case HdAchievementData.Type.PlayerVictory:
                {
                    HdAchievementPlayerVictory data = new HdAchievementPlayerVictory(mAllData[i] as HdAchievementPlayerVictoryData);
                    mAllChallenges.Add(data);
                }
                break;
                case HdAchievementData.Type.FPStreak:
                {
                    HdAchievementFPStreak data = new HdAchievementFPStreak(mAllData[i] as HdAchievementFPStreakData);
                    mAllChallenges.Add(data);
                }
                break;
                case HdAchievementData.Type.WinSingleBattle:
                {
                    HdAchievementWinSingleBattle data = new HdAchievementWinSingleBattle(mAllData[i] as HdAchievementWinSingleBattleData);
                    mAllChallenges.Add(data);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Writes the layout that LoadFromPlayerProfile reads: period start as ticks, the reward flag
    /// as "True" or "False", and one node per challenge in the whole pool, not only the current
    /// set.
    /// </summary>
    public  XmlNode     CreateXmlNode( XmlDocument xmlDoc )
    {
        XmlNode node = xmlDoc.CreateElement( "ingame_achievements" );

        XmlNode timeXML = xmlDoc.CreateElement( "time" );
        timeXML.InnerXml = mPreviousTime.Ticks.ToString();
        node.AppendChild( timeXML );

        XmlNode rewardXml = xmlDoc.CreateElement("reward_available");
        rewardXml.InnerXml = mRewardIsAvailable.ToString();
        node.AppendChild(rewardXml);

        XmlNode dataXML = xmlDoc.CreateElement( "data" );
        for ( int i = 0; i < mAllChallenges.Count; ++i  )
        {
            // Each challenge writes its own node; on load, nodes are matched back to the pool by
            // their "name" child.
            XmlNode challengeNode = mAllChallenges[i].CreateNode(xmlDoc);
            dataXML.AppendChild( challengeNode );
        }

        node.AppendChild( dataXML );

        return node;
    }

    /// <summary>
    /// A null node leaves the current set empty, which triggers a fresh set without notification or
    /// save. Saved nodes whose name matches no pool entry are ignored. Only challenges that report
    /// IsActive after parsing rejoin the current set.
    /// </summary>
    public  void        LoadFromPlayerProfile( XmlNode node )
    {
        if ( node != null )
        {
            mCurrentSet.Clear();

            // Get reference time, and convert it into DateTime
            long time = long.Parse( HdXmlUtils.GetString( node, "time", "0" ) );
            mPreviousTime = new DateTime( time );

            // Get reward availability
            mRewardIsAvailable = HdXmlUtils.GetBool(node, "reward_available", false);

            XmlNode dataNode = node["data"];
            for ( XmlNode xNode = dataNode.FirstChild; xNode != null; xNode = xNode.NextSibling )
            {
                string name = HdXmlUtils.GetString( xNode, "name", string.Empty );
                HdAchievementRunTimeData data = GetAchievement(name);
                if ( data != null )
                {
                    data.ParseNode(xNode);
                    // The dynamic target is recomputed after the saved progress is applied.
                    data.SetDynamicTarget();
                    if ( data.IsActive )
                    {
                        mCurrentSet.Add(data);
                    }
                }
            }
        }

        // Check if the set is empty
        if ( mCurrentSet.Count == 0 )
        {
            // A new set here neither notifies nor saves, and CreateNewChallengeSet resets the
            // period start to the current clock.
            CreateNewChallengeSet(false, false);
        }
    }

    /// <summary>
    /// Falls back to the device's UTC clock because no server time may have arrived yet. The new
    /// set is not saved here, though listeners are notified.
    /// </summary>
    public  void        LoadDefaultList()
    {
        mCurrentTime = System.DateTime.UtcNow;

        CreateNewChallengeSet(false, false);

        if (onNewChallengesGenerated != null)
        {
            onNewChallengesGenerated.Invoke();
        }

    }

    /// <summary>
    /// Forwards to the current set only; challenges outside it are not touched.
    /// </summary>
    public void SetDelegate()
    {
        for (int i = 0; i < mCurrentSet.Count; ++i)
        {
            mCurrentSet[i].SetDelegate();
        }
    }

    /// <summary>
    /// Linear search by AchievementName that returns the first match, or null when no challenge has
    /// that name.
    /// </summary>
    public  HdAchievementRunTimeData  GetAchievement( string name )
    {
        HdAchievementRunTimeData target = null;
        for ( int i = 0; i < mAllChallenges.Count; ++i )
        {
            if ( mAllChallenges[i].GetData().AchievementName == name )
            {
                target = mAllChallenges[i];
                break;
            }
        }

        return target;
    }

    /// <summary>
    /// Per-frame tick, skipped when the set is empty, during the tutorial, or while the system is
    /// paused.
    /// </summary>
    public void Update()
    {
        if (mCurrentSet.Count == 0) return;
        if (Singleton<TutorialManager>.Instance.IsEnabled) return;
        if (mIgnoreSystem) return;

        // Update the internal clock
        double milliSec = Time.deltaTime * 1000.0;
        mCurrentTime += TimeSpan.FromMilliseconds(milliSec);

        // Calculate the time interval
        TimeSpan timeInterval = mCurrentTime - mPreviousTime;
        long currentTicks = timeInterval.Ticks;

        // With a 24h target, a period started at 10:00 is still running at 09:00 the next day (23h
        // elapsed). The flags are then forced back to false every frame, even if a saved value had
        // set them. Completing every challenge ends the period early.
        if ( currentTicks < mTargetTime.Ticks && !AllChallengesAreCompleted() )
        {
            // Not reach the target yet
            mTimeOut = false;
            mRewardIsAvailable = false;
        }
        else if ( !mRewardIsAvailable ) // second condition to make sure this is done only once
        {
            // Passed mTargetTime, therefore we should provide the player with reward button and later on change set of challenges
            mRewardIsAvailable = true;
            mTimeOut = true;
            Main.Instance.playerProfile.Save();
        }
    }

    /// <summary>
    /// Order matters here. Unfinished challenges are flagged timed out before the new set is
    /// picked, so that pick passes over them. Completed ones pay their own reward. The flags are
    /// only reset after the new set exists.
    /// </summary>
    public  void    OnPressCollectButton()
    {
        // Give player reward of the completed ones
        for ( int i = 0; i < mCurrentSet.Count; ++i )
        {
            if ( !mCurrentSet[i].AchievementCompleted )
            {
                // This flag makes GetNewChallenge skip the challenge unless every difficulty comes
                // up empty.
                mCurrentSet[i].IsTimedOut = true;
            }
            else
            {
                mCurrentSet[i].GiveReward();
            }
        }

        // Give the player HC if they completed all the challenges
        if ( AllChallengesAreCompleted() )
        {
            int HC = HardCurrencyCanBeRewarded();
            Main.Instance.playerProfile.AddHardCurrency(HC, PlayerClientProfile.EconomyType.Mission, "Reward", "MissionReward");
            Main.Instance.PreLoadedSounds.GameplaySounds.OnPurchaseSuccess();
        }

        // Clear and create a new set of challenges
        CreateNewChallengeSet(true, true);

        if (onNewChallengesGenerated != null)
        {
            onNewChallengesGenerated.Invoke();
        }

        // Reset the timeout status
        ResetAllTimeOutChallenges();
        mRewardIsAvailable = false;
        mTimeOut = false;
    }

    /// <summary>
    /// Returns true for an empty set, since no challenge fails the check.
    /// </summary>
    public  bool    AllChallengesAreCompleted()
    {
        bool result = true;
        for ( int i = 0; i < mCurrentSet.Count; ++i )
        {
            if ( !mCurrentSet[i].AchievementCompleted )
            {
                result = false;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Two skill challenges give 4 hard currency; a set with none gives 1.
    /// </summary>
    public  int     HardCurrencyCanBeRewarded()
    {
        // Find the number of skill challenges and therefore number of HC can be rewarded
        int skillChallenges = 0;
        for( int i = 0; i < mCurrentSet.Count; ++i )
        {
            if ( mCurrentSet[i].GetData().IsSkillChallenge )
            {
                skillChallenges++;
            }
        }

        if ( skillChallenges == 0 )
        {
            return 1; // All mission challenges completed, grant no skill challenge bonus
        }

        return skillChallenges * 2;
    }

    /// <summary>
    /// True when the period has timed out, when any completed challenge has not been shown to the
    /// player yet, or when all are completed (which includes an empty set).
    /// </summary>
    public  bool    ShouldGenerateUIScreen()
    {
        bool showNotification = false;
        for ( int i = 0; i < mCurrentSet.Count; ++i )
        {
            if ( mCurrentSet[i].AchievementCompleted && !mCurrentSet[i].ShowedToPlayer )
            {
                showNotification = true;
            }
        }

        if ( mTimeOut || showNotification || AllChallengesAreCompleted() )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Indices at or beyond the set's size are ignored.
    /// </summary>
    public void     MarkChallengeAsFinished(int index)
    {
        if ( index < mCurrentSet.Count )
        {
            mCurrentSet[index].FinishChallenge();
        }
    }
    
    /// <summary>
    /// Walks the whole pool, not just the current set, using the last fight's stats from
    /// CombatController and the static victory data. Challenges with a positive count-based target
    /// accumulate GoogleCount and report a percentage. The rest are one-shot checks, judged only
    /// after a victory.
    /// </summary>
    public  void    UpdateGoogleAchievements()
    {
        // Update the state of complete for Google Achievements
        if ( Singleton<TutorialManager>.Instance.AllowAchievements )
        {
            foreach ( HdAchievementRunTimeData entry in AllChallenges )
            {
                if ( !entry.GoogleAchievementComplete )
                {
                    // Example: MaxTarget 100 with Increament 2 gives a count target of 50. An
                    // Increament of zero or below gives 0 and routes the entry to the one-shot
                    // checks.
                    float googleTargetCount = entry.GetData().Increament > 0 ? entry.GetData().MaxTarget / entry.GetData().Increament : 0;
                    if ( googleTargetCount > 0 )
                    {
                        switch ( entry.GetData().AchievementName )
                        {
                            case "SLASH_ENEMY":
                                // The slash target is fixed at 50 whatever the definition says.
                                entry.GoogleCount += CombatController.Instance.CombatExtraStats.SlashCount;
                                googleTargetCount = 50;
                                break;
                            case "DEFEAT_ENEMIES":
                                // Enemy team size is only added after a won fight.
                                if ( _victory ) //only if the player has won the fight
                                {
                                    entry.GoogleCount += CombatController.Instance.CombatExtraStats.EnemyTeamSize;
                                }								
                                break;
                            case "PARRY":
                                entry.GoogleCount += CombatController.Instance.CombatExtraStats.ParryCount;
                                break;
                            case "BLOCK":
                                entry.GoogleCount += CombatController.Instance.CombatExtraStats.BlockCount;
                                break;
                            case "FP_STREAK":
                                // The streak count is assigned rather than added, and only after a
                                // fighting pit mission. The target is fixed at 9.
                                if ( Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit )
                                {
                                    entry.GoogleCount = ( Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().StreaksCompleted );
                                    HdDebug.Log("DDD: FPS Streak -> " + entry.GoogleCount);
                                }
                                googleTargetCount = 9;
                                break;
                            case "WIN_BATTLES_USING_HERCULES":
                                // Each win that includes the named hero in the team adds one.
                                if ( _victory && _heros.Contains( "Hercules" ) )
                                {
                                    entry.GoogleCount += 1;
                                }
                                break;
                            case "WIN_BATTLES_USING_TYDEUS":
                                if ( _victory && _heros.Contains( "Tydeus" ) )
                                {
                                    entry.GoogleCount += 1;
                                }
                                break;
                            case "WIN_BATTLES_USING_AMPHIARIUS":
                                if ( _victory && _heros.Contains( "Amphiarius" ) )
                                {
                                    entry.GoogleCount += 1;
                                }
                                break;
                            case "WIN_BATTLES_USING_ATALANTA":
                                if ( _victory && _heros.Contains( "Atalanta" ) )
                                {
                                    entry.GoogleCount += 1;
                                }
                                break;
                            case "WIN_BATTLES_USING_AUTOLYCUS":
                                if ( _victory && _heros.Contains( "Autolycus" ) )
                                {
                                    entry.GoogleCount += 1;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    // Example: GoogleCount 20 against a target of 50 gives 40, truncated to an int
                    // by the cast, and is sent as progress. Reaching 50 marks the achievement
                    // complete instead.
                    if ( googleTargetCount > 0 && entry.GoogleCount >= googleTargetCount )
                    {
                        HdDebug.Log("DDD: --" + entry.GetData().AchievementName + " Completed.");
                        GoogleAchievementComplete( entry );
                    }
                    else if ( googleTargetCount > 0 )
                    {
                        entry.GoogleAchievementPercentage = (int)( 100f * entry.GoogleCount / googleTargetCount);
                        HdDebug.Log ("DDD: --" + entry.GetData().AchievementName + " Updated -> " + entry.GoogleAchievementPercentage + "%");
                        Zenmetor.Plugins.ASocial.PlayGameServices.UpdateProgress(entry.GetData().AchievementName, (float)entry.GoogleAchievementPercentage );
                    }
                    else if ( _victory ) // only if the player has won the fight
                    {
                        switch( entry.GetData().AchievementName )
                        {
                            case "WIN_WITHOUT_DAMAGE1":
                                // Needs both the flag passed to VictoryDataUpdate and a fight with
                                // no revive.
                                if ( !CombatController.Instance.IsPlayerRevived && _noDamageTaken )
                                {                                
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> No Damage.");
                                    GoogleAchievementComplete( entry );
                                }
                                break;
                            case "DEFEAT_ENEMIES_WITHOUT_BLOCK":
                                if ( CombatController.Instance.CombatExtraStats.BlockCount == 0 )
                                {
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> No Blocking.");
                                    GoogleAchievementComplete( entry );
                                }
                                else
                                {
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> " + CombatController.Instance.CombatExtraStats.BlockCount + " blocks.");
                                }
                                break;
                            case "DEFEAT_ENEMIES_WITHOUT_PARRY":
                                if ( CombatController.Instance.CombatExtraStats.ParryCount == 0 )
                                {
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> No Parry.");
                                    GoogleAchievementComplete( entry );
                                }
                                else
                                {
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> " + CombatController.Instance.CombatExtraStats.ParryCount + " parries.");
                                }
                                break;
                            case "DEFEAT_ENEMIES_WITHOUT_RAGE":
                                if ( CombatController.Instance.CombatExtraStats.RageCount == 0 )
                                {
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> No Rage.");
                                    GoogleAchievementComplete( entry );
                                }
                                else
                                {
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> " + CombatController.Instance.CombatExtraStats.RageCount + " rages.");
                                }
                                break;
                            case "WIN_WITHOUT_TAGGING":
                                // Needs a team of more than one hero, so solo fights with zero
                                // tags do not count.
                                if ( CombatController.Instance.CombatExtraStats.TagCount == 0 && CombatController.Instance.CombatExtraStats.HeroTeamSize > 1 )
                                {
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> No Tagging.");
                                    GoogleAchievementComplete( entry );
                                }
                                else
                                {
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> " + CombatController.Instance.CombatExtraStats.TagCount + " tags.");
                                }
                                break;
                            case "DEFEAT_USING_SCRATCH_AS_FINAL_BLOW":
                                if ( CombatController.Instance.CombatExtraStats.FinalBlowType == HdAchievementData.FinalBlow.Scratch )
                                {
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> Final Blow was a scratch");
                                    GoogleAchievementComplete( entry );
                                }
                                else
                                {
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> Final Blow was not a scratch");
                                }
                                break;
                            case "WIN_WITHIN_FIXED_TIME":
                                // Elapsed time is taken as 60 minus CombatTimer; with CombatTimer
                                // at 35 that is 25, which is within the 30-second limit.
                                float totalTime = 60 - CombatController.Instance.CombatTimer;
                                HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> " + totalTime);
                                if ( totalTime <= 30f )
                                {
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> Under 30 secs.");
                                    GoogleAchievementComplete( entry );
                                }
                                else
                                {
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> " + totalTime + " secs.");
                                }
                                break;
                            case "WIN_USING_SCRATCHES":
                                // Completes when the fight used no slashes at all.
                                if ( CombatController.Instance.CombatExtraStats.SlashCount == 0 )
                                {
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> Only used scratches.");
                                    GoogleAchievementComplete( entry );
                                }
                                else
                                {
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> " + CombatController.Instance.CombatExtraStats.SlashCount);
                                }
                                break;
                            case "WIN_USING_TAGGING":
                                // Needs at least 25 tags in the fight.
                                if ( CombatController.Instance.CombatExtraStats.TagCount >= 25 )
                                {
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> Used more than 25 Tags.");
                                    GoogleAchievementComplete( entry );
                                }
                                else
                                {
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> " + CombatController.Instance.CombatExtraStats.TagCount + " tags.");
                                }
                                break;
                            case "WIN_WITH_HEALTH":
                                //If Player hp is lower than 5% until the battle end and wins
                                float healthTotal = Main.Instance.playerProfile.PlayerManager.CurrentPlayer.Config.Stats.TotalHp;
                                float healthCurr = Main.Instance.playerProfile.PlayerManager.CurrentPlayer.Config.Stats.CurrentHp;
                                // Example: 4 HP left of 100 is a ratio of 0.04, which is at or
                                // below 0.05 and so completes.
                                if ( healthCurr / healthTotal <=  0.05f )
                                {
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> won with less than 5%.");
                                    GoogleAchievementComplete( entry );
                                }
                                else
                                {
                                    HdDebug.Log("DDD: -- " + entry.GetData().AchievementName + " -> " + healthCurr / healthTotal);
                                }
                                break;
                            default:
                                HdDebug.Log("DDD: --" + entry.GetData().AchievementName + " Updated -> Not Done");
                                break;
                        }
                    }
                }
                else
                {
                    HdDebug.Log("DDD: " + entry.GetData().AchievementName + " -> Already Completed. Skipping.");
                }
            }
        }

        // Fight data is cleared even when achievements are not allowed, so each fight starts from
        // an empty hero list and no victory.
        _heros.Clear();
        _victory = false;
        _noDamageTaken = false;
    }

    /// <summary>
    /// Completes only while signed in. Otherwise the entry stays incomplete and is evaluated again
    /// on a later call; its GoogleCount is kept on the entry.
    /// </summary>
    private void GoogleAchievementComplete( HdAchievementRunTimeData _achievement )
    {
        if ( Zenmetor.Plugins.ASocial.PlayGameServices.IsSignedIn )
        {
            HdDebug.Log("DDD: GoogleAchievementComplete -> " + _achievement.GetData().AchievementName + " set to complete.");
            Zenmetor.Plugins.ASocial.PlayGameServices.UpdateProgress( _achievement.GetData().AchievementName, 100f );
            _achievement.GoogleAchievementPercentage = 100;
            _achievement.GoogleAchievementComplete = true;
        }
        else
        {
            HdDebug.Log("DDD: Not logged into Google+. Holding off on completing achievement.");
        }
    }

    /// <summary>
    /// Must run before UpdateGoogleAchievements for any win-dependent check to pass. Heroes are
    /// appended, so duplicates can appear, which the Contains checks tolerate.
    /// </summary>
    public static void VictoryDataUpdate( List<string> heros, bool noDamageTaken )
    {
        foreach ( string hero in heros )
        {
            _heros.Add( hero );
        }
        _victory = true;
        _noDamageTaken = noDamageTaken;
    }


    /// <summary>
    /// Skipped on Amazon builds and when not signed in to Play Games.
    /// </summary>
    public void UpdateTopFighterLeaderBoard()
    {
        HdDebug.Log("DDD: Updating Top Fighter Leaderboard with Battle Score " + Main.Instance.playerProfile.PlayerScore );
        if ( !Properties.IsBuildAmazon() && Zenmetor.Plugins.ASocial.PlayGameServices.IsSignedIn )
        {
            Zenmetor.Plugins.ASocial.PlayGameServices.SubmitScore( "HERCULES_TOP_FIGHTERS", Main.Instance.playerProfile.PlayerScore );
        }
    }


    /// <summary>
    /// These return the list fields themselves, so callers that change them change the system's
    /// state.
    /// </summary>
    public List<HdAchievementData>          AllData                 { get { return mAllData; } }
    public List<HdAchievementRunTimeData>   AllChallenges           { get { return mAllChallenges; } }
    public List<HdAchievementRunTimeData>   CurrentChallengeSet     { get { return mCurrentSet; } }
    public List<HdAchievementRunTimeData>   PreviousChallengeSet    { get { return mOldSet; } }
    public DateTime                         PreviousTime            { get { return mPreviousTime; } }
    public DateTime                         CurrentTime             { get { return mCurrentTime; } }
    public TimeSpan                         TargetTime              { get { return mTargetTime; } }
    public bool                             IgnoreSystem            { get { return mIgnoreSystem; } }
    public bool                             IsRewardAvailable       { get { return mRewardIsAvailable; } }



    /// <summary>
    /// Candidates must match the difficulty and have a TargetLabourIndex no higher than the current
    /// labour index plus one. Among them, the lowest IterationForChallenges wins, and the strict
    /// comparison gives ties to the earliest in pool order. Example: iterations 3, 1, 1 pick the
    /// second. Timed-out ones are skipped unless ignoreTimeOut is set, and null comes back when
    /// nothing qualifies.
    /// </summary>
    private HdAchievementRunTimeData    GetNewChallenge( int difficultyLevel, bool ignoreTimeOut)
    {
        // Clear temporary set
        mTempSet.Clear();

        // Retrive all challenges in the difficulty level
        int laborIndex = Main.Instance.playerProfile.LabourManager.CurrentLabourIndex + 1;
        for ( int i = 0; i < mAllChallenges.Count; ++i )
        {
            if ( mAllChallenges[i].GetData().TargetLabourIndex <= laborIndex
                                        && mAllChallenges[i].GetData().Difficulty == difficultyLevel)
            {
                mTempSet.Add( mAllChallenges[i] );
            }
        }

        // Find the challenge where iteration count is the lowest
        int selectedIndex = -1;
        int smallestNumber = 999999;
        for ( int i = 0; i < mTempSet.Count; ++i )
        {
            if ( mTempSet[i].IterationForChallenges < smallestNumber )
            {
                if ( !mTempSet[i].IsTimedOut || ignoreTimeOut )
                {
                    smallestNumber = mTempSet[i].IterationForChallenges;
                    selectedIndex = i;
                }
            }
        }

        if ( selectedIndex >= 0 )
        {
            return mTempSet[selectedIndex];
        }

        // Error, shouldn't happen
        return null;
    }

    /// <summary>
    /// Starts a new period at the current clock and moves the current set into mOldSet. Completed
    /// non-leaderboard challenges get an extra iteration so the rotation favours others. Then one
    /// challenge is picked per difficulty, activated, cleared of completion and given a fresh
    /// target. Saving is on by default.
    /// </summary>
    private void CreateNewChallengeSet( bool showNotification, bool save = true )
    {
        mPreviousTime = mCurrentTime;
        mOldSet.Clear();

        for ( int i = 0; i < mCurrentSet.Count; ++i )
        {
            if ( mCurrentSet[i].AchievementCompleted && !mCurrentSet[i].GetData().IsLeaderboard )
            {
                mCurrentSet[i].IncreaseIterationCount();
            }
            mOldSet.Add( mCurrentSet[i] );
        }

        mCurrentSet.Clear();
        

        // One pick each for difficulty 1, 2 and 3, so a set holds at most three challenges.
        HdAchievementRunTimeData cha = GetNewChallenge(1, false );
        if ( cha != null )
        {
            mCurrentSet.Add( cha );
        }

        cha = GetNewChallenge(2, false );
        if ( cha != null )
        {
            mCurrentSet.Add( cha );
        }

        cha = GetNewChallenge(3, false );
        if ( cha != null )
        {
            mCurrentSet.Add( cha );
        }

        // Timed-out challenges are reconsidered only when all three difficulties came up empty,
        // not when just some did.
        if ( mCurrentSet.Count == 0 )
        {
            // No challenges available, picking again including timed out ones
            cha = GetNewChallenge(1, true );
            if ( cha != null )
            {
                mCurrentSet.Add( cha );
            }

            cha = GetNewChallenge(2, true );
            if ( cha != null )
            {
                mCurrentSet.Add( cha );
            }

            cha = GetNewChallenge(3, true );
            if ( cha != null )
            {
                mCurrentSet.Add( cha );
            }
        }


        for ( int i = 0; i < mCurrentSet.Count; ++i )
        {
            mCurrentSet[i].IsActive = true;
            mCurrentSet[i].AchievementCompleted = false;
            mCurrentSet[i].SetDynamicTarget();
        }

        if ( showNotification && mCurrentSet.Count > 0 )
        {
            Singleton<HdInGameNotification>.Instance.AddNotication(LocaleManager.GetString("new_challenges_available"), false, Notification.Type.Challenges);
        }

        // Reset runs on every old challenge, including ones picked again. Those are re-activated
        // and re-targeted after their Reset.
        for ( int i = 0; i < mOldSet.Count; ++i )
        {
            mOldSet[i].Reset();
            if ( mCurrentSet.Contains( mOldSet[i] ) )
            {
                mOldSet[i].IsActive = true;
                mOldSet[i].SetDynamicTarget();
            }
        }

        if ( save)
        {
			// Adding this line because when opening it again the time is the same from the file.
            Main.Instance.playerProfile.Save();
        }
    }

    /// <summary>
    /// Calls Reset on every challenge flagged timed out across the whole pool, not only the current
    /// set.
    /// </summary>
    private void ResetAllTimeOutChallenges()
    {
        for ( int i = 0; i < mAllChallenges.Count; ++i )
        {
            if ( mAllChallenges[i].IsTimedOut )
            {
                mAllChallenges[i].Reset();
            }
        }
    }


}
