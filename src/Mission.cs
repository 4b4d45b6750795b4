/*
 * Builds and tracks the runtime state of one mission: a list of Battle objects made from a
 * MissionData, a current battle index, and lock and completion flags on each battle.
 * CreateRunTimeData must run first. After it, either LoadFromPlayerProfile restores saved progress
 * or AssignDefaultData opens the first battle. Each result then goes through
 * MarkBattleAsCompletedAndGiveReward, which pays rewards through the player profile singletons
 * and, for story and generic missions, moves the index on. The current index may equal the battle
 * count, meaning every battle is done. Accessors such as CurrentBattle step back to the last
 * battle in that case.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
/// <summary>
/// Contains Battle object
/// </summary>
public class Mission
{
	private Labour mLabour;
	private MissionData mMissionData;
	private List<Battle> mMissionBattles;
	/// <summary>
	/// Stays -1 until CreateRunTimeData sets it to 0. A value equal to the battle count means the
	/// mission has run past its last battle.
	/// </summary>
	private int mCurrentBattleindex = -1;
	private bool mIsBossBattle;
	private int mCurrentBattleFailedCount;
	/// <summary>
	/// Holds the name passed to SetBattleAccordingToHeroName and is returned by SelectedHeroName.
	/// </summary>
	private string mHeroNameForSFH = string.Empty;
	/// <summary>
	/// For generic missions, GetLastOpenBattle returns the battle at this index instead of the
	/// current one. It is set during loading and by SetBattleAccordingToHeroName.
	/// </summary>
	private int mPrevBattleIndexForSFH;
	
	public Mission(Labour labour)
	{
		mLabour = labour;
		mMissionBattles = new List<Battle>();
		mCurrentBattleFailedCount = 0;
	}
	
	/// <summary>
	/// resets to default battle
	/// </summary>
	public void ResetBattle ()
	{
		// Rebuilds fresh Battle objects from the stored mission data, so CreateRunTimeData must
		// have been called once before. AssignDefaultData then opens battle 0.
		CreateRunTimeData(mMissionData);
		AssignDefaultData();
	}
	
	/// <summary>
	/// Creates the run time data.
	/// </summary>
	/// <param name="data">Data.</param>
	public void CreateRunTimeData(MissionData data)
	{
		
		mCurrentBattleindex = 0;
		mMissionData = data;
		if(mMissionBattles != null)
		{
			mMissionBattles.Clear();
			// Creates one Battle per BattleList entry, in the same order, so a battle index here
			// equals its index in the data list. Saved progress relies on this.
			for(int x =0; x< data.BattleList.Count;++x)
			{
				Battle battle = new Battle();
				battle.CreateRunTimeData(data.BattleList[x],this);
				mMissionBattles.Add(battle);
			}
		}
	}

	public void UnlockAllBattles()
	{
		for(int i=0; i<mMissionBattles.Count; i++)
		{
			mMissionBattles[i].IsLocked = false;
		}
	}

	public bool UnlockBattle(int battleId)
	{
		if(battleId >= 0 && battleId < mMissionBattles.Count)
		{
			mMissionBattles[battleId].IsLocked = false;
			return true;
		}
		return false;
	}

	public void UnlockBossBattle()
	{
		for(int i=0; i<mMissionBattles.Count; i++)
		{
			if(mMissionBattles[i].BattleData.FightType == FightType.BossBattle)
			{
				mMissionBattles[i].IsLocked = false;
			}
		}
	}

	public void AssignDefaultData()
	{
		mCurrentBattleindex = 0;
		// Needs at least one battle, because index 0 is used directly.
		mMissionBattles[mCurrentBattleindex].IsLocked = false;
	}
	
	/// <summary>
	/// Loads from player profile. related to player progress
	/// </summary>
	/// <param name="node">Node.</param>
	public void LoadFromPlayerProfile (XmlNode node)
	{
		if(CurrentMissionData.MissionType == eMissionType.StoryMission)
		{
			// For story missions the node text is a comma list of completed battle indices. For
			// example, with five battles, "0,1,2" marks battles 0 to 2 as completed and unlocked,
			// and the current index becomes 3.
			string nodeData = node.InnerXml;
			string[] completedBattlesArray = nodeData.Split(',');
			for(int i = 0; i<completedBattlesArray.Length; i++)
			{
				if(!string.IsNullOrEmpty(completedBattlesArray[i]))
				{
					int indexValue = int.Parse(completedBattlesArray[i]);
					// An index past the battle list is skipped here, but it can still set the
					// current index below.
					if(indexValue < mMissionBattles.Count)
					{
						mMissionBattles[indexValue].SetDefaultInfo();
						mMissionBattles[indexValue].IsCompleted = true;
						mMissionBattles[indexValue].IsLocked = false;
					}
				}
			}
			// The current index is the last entry plus one. An empty text, or one ending in a
			// comma, leaves an empty last entry, so the index falls back to 0.
			if(!string.IsNullOrEmpty(completedBattlesArray[completedBattlesArray.Length-1]))
			{
				mCurrentBattleindex = int.Parse(completedBattlesArray[completedBattlesArray.Length-1])+1;
			}
			else
			{
				mCurrentBattleindex = 0;
			}
		}
		else if(CurrentMissionData.MissionType == eMissionType.GenericMission)
		{
			string nodeData = node.InnerXml;
			string[] completedBattlesArray = nodeData.Split(',');
			
			// With several entries, entry i is a completed count for the hero at position i in the
			// hero data list. For each hero, the first battles whose rules match that hero are
			// marked done, up to that count. For example, "2,1" completes the first two battles of
			// hero 0 and the first battle of hero 1.
			if(completedBattlesArray.Length > 1)
			{
				for(int i=0; i<completedBattlesArray.Length; i++)
				{
					int battleIdInSingleStyle = int.Parse(completedBattlesArray[i]);
					
					string className = HdHeroDataManager.Instance.DataList[i].ObjectId;
					for(int j=0,complCount = 0; j<mMissionBattles.Count && complCount<battleIdInSingleStyle ; j++)
					{
						Rule rule = mMissionBattles[j].BattleData.GetParentRule(className);
						if(rule != null)
						{
							mMissionBattles[j].IsCompleted=true;
							mMissionBattles[j].IsLocked = false;
							complCount++;
						}
					}
				}
			}
			else if(completedBattlesArray.Length == 1)
			{
				// A single entry is the number of leading battles to mark as completed. For
				// example, "3" completes battles 0 to 2.
				int count = int.Parse(completedBattlesArray[0]);
				for(int i=0; i<count; i++)
				{
					mMissionBattles[i].SetDefaultInfo();
					mMissionBattles[i].IsCompleted = true;
					mMissionBattles[i].IsLocked = false;
				}
			}
			
			// The first entry becomes the current index even when the list holds per-hero counts.
			// The previous index stays one below it, but not below 0.
			mCurrentBattleindex = int.Parse(completedBattlesArray[0]);
			
			if(mCurrentBattleindex > 0)
			{
				mPrevBattleIndexForSFH = mCurrentBattleindex-1;
			}
			else
			{
				mPrevBattleIndexForSFH = mCurrentBattleindex;
			}
		}
		else
		{
			// For other mission types the text is a single battle index. It is capped at the
			// battle count, and every battle before it is marked completed and unlocked.
			mCurrentBattleindex = int.Parse(node.InnerXml);
			if(mCurrentBattleindex < mMissionBattles.Count)
			{
				mMissionBattles[mCurrentBattleindex].SetDefaultInfo();
			}
						
			if(mCurrentBattleindex > mMissionBattles.Count)
			{
				mCurrentBattleindex = mMissionBattles.Count;
			}
			
			for(int i=0; i<mCurrentBattleindex; i++)
			{
				mMissionBattles[i].IsCompleted = true;
				mMissionBattles[i].IsLocked = false;
			}
			
			mPrevBattleIndexForSFH = mCurrentBattleindex;
		}
		
		// Generic missions skip this step. For the other types, the current battle is reopened and
		// the boss flag follows it. Every later battle is reset to not completed and locked, so
		// with five battles and index 3, battle 4 ends up locked.
		if(CurrentMissionData.MissionType != eMissionType.GenericMission)
		{
			if(mCurrentBattleindex < mMissionBattles.Count)
			{
				mMissionBattles[mCurrentBattleindex].IsCompleted = false;
				mMissionBattles[mCurrentBattleindex].IsLocked = false;
				if(mMissionBattles[mCurrentBattleindex].BattleData.FightType == FightType.BossBattle)
				{
					mIsBossBattle = true;
				}
				else
				{
					mIsBossBattle = false;
				}
			}

			for(int i=mCurrentBattleindex+1; i<mMissionBattles.Count; i++)
			{
				mMissionBattles[i].IsCompleted = false;
				mMissionBattles[i].IsLocked = true;
			}
		}
		
		// The fighting pit and the contract fight are chosen from the ids on battle 0 only.
		if (mMissionData.MissionType == eMissionType.FightingPit)
		{
			SetCurrentFightingPit();
		}
		if (mMissionData.MissionType == eMissionType.ContractFight)
		{
			SetCurrentContractFight();
		}
	}
	
	public void IncrementCurrentBattleFailedCount()
	{
		mCurrentBattleFailedCount++;
	}
	
	public void SetCurrentBattleFailedCount(int failedCount)
	{
		mCurrentBattleFailedCount = failedCount;
	}
	
	public int GetCurrentBattleFailedCount()
	{
		return mCurrentBattleFailedCount;
	}
		
	public void MarkMissionAsCompleted()
	{
		if(mMissionData.MissionType == eMissionType.StoryMission)
		{
			for(int i=0; i<mMissionBattles.Count; i++)
			{
				mMissionBattles[i].IsCompleted = true;
				mMissionBattles[i].IsLocked = false;
			}
			mCurrentBattleindex = mMissionBattles.Count;
		}
	}
	
	/// <summary>
	/// Marks the battle as completed and gives reward. all logic related to reward
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	public void MarkBattleAsCompletedAndGiveReward(bool success)
	{
		if(success)
		{
			// For story and generic missions this needs the current index to be below the battle
			// count, because the current battle is read directly. The reward and the fighting pit
			// unlock both read the current index, so they must run before it is incremented
			// further down.
			if(mMissionData.MissionType == eMissionType.GenericMission || mMissionData.MissionType == eMissionType.StoryMission)
			{
				mMissionBattles[mCurrentBattleindex].IsCompleted = true;
				mMissionBattles[mCurrentBattleindex].RunCustomEvent(eCustomEvent.MissionCompleted);

				if (!Main.Instance.playerProfile.hasUserRatedTheGame)
				{
					Main.Instance.IncrementMissionCompletedCount();
				}
				GiveReward();

				// If battle has unlock fighting pit variable set to true, unlock the fighting pit.
				if (!Main.Instance.playerProfile.LabourManager.CurrentLabour.IsFightingPitUnlocked && 
				    mMissionBattles[mCurrentBattleindex].BattleData.UnlockFightingPit)
				{
					Main.Instance.playerProfile.LabourManager.CurrentLabour.IsFightingPitUnlocked = true;
				}
				
				// The increment is capped at the battle count. The next battle, if there is one,
				// is unlocked and sets the boss flag. After the last battle the index equals the
				// count and the boss flag is left unchanged.
				if(mCurrentBattleindex < mMissionBattles.Count)
				{
					mCurrentBattleindex++;
				}
				if(mCurrentBattleindex < mMissionBattles.Count)
				{
					mMissionBattles[mCurrentBattleindex].IsLocked = false;
					if(mMissionBattles[mCurrentBattleindex].BattleData.FightType == FightType.BossBattle)
					{
						mIsBossBattle = true;
					}
					else
					{
						mIsBossBattle = false;
					}
				}
			}
			else if(mMissionData.MissionType == eMissionType.FightingPit)
			{
				FightingPitScore.LeaderBoardScoreData scoreData = HdFightingPitEventDataManager.Instance.GetCurrentFightingPit().ScoreData.GetScoreForLeaderboard();
				// Only points from before the last streak are added here. For example, 500 total
				// points with 120 in the last streak adds 380.
				int pointsWithoutLastStreak = scoreData.TotalPoints - scoreData.LastStreakPoints;
				Main.Instance.playerProfile.AddScore((uint)pointsWithoutLastStreak);
			}
			else if(mMissionData.MissionType == eMissionType.ContractFight)
			{
				int sc = HdContractFightEventDataManager.Instance.GetRewardSC();
				Main.Instance.playerProfile.AddSoftCurrency(sc, PlayerClientProfile.EconomyType.Mission, "Reward", "MissionReward");
				int xp = HdContractFightEventDataManager.Instance.GetRewardXP();
				XpManager.Instance.AddXp(xp);
			}
		}
		else
		{
			// Only story and generic missions get a consolation reward, but every mission type
			// adds a failed attempt to its current battle.
			if(mMissionData.MissionType == eMissionType.GenericMission || mMissionData.MissionType == eMissionType.StoryMission)
			{
				GiveConsolationReward();
			}
			mMissionBattles[mCurrentBattleindex].FailedAttempts++;
		}
	}
	
	public void CashOutAllRewardsForFightingPit()
	{
		FightingPitScore.LeaderBoardScoreData scoreData = HdFightingPitEventDataManager.Instance.GetCurrentFightingPit().ScoreData.GetScoreForLeaderboard();
		// Unlike a single fighting pit win, this pays the full leaderboard total, including the
		// last streak, as soft currency.
		Main.Instance.playerProfile.AddSoftCurrency(scoreData.TotalPoints, PlayerClientProfile.EconomyType.Mission, "Reward", "MissionReward");
	}
	
	/// <summary>
	/// Gives the reward with logic.
	/// </summary>
	public void GiveReward()
	{
		// Pays the current battle's soft currency, hard currency and XP, so the caller must not
		// have moved the index yet.
		Main.Instance.playerProfile.AddSoftCurrency(mMissionBattles[mCurrentBattleindex].BattleData.Reward.SoftCurrency, PlayerClientProfile.EconomyType.Mission, "Reward", "MissionReward");
		Main.Instance.playerProfile.AddHardCurrency(mMissionBattles[mCurrentBattleindex].BattleData.Reward.HardCurrency, PlayerClientProfile.EconomyType.Mission, "Reward", "MissionReward");
		XpManager.Instance.AddXp(mMissionBattles[mCurrentBattleindex].BattleData.Reward.RewardXp);
		
		if(!string.IsNullOrEmpty(mMissionBattles[mCurrentBattleindex].BattleData.Reward.HeroName))
		{
			HeroData data = HdHeroDataManager.Instance.GetDataById(mMissionBattles[mCurrentBattleindex].BattleData.Reward.HeroName);
			if(data != null)
			{
				// The new hero is put into a selected slot only while fewer than three players are
				// selected. For example, with two selected this passes true.
				bool slotEmpty = Main.Instance.playerProfile.PlayerManager.SelectedPlayers.Length < 3 ? true : false;
				PlayerInfoData playerData = Main.Instance.playerProfile.PlayerManager.AddPlayer(data,slotEmpty);
				if(playerData != null)
				{
				}
			}			
		}
	}
	
	/// <summary>
	/// if player Lose a battle then gives consolation reward
	/// </summary>
	public void GiveConsolationReward()
	{
		int sc = 0;
		int hc = 0;
		int xp = 0;
		// A battle's own consolation reward is used as it is. Without one, soft and hard currency
		// are the full reward times a settings factor, truncated, and XP stays 0. For example, 150
		// soft currency with a factor of 0.3 gives 45. A missing setting leaves that currency at
		// 0.
		if(mMissionBattles[mCurrentBattleindex].BattleData.ConsolationReward != null)
		{
			sc = mMissionBattles[mCurrentBattleindex].BattleData.ConsolationReward.SoftCurrency;
			hc = mMissionBattles[mCurrentBattleindex].BattleData.ConsolationReward.HardCurrency;
			xp = mMissionBattles[mCurrentBattleindex].BattleData.ConsolationReward.RewardXp;
		}
		else
		{
			if(Main.Instance.Settings.GetFloat("SCConsolation") != null)
			{
				sc = (int)(mMissionBattles[mCurrentBattleindex].BattleData.Reward.SoftCurrency * Main.Instance.Settings.GetFloat("SCConsolation").Value);	
			}
			
			if(Main.Instance.Settings.GetFloat("HCConsolation") != null)
			{
				hc = (int)(mMissionBattles[mCurrentBattleindex].BattleData.Reward.HardCurrency * Main.Instance.Settings.GetFloat("HCConsolation").Value);
			}
		}
		
		Main.Instance.playerProfile.AddSoftCurrency(sc, PlayerClientProfile.EconomyType.Mission, "Reward", "MissionReward");
		Main.Instance.playerProfile.AddHardCurrency(hc, PlayerClientProfile.EconomyType.Mission, "Reward", "MissionReward");
		XpManager.Instance.AddXp(xp);
	}
	
	
	/// <summary>
	/// set Selected fighting pit index
	/// </summary>
	public void SetCurrentFightingPit()
	{
		HdFightingPitEventDataManager.Instance.SetCurrentPitIndex(mMissionBattles[0].BattleData.PitId);
	}
	
	
	public void SetCurrentContractFight()
	{
		HdContractFightEventDataManager.Instance.SetCurrentFightIndex(mMissionBattles[0].BattleData.ContractFightId);
	}
	
	/// <summary>
	/// Gets the data of battle that is unlocked (not locked) and both completed and a non-completed battles or only the default one 
	/// (depends on requirement). Refer LabourInfo in the game.
	/// </summary>
	/// <returns>The last open battle data.</returns>
	public BattleData GetLastOpenBattleData()
	{
		// When every battle is done, the index equals the count, so the last battle is returned
		// instead.
		if(mCurrentBattleindex == mMissionBattles.Count)
		{
			return mMissionBattles[mCurrentBattleindex-1].BattleData;
		}
		return mMissionBattles[mCurrentBattleindex].BattleData;
	}
	
	public Battle GetLastOpenBattle()
	{
		// Generic missions return the battle at the previous index rather than the current one.
		if(CurrentMissionData.MissionType == eMissionType.GenericMission)
		{
			return mMissionBattles[mPrevBattleIndexForSFH];
		}
		
		if(mCurrentBattleindex == mMissionBattles.Count)
		{
			return mMissionBattles[mCurrentBattleindex-1];
		}
		return mMissionBattles[mCurrentBattleindex];
	}
	
	
	/// <summary>
	/// Gets the index of the current goal.refer RuleInfo pannel in game for clearity.
	/// </summary>
	/// <returns>The current goal index.</returns>
	public int GetCurrentGoalIndex()
	{
		return 0;
	}
	
	public int GetGoalIndexForPit(string pitId)
	{
		return 0;
	}
	
	public int GetNumberOfBattles()
	{
		return mMissionBattles.Count;
	}
	
	public int GetNumberOfBattlesCompleted()
	{
		int count = 0;
		for(int i=0; i<mMissionBattles.Count; i++)
		{
			if(mMissionBattles[i].IsCompleted)
			{
				count++;
			}
		}
		return count;
	}
	
	public Battle GetBossBattle()
	{
		for(int i=0; i<mMissionBattles.Count; i++)
		{
			if(mMissionBattles[i].BattleData.FightType == FightType.BossBattle)
			{
				return mMissionBattles[i];
			}
		}
		return null;
	}
	
	public bool IsBossBattleDefaultSelected()
	{
		return mMissionBattles[mCurrentBattleindex].BattleData.FightType == FightType.BossBattle;
	}
	
	public bool IsMissionCompleted()
	{
		// A story mission counts as complete when its first boss battle is completed. Without a
		// boss battle it is never complete. A generic mission needs every battle completed, and
		// all other types return false.
		if(mMissionData.MissionType == eMissionType.StoryMission)
		{
			for(int i=0; i<mMissionBattles.Count; i++)
			{
				if(mMissionBattles[i].BattleData.FightType == FightType.BossBattle)
				{
					return mMissionBattles[i].IsCompleted;
				}
			}
		}
		
		if(mMissionData.MissionType == eMissionType.GenericMission)
		{
			return GetNumberOfBattlesCompleted() == GetNumberOfBattles();
		}
		
		return false;
	}
	
	public void SetBattleAccordingToHeroName(string name)
	{
		bool success = false;
		mHeroNameForSFH = name;
		
		// First pass: the hero's first battle that is not completed becomes current, is reopened
		// and unlocked, and is handed to the LabourManager as its current battle data. The old
		// current index is kept as the previous index.
		for(int i=0; i<mMissionBattles.Count; i++)
		{
			Rule parentRule = mMissionBattles[i].BattleData.GetParentRule(name);
			if(parentRule != null && !mMissionBattles[i].IsCompleted)
			{
				success = true;
				mPrevBattleIndexForSFH = mCurrentBattleindex;
				mCurrentBattleindex = i;
				
				mMissionBattles[mCurrentBattleindex].IsCompleted = false;
				mMissionBattles[mCurrentBattleindex].IsLocked = false;
				Main.Instance.playerProfile.LabourManager.CurrentBattleData = mMissionBattles[mCurrentBattleindex].BattleData;
				break;
			}
		}
		if(!success)
		{
			// Second pass, used when all of the hero's battles are completed: it has no break, so
			// the last matching battle becomes current. The previous index ends on the match
			// before it, or on the old current index if only one battle matches. If no battle
			// matches, both indices stay unchanged.
			for(int i=0; i<mMissionBattles.Count; i++)
			{
				Rule parentRule = mMissionBattles[i].BattleData.GetParentRule(name);
				if(parentRule != null)
				{
					mPrevBattleIndexForSFH = mCurrentBattleindex;
					mCurrentBattleindex = i;
					Main.Instance.playerProfile.LabourManager.CurrentBattleData = mMissionBattles[mCurrentBattleindex].BattleData;
				}
			}
		}
		
		
		// A previous index equal to the count is pulled back onto the last battle. It then moves
		// down past locked battles, stopping at 0.
		if(mPrevBattleIndexForSFH == mMissionBattles.Count)
		{
			mPrevBattleIndexForSFH--;
		}
		
		while(mMissionBattles[mPrevBattleIndexForSFH].IsLocked && mPrevBattleIndexForSFH > 0)
		{
			mPrevBattleIndexForSFH--;
		}
		
	}
	
	
	public int GetTotalBattleCountForHero(string name)
	{
		int total = 0;
		for(int i=0; i<mMissionBattles.Count; i++)
		{
			// A battle counts for a hero when its data has a parent rule for that hero name.
			Rule parentRule = mMissionBattles[i].BattleData.GetParentRule(name);
			if(parentRule != null)
			{
				total++;
			}
		}
		return total;
	}
	
	
	public int GetCompletedBattleCountForHero(string name)
	{
		int completed = 0;
		for(int i=0; i<mMissionBattles.Count; i++)
		{
			Rule parentRule = mMissionBattles[i].BattleData.GetParentRule(name);
			if(parentRule != null && mMissionBattles[i].IsCompleted)
			{
				completed++;
			}
		}
		return completed;
	}
	
	public List<string> GetTotalNumberOfHeroes()
	{
		List<string> HeroNameList = new List<string>();
		for(int i=0;i<mMissionBattles.Count; i++)
		{
			for(int j=0; j<mMissionBattles[i].BattleData.ConstraintData.Count; j++)
			{
				// Collects each distinct hero target from hero rules across all constraint data,
				// in the order first seen.
				Rule targetRule = mMissionBattles[i].BattleData.ConstraintData[j].GetRule(RuleProperty.Hero);
				if(targetRule != null)
				{
					if(!HeroNameList.Contains(targetRule.TargetData))
					{
						HeroNameList.Add(targetRule.TargetData);
					}
				}
			}
		}
		return HeroNameList;
	}

	public int GetTotalBattleForGroupNumber(int groupNumber)
	{
		int total = 0;
		for(int i=0; i<mMissionBattles.Count; i++)
		{
			if(mMissionBattles[i].BattleData.GroupNumber == groupNumber)
			{
				total++;
			}
		}
		return total;
	}

	public int GetCompletedBattleForGroupNumber(int groupNumber)
	{
		int completed = 0;
		for(int i=0; i<mMissionBattles.Count; i++)
		{
			if(mMissionBattles[i].BattleData.GroupNumber == groupNumber)
			{
				if(mMissionBattles[i].IsCompleted)
				{
					completed++;
				}
			}
		}
		return completed;
	}
	
	
	
	/// <summary>
	/// Gets the current data.
	/// </summary>
	/// <value>The current data.</value>
	public MissionData CurrentMissionData
	{
		get{ return mMissionData;}
	}
	
	/// <summary>
	/// Gets all battles.
	/// </summary>
	/// <value>All battles.</value>
	public List<Battle> AllBattles
	{
		get{return mMissionBattles;}
	}
	
	/// <summary>
	/// Gets a value indicating whether this instance is fighting pit.
	/// </summary>
	/// <value><c>true</c> if this instance is fighting pit; otherwise, <c>false</c>.</value>
	public bool IsFightingPit
	{
		get{return (mMissionData.MissionType == eMissionType.FightingPit);}
	}
	
	public bool IsContractFight
	{
		get{return (mMissionData.MissionType == eMissionType.ContractFight);}
	}
	
	/// <summary>
	/// Gets or sets a value indicating whether this instance is boss battle.
	/// </summary>
	/// <value><c>true</c> if this instance is boss battle; otherwise, <c>false</c>.</value>
	public bool IsBossBattle
	{
		get{ return mIsBossBattle;}
		// Also set by loading and by battle completion, each time from the FightType of the battle
		// that becomes current.
		set{ mIsBossBattle = value;}
	}
	
	public string DefaultSelectedBattleName
	{
		// Unlike CurrentBattle, this uses the index directly, so it needs the current index to be
		// below the battle count.
		get{ return mMissionBattles[mCurrentBattleindex].BattleData.Name;}
	}
	
	/// <summary>
	/// Gets the index of the current battle.
	/// </summary>
	/// <value>The index of the current battle.</value>
	public int CurrentBattleIndex
	{
		get{ return mCurrentBattleindex;}
	}
	
	public Battle CurrentBattle
	{
		get
		{
			// Clamps the same way as GetLastOpenBattleData, but it does not have the
			// generic-mission branch of GetLastOpenBattle.
			if(mCurrentBattleindex == mMissionBattles.Count)
			{
				return mMissionBattles[mCurrentBattleindex-1];
			}
			return mMissionBattles[mCurrentBattleindex];
		}
	}
	
	public Labour Labour
	{
		get{return mLabour;}
	}
	
	public string SelectedHeroName
	{
		get{return mHeroNameForSFH;}
	}
	
}
