/*
 * Static methods that each send one analytics event through Analytics.Log, with a key/value
 * dictionary of player context filled by AnalyticsUtils helpers (player state, hero stats,
 * location, combat stats). Most of them first look up the selected mission of the current labour.
 * They log only when that mission exists: progress events warn when it is missing, while
 * navigation and purchase events skip silently. The static flag mPitStarted pairs events across
 * calls. MissionStarted sets it when a fighting-pit mission starts, and PitFinished logs the pit
 * result and clears it; MissionQuit calls PitFinished. The economy methods need no mission, ignore
 * zero amounts and log sinks as absolute values.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AnalyticsEvents {
	
	/// <summary>
	/// Set when PIT_STARTED is logged and cleared only by PitFinished. Further pit missions started
	/// before then therefore add no second PIT_STARTED, and PIT_FINISHED is sent only after a
	/// recorded start. Being static, it lasts for the whole run and is not saved with the profile.
	/// </summary>
	private static bool mPitStarted = false;

	/// <summary>
	/// Logs MISSION_STARTED with player state and selected-hero stats but no combat stats. For a
	/// fighting pit with no pit run open, it also logs PIT_STARTED first.
	/// </summary>
	public static void MissionStarted() {		
		Dictionary<string, object> dict = Analytics.CreateDict();
		
		// Main.Instance, its profile, labour manager and current labour must exist before this
		// call; only the returned mission is checked for null.
		Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (selectedMission != null) {
			
			MissionData currentData = selectedMission.CurrentMissionData;
			// The game level is passed in the numeric value slot of every progress event; see
			// CalculateCurrentGameLevel for the level bands.
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			AnalyticsUtils.AddPlayerState(dict);
			AnalyticsUtils.AddSelectedHeroDetails(dict);
			string missionType = AnalyticsUtils.GetMissionType(currentData.MissionType);
			
			// Pit
			if (currentData.MissionType == eMissionType.FightingPit && !mPitStarted) {
				mPitStarted = true;	
				// A separate dictionary is needed because the helpers use Dictionary.Add, which
				// throws on a duplicate key; filling dict a second time would fail before
				// MISSION_STARTED is sent.
				Dictionary<string, object> pitDict = Analytics.CreateDict();
				AnalyticsUtils.AddPlayerState(pitDict);
				AnalyticsUtils.AddSelectedHeroDetails(pitDict);
				// PIT_STARTED goes out before MISSION_STARTED, with the same mission type label
				// and game level.
				Analytics.Log(Analytics.Category.PROG, Analytics.Evt.PIT_STARTED, null, missionType, null, gameLevel, pitDict);			
			}
			Analytics.Log(Analytics.Category.PROG, Analytics.Evt.MISSION_STARTED, null, missionType, null, gameLevel, dict);			
		}
		else {
			HdDebug.Warning("Can not retrieve selected mission data");
		}
	}

	/// <summary>
	/// Same payload as a start plus combat counters. AddCombatStats adds nothing when no
	/// CombatController instance exists, so the event can lack those keys. The pit flag is not
	/// touched here.
	/// </summary>
	public static void MissionFailed() {
		Dictionary<string, object> dict = Analytics.CreateDict();
		
		Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (selectedMission != null) {
			
			MissionData currentData = selectedMission.CurrentMissionData;
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			AnalyticsUtils.AddPlayerState(dict);
			AnalyticsUtils.AddSelectedHeroDetails(dict);
			AnalyticsUtils.AddCombatStats(dict);
			string missionType = AnalyticsUtils.GetMissionType(currentData.MissionType);
			Analytics.Log(Analytics.Category.PROG, Analytics.Evt.MISSION_FAILED, null, missionType, null, gameLevel, dict);			
		}
		else {
			HdDebug.Warning("Can not retrieve selected mission data");
		}
	}	
	
	/// <summary>
	/// Payload identical to MissionFailed; only the event differs. Ending a pit run is left to
	/// PitFinished, so completing a pit mission does not clear mPitStarted.
	/// </summary>
	public static void MissionCompleted() {
		Dictionary<string, object> dict = Analytics.CreateDict();
		
		Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (selectedMission != null) {
			
			MissionData currentData = selectedMission.CurrentMissionData;
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			
			AnalyticsUtils.AddPlayerState(dict);
			AnalyticsUtils.AddSelectedHeroDetails(dict);
			AnalyticsUtils.AddCombatStats(dict);
			string missionType = AnalyticsUtils.GetMissionType(currentData.MissionType);
			Analytics.Log(Analytics.Category.PROG, Analytics.Evt.MISSION_COMPLETED, null, missionType, null, gameLevel, dict);
		}
		else {
			HdDebug.Warning("Can not retrieve selected mission data");
		}
	}	

	/// <summary>
	/// Does nothing unless a pit start was recorded. Inside that branch the flag is always cleared,
	/// even when no mission is selected or the selected mission is not a pit, so the next pit start
	/// logs PIT_STARTED again.
	/// </summary>
	public static void PitFinished() {
		
		if (mPitStarted) {
			Dictionary<string, object> dict = Analytics.CreateDict();
			
			Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
			if (selectedMission != null) {
				
				MissionData currentData = selectedMission.CurrentMissionData;
				// The label is computed before the type check but only used when the mission is a
				// fighting pit; other types log nothing.
				string missionType = AnalyticsUtils.GetMissionType(currentData.MissionType);
				if (currentData.MissionType == eMissionType.FightingPit) {
					int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
					
					AnalyticsUtils.AddPlayerState(dict);
					AnalyticsUtils.AddSelectedHeroDetails(dict);
					AnalyticsUtils.AddCombatStats(dict);
					// "wins" is the streak count of the current fighting pit, stored as a string,
					// unlike the numeric combat counters.
					dict.Add("wins", Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().StreaksCompleted.ToString());
					Analytics.Log(Analytics.Category.PROG, Analytics.Evt.PIT_FINISHED, null, missionType, null, gameLevel, dict);
				}
			}
			else {
				HdDebug.Warning("Can not retrieve selected mission data");
			}
			mPitStarted = false;
		}
	}

	/// <summary>
	/// Logs MISSION_QUIT without combat stats, then closes any open pit run.
	/// </summary>
	public static void MissionQuit() {
		Dictionary<string, object> dict = Analytics.CreateDict();
		
		Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (selectedMission != null) {
			
			MissionData currentData = selectedMission.CurrentMissionData;
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			AnalyticsUtils.AddPlayerState(dict);
			AnalyticsUtils.AddSelectedHeroDetails(dict);
			string missionType = AnalyticsUtils.GetMissionType(currentData.MissionType);
			Analytics.Log(Analytics.Category.PROG, Analytics.Evt.MISSION_QUIT, null, missionType, null, gameLevel, dict);
			// Runs after the quit event, so PIT_FINISHED follows MISSION_QUIT; it is a no-op when
			// no pit start was recorded.
			PitFinished();
		}
		else {
			HdDebug.Warning("Can not retrieve selected mission data");
		}
	}

	/// <summary>
	/// The step id is sent in the numeric slot where other progress events put the game level.
	/// </summary>
	public static void TutorialStepCompleted(string tutorialName, int stepId) {
		Dictionary<string, object> dict = Analytics.CreateDict();
		
		Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (selectedMission != null) {
			AnalyticsUtils.AddPlayerState(dict);
			// Dots and spaces are removed, so "Intro. Part 2" is sent as "IntroPart2"; the product
			// and cut scene ids below get the same treatment.
			tutorialName = tutorialName.Replace(".", string.Empty).Replace(" ", string.Empty);
			Analytics.Log(Analytics.Category.PROG, Analytics.Evt.TUTORIAL_STEP_COMPLETED, null, tutorialName, null, stepId, dict);
		}
		else {
			HdDebug.Warning("Can not retrieve selected mission data");
		}
	}	
	
	public static void TutorialFinished() {
		Dictionary<string, object> dict = Analytics.CreateDict();
		
		Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (selectedMission != null) {
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			
			AnalyticsUtils.AddPlayerState(dict);
			// The label is an empty string; the event is told apart only by its type and the
			// player state.
			Analytics.Log(Analytics.Category.PROG, Analytics.Evt.TUTORIAL_COMPLETED, null, string.Empty, null, gameLevel, dict);

		}
		else {
			HdDebug.Warning("Can not retrieve selected mission data");
		}
	}
	
	/// <summary>
	/// The sign of amount selects the event. A negative amount logs HC_SINK with its absolute
	/// value, so -50 is sent as a sink of 50; a positive amount logs HC_SOURCE; zero logs nothing.
	/// No mission lookup is needed here.
	/// </summary>
	public static void HCSource(PlayerClientProfile.EconomyType ecoType, string sourceName, int amount) {
		if (amount != 0) {
			Dictionary<string, object> dict = Analytics.CreateDict();
			
			AnalyticsUtils.AddPlayerState(dict);
			AnalyticsUtils.AddSelectedHeroDetails(dict);
			AnalyticsUtils.AddLocation(dict);
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			// Economy types outside IAP, Mission and TrialPay come back as an empty string.
			string ecoTypeString = AnalyticsUtils.GetEconomyTypeString(ecoType);
			
			if (amount < 0) {
				Analytics.Log(Analytics.Category.ECO, Analytics.Evt.HC_SINK, ecoTypeString, sourceName, Mathf.Abs(amount), gameLevel, dict);
			}
			else {
				Analytics.Log(Analytics.Category.ECO, Analytics.Evt.HC_SOURCE, ecoTypeString, sourceName, amount, gameLevel, dict);
			}
		}
	}
	
	/// <summary>
	/// Unlike HCSource, the sign is not checked: every non-zero amount, negative included, is
	/// logged unchanged as SC_SOURCE.
	/// </summary>
	public static void SCSource(PlayerClientProfile.EconomyType ecoType, string sourceName, int amount) {
		if (amount != 0) {
			Dictionary<string, object> dict = Analytics.CreateDict();
			
			AnalyticsUtils.AddPlayerState(dict);
			AnalyticsUtils.AddSelectedHeroDetails(dict);
			AnalyticsUtils.AddLocation(dict);
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();			
			string ecoTypeString = AnalyticsUtils.GetEconomyTypeString(ecoType);
			
			Analytics.Log(Analytics.Category.ECO, Analytics.Evt.SC_SOURCE, ecoTypeString, sourceName, amount, gameLevel, dict);
		}
	}

	/// <summary>
	/// sourceName goes into the "item" key and itemCategory becomes the label. With upgrade set,
	/// the action field is "Upgrade"; otherwise the category is repeated there. Both -30 and 30 are
	/// logged as 30, and zero logs nothing.
	/// </summary>
	public static void HCSink(string itemCategory, string sourceName, int amount, bool upgrade) {
		if (amount != 0) {
			Dictionary<string, object> dict = Analytics.CreateDict();
			
			AnalyticsUtils.AddPlayerState(dict);
			AnalyticsUtils.AddSelectedHeroDetails(dict);
			AnalyticsUtils.AddLocation(dict);
			dict.Add("item", sourceName);
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			if (upgrade) {
				Analytics.Log(Analytics.Category.ECO, Analytics.Evt.HC_SINK, "Upgrade", itemCategory, Mathf.Abs(amount), gameLevel, dict);
			}
			else {
				Analytics.Log(Analytics.Category.ECO, Analytics.Evt.HC_SINK, itemCategory, itemCategory, Mathf.Abs(amount), gameLevel, dict);
			}
		}
	}
	
	/// <summary>
	/// Soft-currency version of HCSink, with the same keys, the same absolute amount and the same
	/// upgrade rule.
	/// </summary>
	public static void SCSink(string itemCategory, string sourceName, int amount, bool upgrade) {
		if (amount != 0) {
			Dictionary<string, object> dict = Analytics.CreateDict();
			
			AnalyticsUtils.AddPlayerState(dict);
			AnalyticsUtils.AddSelectedHeroDetails(dict);
			AnalyticsUtils.AddLocation(dict);
			dict.Add("item", sourceName);
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			
			if (upgrade) {
				Analytics.Log(Analytics.Category.ECO, Analytics.Evt.SC_SINK, "Upgrade", itemCategory, Mathf.Abs(amount), gameLevel, dict);
			}
			else {
				Analytics.Log(Analytics.Category.ECO, Analytics.Evt.SC_SINK, itemCategory, itemCategory, Mathf.Abs(amount), gameLevel, dict);
			}
		}
	}	

	/// <summary>
	/// Navigation events log only while a selected mission exists and give no warning otherwise.
	/// The label is a fixed screen name, and only player state is attached.
	/// </summary>
	public static void EnteredMainScreen() {
		Dictionary<string, object> dict = Analytics.CreateDict();

		Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (selectedMission != null) {
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			AnalyticsUtils.AddPlayerState(dict);
			Analytics.Log(Analytics.Category.NAV, Analytics.Evt.ENTERED_MAIN_SCREEN, null, "MAIN_SCREEN", null, gameLevel, dict);
		}
	}
	
	public static void EnteredRewards() {
		Dictionary<string, object> dict = Analytics.CreateDict();
		
		Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (selectedMission != null) {
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			AnalyticsUtils.AddPlayerState(dict);
			Analytics.Log(Analytics.Category.NAV, Analytics.Evt.ENTERED_REWARDS, null, "REWARDS", null, gameLevel, dict);
		}
	}	

	public static void EnteredChallenges() {
		Dictionary<string, object> dict = Analytics.CreateDict();
		
		Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (selectedMission != null) {
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			AnalyticsUtils.AddPlayerState(dict);
			Analytics.Log(Analytics.Category.NAV, Analytics.Evt.ENTERED_CHALLENGES, null, "CHALLENGES", null, gameLevel, dict);
		}
	}	

	public static void EnteredMoreGames() {
		Dictionary<string, object> dict = Analytics.CreateDict();
		
		Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (selectedMission != null) {
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			AnalyticsUtils.AddPlayerState(dict);
			Analytics.Log(Analytics.Category.NAV, Analytics.Evt.ENTERED_MORE_GAMES, null, "MORE_GAMES", null, gameLevel, dict);
		}
	}	
	
	public static void EnteredSocial() {
		Dictionary<string, object> dict = Analytics.CreateDict();
		
		Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (selectedMission != null) {
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			AnalyticsUtils.AddPlayerState(dict);
			Analytics.Log(Analytics.Category.NAV, Analytics.Evt.ENTERED_SOCIAL, null, "SOCIAL", null, gameLevel, dict);
		}
	}	

	public static void EnteredStore() {
		Dictionary<string, object> dict = Analytics.CreateDict();
		
		Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (selectedMission != null) {
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			AnalyticsUtils.AddPlayerState(dict);
			Analytics.Log(Analytics.Category.NAV, Analytics.Evt.ENTERED_STORE, null, "STORE", null, gameLevel, dict);
		}
	}	

	/// <summary>
	/// "scr" holds the screens seen and "scrt" the total; the cut scene id is stripped of spaces
	/// and dots before use as the label.
	/// </summary>
	public static void SkippedCutScene(string cutSceneId, int screensSeen, int totalCutScenes) {
		Dictionary<string, object> dict = Analytics.CreateDict();
		
		Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (selectedMission != null) {
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			AnalyticsUtils.AddPlayerState(dict);
			dict.Add("scr", screensSeen);
			dict.Add("scrt", totalCutScenes);
			cutSceneId = cutSceneId.Replace(" ", string.Empty).Replace(".", string.Empty);
			Analytics.Log(Analytics.Category.NAV, Analytics.Evt.SKIPPED_CUT_SCENE, null, cutSceneId, null, gameLevel, dict);
		}
	}

	/// <summary>
	/// Unlike the other events, this one checks Main.Instance and the current labour for null and
	/// creates the dictionary only after a mission is found. A login that happens before the
	/// profile is ready is then dropped instead of failing.
	/// </summary>
	public static void GameCenterLogin() {
		Dictionary<string, object> dict = null;
		if (Main.Instance != null && Main.Instance.playerProfile.LabourManager.CurrentLabour != null) {
			Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
			if (selectedMission != null) {
				int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
				dict = Analytics.CreateDict();
				AnalyticsUtils.AddPlayerState(dict);
				Analytics.Log(Analytics.Category.NAV, Analytics.Evt.GAME_CENTER_LOGIN, null, "GAME_CENTER_LOGIN", null, gameLevel, dict);			
			}			
		}
	}
	
	// IAP
	
	public static void AddCurrencyClicked() {
		// The label is the profile's parent screen name with only spaces removed; dots are kept
		// here.
		Dictionary<string, object> dict = Analytics.CreateDict();
		
		Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (selectedMission != null) {
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			AnalyticsUtils.AddPlayerState(dict);
			AnalyticsUtils.AddSelectedHeroDetails(dict);
			AnalyticsUtils.AddLocation(dict);
			string parentScreenName = Main.Instance.playerProfile.ParentScreenName.Replace(" ", string.Empty);
			Analytics.Log(Analytics.Category.IAP, Analytics.Evt.IAP_ADD_CURRENCY_CLICKED, null, parentScreenName, null, gameLevel, dict);
		}
	}

	/// <summary>
	/// The cleaned id is used only as the label. The raw productId is used for the price lookup,
	/// because GetPriceInCents looks items up by their real id.
	/// </summary>
	public static void PurchaseClicked(string productId) {
		Dictionary<string, object> dict = Analytics.CreateDict();
		
		Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (selectedMission != null) {
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			AnalyticsUtils.AddPlayerState(dict);
			AnalyticsUtils.AddSelectedHeroDetails(dict);
			AnalyticsUtils.AddLocation(dict);
			string productDisplayed = productId.Replace(" ", string.Empty).Replace(".", string.Empty);
			// The uint price is cast to int for the log call; an unknown product gives 0.
			int priceInCents = (int)AnalyticsUtils.GetPriceInCents(productId);
			Analytics.Log(Analytics.Category.IAP, Analytics.Evt.IAP_PURCHASE_CLICKED, null, productDisplayed, priceInCents, gameLevel, dict);
		}
	}	

	/// <summary>
	/// Same payload and price lookup as PurchaseClicked, logged as IAP_CANCEL_CLICKED.
	/// </summary>
	public static void PurchaseCancelClicked(string productId) {
		Dictionary<string, object> dict = Analytics.CreateDict();
		
		Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (selectedMission != null) {
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			AnalyticsUtils.AddPlayerState(dict);
			AnalyticsUtils.AddSelectedHeroDetails(dict);
			AnalyticsUtils.AddLocation(dict);
			string productDisplayed = productId.Replace(" ", string.Empty).Replace(".", string.Empty);
			int priceInCents = (int)AnalyticsUtils.GetPriceInCents(productId);
			Analytics.Log(Analytics.Category.IAP, Analytics.Evt.IAP_CANCEL_CLICKED, null, productDisplayed, priceInCents, gameLevel, dict);
		}
	}	
	
	/// <summary>
	/// Same payload and price lookup as PurchaseClicked, logged as IAP_FAIL.
	/// </summary>
	public static void PurchaseFail(string productId) {
		Dictionary<string, object> dict = Analytics.CreateDict();
		
		Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (selectedMission != null) {
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			AnalyticsUtils.AddPlayerState(dict);
			AnalyticsUtils.AddSelectedHeroDetails(dict);
			AnalyticsUtils.AddLocation(dict);
			string productDisplayed = productId.Replace(" ", string.Empty).Replace(".", string.Empty);
			int priceInCents = (int)AnalyticsUtils.GetPriceInCents(productId);
			Analytics.Log(Analytics.Category.IAP, Analytics.Evt.IAP_FAIL, null, productDisplayed, priceInCents, gameLevel, dict);
		}																		
	}
					
	/// <summary>
	/// Besides the usual payload, a successful purchase records the screen the store was opened
	/// from ("scrn") and the reason it was shown ("rsn"), both with spaces removed.
	/// </summary>
	public static void PurchaseSuccess(string productId) {
		Dictionary<string, object> dict = Analytics.CreateDict();
		
		Mission selectedMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission();
		if (selectedMission != null) {
			int gameLevel = AnalyticsUtils.CalculateCurrentGameLevel();
			AnalyticsUtils.AddPlayerState(dict);
			AnalyticsUtils.AddSelectedHeroDetails(dict);
			AnalyticsUtils.AddLocation(dict);
			dict.Add("scrn", Main.Instance.playerProfile.ParentScreenName.Replace(" ", string.Empty));
			dict.Add("rsn", Main.Instance.playerProfile.ReasonForStorePop.Replace(" ", string.Empty));
			string productDisplayed = productId.Replace(" ", string.Empty).Replace(".", string.Empty);
			int priceInCents = (int)AnalyticsUtils.GetPriceInCents(productId);
			Analytics.Log(Analytics.Category.IAP, Analytics.Evt.IAP_SUCCESS, null, productDisplayed, priceInCents, gameLevel, dict);
		}		
	}
}
