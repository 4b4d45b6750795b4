/*
 * Routes analytics and interstitial placements for purchases, the tutorial and missions.
 * ShowPlacement wraps Advertising.ShowInterstitial. While a tutorial manager exists and the
 * tutorial is unfinished, it drops store and bank placements and sets a static flag; that flag
 * then blocks every placement starting with "mission" until "tutorial_end" is shown. Mission
 * tracking builds placement names from GetMissionPlacementIdString, which numbers the current
 * battle across labours and adds a mission-type word. It also records per-battle failure counts on
 * the Mission before saving the player profile.
 */
using Zenmetor.Plugins.AAds;

public static class PluginUtils
{
    // Statics
    //
    private static bool sSuppressMissionPlacement = false;

    // Helpers
    //
    public static void TrackPurchase(string productId, string transactionId, string receipt, PluginIap.Result result)
    {
        PluginManager plugins = Singleton<PluginManager>.Instance;

        // Only a successful result goes to the four trackers below, while the tracker after the
        // block also receives failures.
        if (result == PluginIap.Result.Success)
        {
            // Always track using our plugins
            plugins.Nanigans.TrackPurchase(productId);
            plugins.Facebook.LogPurchase(productId);
            plugins.AdX.TrackSuccessfulPurchase(productId);
            plugins.Kontagent.RevenueTracking(productId);
        }

        // NOTE:
        // Track on iap failure as well
        //
        plugins.PlayHaven.SendIapTrackingRequest(productId, result);
    }

    public static void TrackTutorialStart()
    {
        ShowPlacement("tutorial_start");
    }

    public static void TrackTutorialComplete()
    {
        // Completion goes to two trackers, and the "tutorial_end" placement is then queued through
        // Main instead of being shown here.
        PluginManager plugins = Singleton<PluginManager>.Instance;
        plugins.Nanigans.TrackTutorialComplete();
        plugins.AdX.TrackTutorialComplete();

        // Show the tutorial complete message.
        Main.Instance.AddFrontEndPlacement("tutorial_end");
    }

    public static void ShowPlacement(string placementName)
    {
        PluginManager plugins = Singleton<PluginManager>.Instance;
        // Without a tutorial manager, the tutorial counts as finished for this check.
        if (Singleton<TutorialManager>.Exists && Singleton<TutorialManager>.Instance.IsCompleted == false)
        {
            // The static flag is set on every call made during the tutorial, whatever the
            // placement. It is not saved, and it stays set until "tutorial_end" reaches this
            // method.
            sSuppressMissionPlacement = true;

            switch (placementName)
            {
                case "more_games":
                case "bank_launch":
                case "store_launch":
                case "bank_close":
                case "store_close":
                    // Suppress these
                    return;
                default:
                    break;
            }
        }

        // Suppression outlives the tutorial: after completion, mission placements stay blocked
        // until "tutorial_end" passes through here.
        if (sSuppressMissionPlacement)
        {
            if (placementName == "tutorial_end")
            {
                sSuppressMissionPlacement = false;
            }
            else
            {
                string mission = "mission";
                int count = mission.Length;
                // Names reaching this point must be at least seven characters long, since
                // Substring(0, 7) is taken. So "mission_05_story_success_1" is dropped, while
                // "tj_closed" passes.
                if (placementName.Substring(0, count) == mission)
                {
                    return;
                }
            }
        }

        // Debug logging for mission placement failures
        HdDebug.Log("DDD: Showing plugin placement " + placementName);

        Advertising.ShowInterstitial(placementName);
    }

    // NOTE:
    // Mission is used (placement names).
    // Battle is used often (progress checkers).
    //
    public static Mission GetCurrentMission()
    {
        // Any null link in the chain from labour manager to current labour returns null; the
        // selected mission itself may also be null.
        LabourManager labourManager = Main.Instance.playerProfile.LabourManager;
        if (labourManager == null)
            return null;

        Labour labour = labourManager.CurrentLabour;
        if (labour == null)
            return null;

        Mission mission = labour.GetSelectedMission();
        return mission;
    }

    public static eMissionType GetCurrentMissionType(Mission mission)
    {
        // The caller must pass a non-null mission.
        MissionData data = mission.CurrentMissionData;
        return data.MissionType;
    }

    public static void TrackInsufficientFundsHc()
    {
        ShowPlacement("insufficient_funds_hc");
    }

    public static void TrackMissionFailed()
    {
        PlayerClientProfile playerProfile = Main.Instance.playerProfile;
        Mission mission = GetCurrentMission();
        if (mission == null)
        {
            return;
        }

        // id is null when the mission type has no placement word, and string.Format then prints it
        // as empty, giving for example "mission__failure".
        string id = GetMissionPlacementIdString();
        string placementName = null;

        eMissionType type = mission.CurrentMissionData.MissionType;
        switch (type)
        {
            case eMissionType.FightingPit:
                placementName = string.Format("mission_{0}_failure", id);
                break;
            default:
                // The failure count lives on the Mission, and a placement is shown only on the
                // first and third failure, so counts 2 and 4 show nothing.
                mission.IncrementCurrentBattleFailedCount();
                int count = mission.GetCurrentBattleFailedCount();
                if (count == 1 || count == 3)
                {
                    placementName = string.Format("mission_{0}_failure_{1}", id, count);
                }
                break;
        }

        if (placementName != null)
        {
            ShowPlacement(placementName);
        }

        // The profile is saved whether or not a placement was shown, which keeps the updated
        // failure count.
        playerProfile.Save();
    }

    public static void TrackMissionCompleted()
    {
        PlayerClientProfile playerProfile = Main.Instance.playerProfile;
        Mission mission = GetCurrentMission();
        if (mission == null)
        {
            return;
        }

        string id = GetMissionPlacementIdString();
        string placementName = null;

        eMissionType type = mission.CurrentMissionData.MissionType;
        switch (type)
        {
            case eMissionType.FightingPit:
                placementName = string.Format("mission_{0}_success", id);
                break;
            default:
                // A win resets the battle's failure count, so the next run starts counting from
                // zero.
                mission.SetCurrentBattleFailedCount(0);
                placementName = string.Format("mission_{0}_success_1", id);
                break;
        }

        if (placementName != null)
        {
            ShowPlacement(placementName);
        }

        playerProfile.Save();
    }

    public static string GetMissionPlacementIdString()
    {
        LabourManager labourManager = Main.Instance.playerProfile.LabourManager;
        if (labourManager == null)
            return null;

        int labourIndex = labourManager.CurrentLabourIndex;
        int labourCount = labourManager.LabourCount;

        Labour labour = labourManager.CurrentLabour;
        if (labour == null)
            return null;

        Mission mission = labour.GetSelectedMission();
        if (mission == null)
            return null;

        MissionData missionData = mission.CurrentMissionData;

        int ordinal = 0;
        if (missionData.MissionType == eMissionType.ContractFight)
        {
            // The contract ordinal is 1 plus the CurrentStage of each contract data entry for
            // indices 0 to labourCount-1, so stages 2 and 0 give 3.
            ordinal = 1; // We are starting out on the first one.
            for (int n = 0; n < labourCount; n++)
            {
                ContractFightData cfData = Singleton<HdContractFightEventDataManager>.Instance.GetData(n);
                ordinal += cfData.CurrentStage;
            }
        }
        else
        {
            // Other types add up the battles of the same mission type in each earlier labour, then
            // add the 1-based current battle. For example, earlier labours with 4 and 5 battles
            // and CurrentBattleIndex 2 give 12.
            for (int n = 0; n < labourIndex; n++)
            {
                Labour nth = labourManager.GetLabour(n);
                Mission m = nth.GetMissionOfType(missionData.MissionType);
                if (m == null)
                    continue;

                int battles = m.GetNumberOfBattles();
                ordinal += battles;
            }

            ordinal += (mission.CurrentBattleIndex + 1);
        }

        string type = null;
        switch (missionData.MissionType)
        {
            case eMissionType.StoryMission:     type = "story";     break;
            case eMissionType.GenericMission:   type = "cave";      break;
            case eMissionType.FightingPit:      type = "endless";   break;
            case eMissionType.ContractFight:    type = "contract";  break;
            default:
                return null;
        }

        // Ordinals of 11 and up collapse to "11plus", and lower ones are zero-padded to two
        // digits. So 3 with a story mission gives "03_story", and 12 gives "11plus_story".
        string ordinalText = (ordinal >= 11) ? "11plus" : string.Format("{0:00}", ordinal);
        string idString = string.Format("{0}_{1}", ordinalText, type);
        return idString;
    }
}
