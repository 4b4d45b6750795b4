/*
 * Turns the profile's labour, mission and battle position into a numeric game level, a text
 * mission id and analytics payload fields for AnalyticsEvents. Game levels fall into bands by
 * mission type: story battles count up from 1 across labours, generic missions use 100–199,
 * fighting pits 200–250 and contract fights 250–255. Each Add method writes fixed short keys with
 * Dictionary.Add, so it can fill a given dictionary only once. Everything is read from
 * Main.Instance.playerProfile at call time.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AnalyticsUtils {
	
	/// <summary>
	/// Adds up the story-mission battle counts of every labour before the last unlocked one, plus
	/// the completed battles of that last labour's story mission. For example, with 5 and 6 story
	/// battles in labours 0 and 1, last unlocked index 2 and 3 battles done there, the result is
	/// 14. Labours without a story mission add 0.
	/// </summary>
	public static int CalculateClearedGameLevels() {
		
		LabourManager labourManager = Main.Instance.playerProfile.LabourManager;
		int lastUnlockedLabourIndex = labourManager.LastUnlockedLabourIndex;
		int gameLevelsCleared = 0;
		for (int labourIndex = 0; labourIndex < lastUnlockedLabourIndex; labourIndex++) {
			
			Labour labour = labourManager.GetLabour(labourIndex);
			Mission storyMisson = labour.GetMissionOfType(eMissionType.StoryMission);
			if (storyMisson == null) {
				continue;
			}
			
			int gameLevelsCompletedPerLabour = storyMisson.GetNumberOfBattles();
			gameLevelsCleared += gameLevelsCompletedPerLabour;
		}

		// The last unlocked labour is still in progress, so only its completed battles count, not
		// its full total.
		Mission lastUnlockedStoryMisson = labourManager.GetLabour(lastUnlockedLabourIndex).GetMissionOfType(eMissionType.StoryMission);
		if (lastUnlockedStoryMisson != null) {
			gameLevelsCleared += lastUnlockedStoryMisson.GetNumberOfBattlesCompleted();
		}
		
		return gameLevelsCleared;
	}
	
	/// <summary>
	/// Maps each game level from 0 to 255 to the mission id that produces it. When two battles give
	/// the same level, the one visited later overwrites the earlier entry.
	/// </summary>
	public static void DebugPrintGameLevels() {
		
		LabourManager labourManager = Main.Instance.playerProfile.LabourManager;
		int maxLevelIndex = 255;
		string[] gameLevelIds = new string[maxLevelIndex+1];
		for (int i = 0; i <= maxLevelIndex; i++) {
			gameLevelIds[i] = string.Empty;	
		}		
		
		for (int labourIndex = 0; labourIndex < labourManager.AllLabours.Count; labourIndex++) {
			Labour labour = labourManager.GetLabour(labourIndex);
			for (int missionIndex = 0; missionIndex < labour.AllMission.Count; missionIndex++) {
				Mission mission = labour.AllMission[missionIndex];
				for (int battleIndex = 0; battleIndex < mission.AllBattles.Count; battleIndex++) {
					
					string missionId = GetMissionId(labourIndex, missionIndex, battleIndex);
					// The mission's position in AllMission is passed as missionIndex, which
					// CalculateGameLevel casts to eMissionType.
					int calculatedLevel = CalculateGameLevel(labourIndex, missionIndex, battleIndex);
					gameLevelIds[calculatedLevel] = missionId;
				}
			}
		}
		
		for (int gameLevel = 0; gameLevel <= maxLevelIndex; gameLevel++) {
			string missionDisplayId = gameLevelIds[gameLevel];
		}
	}	
	
	/// <summary>
	/// Builds the level from the current labour index, that labour's MissionIndex and the selected
	/// mission's CurrentBattleIndex. It returns 0 with a warning when no mission is selected.
	/// </summary>
	public static int CalculateCurrentGameLevel() {
		
		LabourManager labourManager = Main.Instance.playerProfile.LabourManager;
		int labourIndex = labourManager.CurrentLabourIndex;
		int missionIndex = labourManager.CurrentLabour.MissionIndex;
		Mission mission = labourManager.CurrentLabour.GetSelectedMission();
		if (mission == null) {
			HdDebug.Warning("Can not retrieve selected mission data");
			return 0;
		}
		int battleIndex = mission.CurrentBattleIndex;
		int gameLevel = CalculateGameLevel(labourIndex, missionIndex, battleIndex);
		return gameLevel;
	}
	
	/// <summary>
	/// missionIndex is cast to eMissionType to fetch the mission, and that mission's
	/// CurrentMissionData.MissionType then picks the band. A missing mission or an unlisted type
	/// gives 0.
	/// </summary>
	public static int CalculateGameLevel(int labourIndex, int missionIndex, int battleIndex) {
		
		
		LabourManager labourManager = Main.Instance.playerProfile.LabourManager;
		
		Labour labour = labourManager.GetLabour(labourIndex);
		Mission mission = labour.GetMission((eMissionType)missionIndex);
		if (mission == null) {
			HdDebug.Warning("Can not retrieve selected mission data");
			return 0;
		}		
		switch (mission.CurrentMissionData.MissionType) {
			case eMissionType.FightingPit: {
				int gameLevelBase = 200;
				// Pit levels depend only on the labour: labour index 2 gives 203, whatever the
				// battle. The clamp keeps the result within 200–250.
				int gameLevel = gameLevelBase + labourIndex + 1;
				gameLevel = Mathf.Clamp(gameLevel, 200, 250);
				return gameLevel;
			}
			case eMissionType.ContractFight: {
				int gameLevelBase = 250;
				// Labour index 3 gives 254; labour index 10 would give 261, clamped to 255.
				int gameLevel = gameLevelBase + labourIndex + 1;
				gameLevel = Mathf.Clamp(gameLevel, 250, 255);
				return gameLevel;
			}
			case eMissionType.GenericMission: {
			
				int totalBattlesToBaseGameLevelOn = 0;
				for (int i = 0; i < labourIndex; i++) {
					Labour prevLabour = labourManager.GetLabour(i);
					Mission prevMission = prevLabour.GetMissionOfType(eMissionType.GenericMission);
					if (prevMission == null) {
						continue;
					}
					
					int gameLevelsCompletedPerLabour = prevMission.GetNumberOfBattles();
					totalBattlesToBaseGameLevelOn += gameLevelsCompletedPerLabour;
				}

				int gameLevelBase = 100;			
				// Example: earlier labours with 4 and 5 generic battles and battleIndex 2 give 9 +
				// 100 + 2 + 1 = 112. The clamp caps the result at 199.
				int gameLevel = totalBattlesToBaseGameLevelOn + gameLevelBase + battleIndex + 1;
				gameLevel = Mathf.Clamp(gameLevel, 100, 199);
				return gameLevel;							
			}
			case eMissionType.StoryMission: {

				int totalBattlesToBaseGameLevelOn = 0;
				for (int i = 0; i < labourIndex; i++) {
					Labour prevLabour = labourManager.GetLabour(i);
					Mission prevMission = prevLabour.GetMissionOfType(eMissionType.StoryMission);
					if (prevMission == null) {
						continue;
					}
					
					int gameLevelsCompletedPerLabour = prevMission.GetNumberOfBattles();
					totalBattlesToBaseGameLevelOn += gameLevelsCompletedPerLabour;
				}
				
				// Story levels are not clamped. With 5 and 6 battles in earlier labours and
				// battleIndex 0, the level is 12.
				int gameLevel = totalBattlesToBaseGameLevelOn + battleIndex + 1;
				return gameLevel;
			}
			default:
				break;
		}	
		
		return 0;
	}
	/// <summary>
	/// "hm" is 1 if the user has monetised and 0 otherwise, "sc" and "hc" are the currency
	/// balances, "sid" is the session, "mid" is the current mission id and "mml" is the count of
	/// cleared story levels.
	/// </summary>
	public static void AddPlayerState(Dictionary<string, object> dict) {
		PlayerClientProfile playerProfile = Main.Instance.playerProfile;
		dict.Add("hm", playerProfile.UserHasMonetised() ? 1 : 0);
		dict.Add("sc", playerProfile.CurrentSoftCurrency);
		dict.Add("hc", playerProfile.CurrentHardCurrency);		
		dict.Add("sid", playerProfile.SessionId);
		dict.Add("mid", GetCurrentMissionId());
		dict.Add("mml", CalculateClearedGameLevels());
	}
	
	/// <summary>
	/// Adds "loc" only when Main.Instance and its game mode exist. The fight scene maps to
	/// "mission" and every other mode to "store".
	/// </summary>
	public static void AddLocation(Dictionary<string, object> dict) {
		if (Main.Instance != null && Main.Instance.CurrentGameMode != null) {
			if (Main.Instance.CurrentGameMode.Mode == GameMode.eMode.FightScene) {
				dict.Add("loc", "mission");
			}
			else {
				dict.Add("loc", "store");	
			}
		}
	}	
	
	/// <summary>
	/// Selected heroes are numbered from 1 in array order, giving keys like h1, h1sta, h1hth, h1att
	/// and h1acc. Stamina, health and attack are truncated to int; accuracy is a two-decimal
	/// string, so 0.756 is sent as "0.76".
	/// </summary>
	public static void AddSelectedHeroDetails(Dictionary<string, object> dict) {
		PlayerInfoData[] players = Main.Instance.playerProfile.PlayerManager.SelectedPlayers;
		int charIndex = 1;
		foreach (PlayerInfoData player in players) {
			
			int currentFightStamina = (int)player.Config.Stats.CurrentFightStamina;
			int currentHealth = (int)player.Config.Stats.CurrentHp;
			int currentAttackPower = (int)player.Config.Stats.CurrentAttackPower;
			string currentAccuracy = player.Equipment.Accuracy.ToString("F2");
			
			dict.Add(string.Format("h{0}", charIndex), player.Id);
			dict.Add(string.Format("h{0}sta", charIndex), currentFightStamina);
			dict.Add(string.Format("h{0}hth", charIndex), currentHealth);
			dict.Add(string.Format("h{0}att", charIndex), currentAttackPower);
			dict.Add(string.Format("h{0}acc", charIndex), currentAccuracy);
			
			charIndex++;	
		}
	}
	
	/// <summary>
	/// Types outside the four listed return null, which is then passed as the event label.
	/// </summary>
	public static string GetMissionType(eMissionType type) {
		string missionType = null;
		switch (type) {
			case eMissionType.StoryMission:
				missionType = "story";
				break;
			case eMissionType.GenericMission:
				missionType = "cave";
				break;
			case eMissionType.FightingPit:
				missionType = "endless";
				break;
			case eMissionType.ContractFight:
				missionType = "contract";
				break;
			default:
				break;
		}
		return missionType;		
	}
	
	public static string GetEconomyTypeString(PlayerClientProfile.EconomyType ecoType) {
		string ecoTypeString = string.Empty;
		switch (ecoType) {
			case PlayerClientProfile.EconomyType.IAP:
				ecoTypeString = "IAP";
				break;
			case PlayerClientProfile.EconomyType.Mission:
				ecoTypeString = "Mission";
				break;
			case PlayerClientProfile.EconomyType.TrialPay:
				ecoTypeString = "TrialPay";
				break;
			default:
				break;
		}
		return ecoTypeString;
	}

	/// <summary>
	/// Adds thirteen mission-scope combat counters; the dictionary is left unchanged when no
	/// CombatController instance exists.
	/// </summary>
	public static void AddCombatStats(Dictionary<string, object> dict) {
		if (CombatController.Instance != null) {
			CombatStatTracker stats = CombatController.Instance.CombatStats;
			dict.Add("rev", stats.GetMissionStat(CombatStatTracker.StatType.RevivesUsed));
			dict.Add("ph", stats.GetMissionStat(CombatStatTracker.StatType.HealthPotionsUsed));
			dict.Add("pd", stats.GetMissionStat(CombatStatTracker.StatType.DefencePotionsUsed));
			dict.Add("ba", stats.GetMissionStat(CombatStatTracker.StatType.BlockAttempts));
			dict.Add("bs", stats.GetMissionStat(CombatStatTracker.StatType.BlockSuccess));
			dict.Add("pa", stats.GetMissionStat(CombatStatTracker.StatType.ParryAttempts));
			dict.Add("ps", stats.GetMissionStat(CombatStatTracker.StatType.ParrySuccess));
			dict.Add("pfd", stats.GetMissionStat(CombatStatTracker.StatType.FailedParryDueToDirection));
			dict.Add("pft", stats.GetMissionStat(CombatStatTracker.StatType.FailedParryDueToTiming));
			dict.Add("pf", stats.GetMissionStat(CombatStatTracker.StatType.FailedParries));
			dict.Add("tag", stats.GetMissionStat(CombatStatTracker.StatType.Tagging));
			dict.Add("ca", stats.GetMissionStat(CombatStatTracker.StatType.ComboAttempts));
			dict.Add("cs", stats.GetMissionStat(CombatStatTracker.StatType.ComboSucess));
		}
	}

	/// <summary>
	/// Format is "Labour" + 1-based labour + mission type name + "." + 1-based battle. For example,
	/// labour index 0, StoryMission and battle index 2 give "Labour1StoryMission.3". A missing
	/// mission gives an empty string and a warning.
	/// </summary>
	public static string GetMissionId(int labourIndex, int missionIndex, int battleIndex) {
		
		LabourManager labourManager = Main.Instance.playerProfile.LabourManager;
		Mission mission = labourManager.GetLabour(labourIndex).GetMission((eMissionType)missionIndex);
		if (mission != null) {
			MissionData data = mission.CurrentMissionData;
			return string.Format("Labour{0}{1}.{2}", labourIndex + 1, data.MissionType.ToString(), battleIndex + 1);
		}
		else {
			HdDebug.Warning("Can not retrieve selected mission data");	
		}
		return string.Empty;
	}

	/// <summary>
	/// Same format as GetMissionId, built from the current labour index and the selected mission's
	/// battle index.
	/// </summary>
	public static string GetCurrentMissionId() {
		LabourManager labourManager = Main.Instance.playerProfile.LabourManager;
		int labourIndex = labourManager.CurrentLabourIndex;
		Mission mission = labourManager.CurrentLabour.GetSelectedMission();
		if (mission != null) {
			MissionData data = mission.CurrentMissionData;
			return string.Format("Labour{0}{1}.{2}", labourIndex + 1, data.MissionType.ToString(), mission.CurrentBattleIndex + 1);
		}
		else {
			HdDebug.Warning("Can not retrieve selected mission data");	
		}	
		return string.Empty;
	}

	/// <summary>
	/// Returns 0 when the IAP plugin has no item with this id; otherwise the item's price is cast
	/// to uint.
	/// </summary>
	public static uint GetPriceInCents(string iapId) {
		IapItem iapItem = Singleton<PluginManager>.Instance.Iap.GetItem(iapId);
		uint priceInCents = 0;
		if (iapItem != null) {
			priceInCents = (uint)iapItem.PriceInCents;
		}
		return priceInCents;
	}
}
