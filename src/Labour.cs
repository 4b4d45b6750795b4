/*
 * Runtime state for one labour: its missions built from LabourData, the selected mission, a few
 * one-time UI flags and the content bundle's download state. CreateRunTimeData builds the
 * missions, applies defaults and then the saved profile, so profile values override defaults.
 * CreateNode writes the same element names that LoadFromPlayerProfile reads, making the two a save
 * and load pair. Battle results go through the mission at MissionIndex, which SetSelectedMission
 * must point at first.
 */
using System.Collections.Generic;
using System.Xml;

public class Labour
{
	public enum eDownloadState
	{
		NotStarted,
		Downloading,
		Completed
	}

    private List<Mission> mAllMissions;
    /// <summary>
    /// Index into mAllMissions of the selected mission; it stays 0 until SetSelectedMission finds a
    /// match.
    /// </summary>
    private int mMissionIndex;
    private LabourPackageData mPackageData;
    private LabourData mData;
    /// <summary>
    /// Saved profile element for this labour; null means no saved data, which LoadFromPlayerProfile
    /// treats as a new game.
    /// </summary>
    private XmlNode mProfileNode;
    private LabourManager mLabourManager;
    private bool mIsChronosPopupShown;
    private bool mIsIntroCutsceneShown;
    private bool mIsFightingPitUnlocked;
    private eDownloadState mBundleDownloadState;

    public Labour(LabourPackageData packageData, LabourData labourData, LabourManager manager)
    {
        mPackageData = packageData;
        mData = labourData;
        mLabourManager = manager;
        // The package named local counts as already downloaded; any other package starts as not
        // downloaded until the profile says otherwise.
        if (mPackageData.PackageName == "local")
        {
            mBundleDownloadState = eDownloadState.Completed;
        }
        else
        {
            mBundleDownloadState = eDownloadState.NotStarted;
        }
        mAllMissions = new List<Mission>();
    }

    /// <summary>
    /// Creates one Mission per MissionData in LabourData order, so mission positions match
    /// mData.AllMissions. Defaults must be applied before the profile is loaded, or they would
    /// overwrite the loaded progress.
    /// </summary>
    public void CreateRunTimeData(XmlNode node)
    {
        mProfileNode =  node;

        for (int i = 0;i< mData.AllMissions.Count;++i)
        {
            MissionData missionData = mData.AllMissions[i];
            Mission mission = new Mission(this);
            mission.CreateRunTimeData(missionData);
            mAllMissions.Add(mission);
        }

        AssignDefaultData();
        LoadFromPlayerProfile();
    }

    public XmlNode CreateNode(XmlDocument doc)
    {
        XmlNode labourOutputNode = doc.CreateElement("labour"); //create the root node.

        XmlNode node = doc.CreateElement("shown_chronos_popup");
        // Bools are written with bool.ToString, so these elements hold True or False.
        node.InnerXml = mIsChronosPopupShown.ToString();
        labourOutputNode.AppendChild(node);

        node = doc.CreateElement("intro_cutscene_shown");
        node.InnerXml = mIsIntroCutsceneShown.ToString();
        labourOutputNode.AppendChild(node);

        node = doc.CreateElement("fighting_pit_unlocked");
        node.InnerXml = mIsFightingPitUnlocked.ToString();
        labourOutputNode.AppendChild(node);

        // The story mission is saved as the comma-separated indices of its completed battles
        // (battles 0 and 2 done gives "0,2"), plus the failed count of its current battle.
        Mission mission = GetMission(eMissionType.StoryMission);
        if (mission != null)
        {
            node = doc.CreateElement("story_mission");

            string completedBattleIndices = string.Empty;
            for (int i = 0; i < mission.AllBattles.Count; i++)
            {
                if (mission.AllBattles[i].IsCompleted)
                {
                    if (i > 0)
                    {
                        completedBattleIndices += ",";
                    }
                    completedBattleIndices += i.ToString();
                }
            }

            node.InnerXml = completedBattleIndices;
            labourOutputNode.AppendChild(node);

            HdXmlUtils.AddItem(labourOutputNode, doc, "story_current_battle_failed_count", mission.GetCurrentBattleFailedCount());
        }

        // The generic mission is saved as one completed-battle count per hero, comma-separated in
        // HdHeroDataManager.DataList order; counts 2, 0 and 1 for three heroes give "2,0,1".
        mission = GetMission(eMissionType.GenericMission);
        if (mission != null)
        {
            node = doc.CreateElement("generic_mission");
            string heroCompletionString = string.Empty;
            for (int i = 0; i < Singleton<HdHeroDataManager>.Instance.DataList.Count; i++)
            {
                if (i > 0)
                {
                    heroCompletionString += ",";
                }
                heroCompletionString += mission.GetCompletedBattleCountForHero(Singleton<HdHeroDataManager>.Instance.DataList[i].ObjectId);
            }
            node.InnerXml = heroCompletionString;
            labourOutputNode.AppendChild(node);

            HdXmlUtils.AddItem(labourOutputNode, doc, "generic_current_battle_failed_count", mission.GetCurrentBattleFailedCount());
        }

        // Saved as the enum name, which LoadFromPlayerProfile parses back for non-local packages.
        node = doc.CreateElement("download_state");
        node.InnerXml = mBundleDownloadState.ToString();
        labourOutputNode.AppendChild(node);

        return labourOutputNode;
    }

    public void AssignDefaultData()
    {
        for (int i = 0; i < mAllMissions.Count; i++ )
        {
            mAllMissions[i].AssignDefaultData();
        }
    }

    /// <summary>
    /// Each flag defaults to false when its element is absent, and a mission whose element is
    /// missing keeps the state set by AssignDefaultData.
    /// </summary>
    public void LoadFromPlayerProfile()
    {
        if (mProfileNode != null)
        {
            mIsChronosPopupShown = HdXmlUtils.GetBool(mProfileNode, "shown_chronos_popup", false);
            mIsIntroCutsceneShown = HdXmlUtils.GetBool(mProfileNode, "intro_cutscene_shown", false);
            mIsFightingPitUnlocked = HdXmlUtils.GetBool(mProfileNode, "fighting_pit_unlocked", false);

            // The failed counts are read from separate elements beside the mission nodes, and are
            // applied only when the mission node itself exists.
            if (mProfileNode["story_mission"] != null)
            {
                Mission storyMission = GetMission(eMissionType.StoryMission);
                if (storyMission != null)
                {
                    storyMission.LoadFromPlayerProfile(mProfileNode["story_mission"]);
                    storyMission.SetCurrentBattleFailedCount(HdXmlUtils.GetInt(mProfileNode, "story_current_battle_failed_count", 0));
                }
            }

            if (mProfileNode["generic_mission"] != null)
            {
                Mission genericMission = GetMission(eMissionType.GenericMission);
                if (genericMission != null)
                {
                    genericMission.LoadFromPlayerProfile(mProfileNode["generic_mission"]);
                    genericMission.SetCurrentBattleFailedCount(HdXmlUtils.GetInt(mProfileNode, "generic_current_battle_failed_count", 0));
                }
            }

            // The local package is always Completed regardless of what was saved; other packages
            // restore the saved state and then adjust it below.
            if (LabourPackageData.PackageName == "local")
            {
                mBundleDownloadState = eDownloadState.Completed;
            }
            else
            {
                string downloadStr = HdXmlUtils.GetString(mProfileNode, "download_state", string.Empty);
                HdUtils.stringToEnum<eDownloadState>(downloadStr, out mBundleDownloadState);

                // Check the existence of files from the local manifest instead -- these are the files that we have available offline to play!
                if (mBundleDownloadState == eDownloadState.Completed)
                {
                    bool valid = Main.Instance.PackageDataManager.CheckFilesInLocalManifest(mPackageData.PackageName);

                    // Mark for download again if files are missing.
                    if (!valid)
                    {
                        mBundleDownloadState = eDownloadState.NotStarted;
                    }
                }
                else if (mBundleDownloadState == eDownloadState.Downloading)
                {
                    // Interrupted downloads are treated as not started.
                    mBundleDownloadState = eDownloadState.NotStarted;
                }
            }
        }
        else
        {
            // First story battle should always be unlocked!
            Mission storyMission = GetMission(eMissionType.StoryMission);
            if (storyMission != null)
            {
                storyMission.AllBattles[0].IsLocked = false;
            }
        }
    }

    /// <summary>
    /// Acts on the mission at MissionIndex, so SetSelectedMission must already have selected the
    /// mission that was just played.
    /// </summary>
    public void MarkBattleAsCompletedAndGiveReward(bool success)
    {
        mAllMissions[mMissionIndex].MarkBattleAsCompletedAndGiveReward(success);
    }

    /// <summary>
    /// Applies to every mission whose type is StoryMission, not only the first.
    /// </summary>
    public void MarkAllStoryMissionCompleted()
    {
        for (int i = 0; i < mAllMissions.Count; ++i)
        {
            if (mAllMissions[i].CurrentMissionData.MissionType == eMissionType.StoryMission)
            {
                mAllMissions[i].MarkMissionAsCompleted();
            }
        }
    }

    /// <summary>
    /// A labour's completion is decided by its story mission alone.
    /// </summary>
    public bool IsLabourCompleted()
    {
        return GetMission(eMissionType.StoryMission).IsMissionCompleted();
    }

    /// <summary>
    /// Selects the first mission of the given type; if none matches, the previous selection stays.
    /// </summary>
    public void SetSelectedMission(eMissionType type)
    {
        for (int i = 0; i < mAllMissions.Count; ++i)
        {
            if (mAllMissions[i].CurrentMissionData.MissionType == type)
            {
                mMissionIndex = i;
                break;
            }
        }
    }

    /// <summary>
    /// Same first-match search as GetMission; returns null when the labour has no mission of that
    /// type.
    /// </summary>
    public Mission GetMissionOfType(eMissionType type)
    {
        for (int i = 0; i < mAllMissions.Count; ++i)
        {
            if (mAllMissions[i].CurrentMissionData.MissionType == type)
            {
                return mAllMissions[i];
            }
        }

        return null;
    }

    public Mission GetMission(eMissionType type)
    {
        for (int i = 0; i < mAllMissions.Count; ++i)
        {
            if (mAllMissions[i].CurrentMissionData.MissionType == type)
            {
                return mAllMissions[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Bounds-checked, so it returns null rather than throwing when no missions exist.
    /// </summary>
    public Mission GetSelectedMission()
    {
        if (mMissionIndex >= 0 && mMissionIndex < mAllMissions.Count)
        {
            return mAllMissions[mMissionIndex];
        }

        return null;
    }

    /// <summary>
    /// Calls ResetBattle on each mission; the labour's own flags and download state are left
    /// unchanged.
    /// </summary>
    public void ResetLabour()
    {
        for (int i = 0; i < mAllMissions.Count; ++i)
        {
            mAllMissions[i].ResetBattle();
        }
    }

    #region Properties 

    public bool IsChronosPopupShown
    {
        get { return mIsChronosPopupShown; }
        set { mIsChronosPopupShown = value; }
    }

    public bool IsIntroCutSceneShown
    {
        get { return mIsIntroCutsceneShown; }
        set { mIsIntroCutsceneShown = value; }
    }

    public bool IsFightingPitUnlocked
    {
        get { return mIsFightingPitUnlocked; }
        set { mIsFightingPitUnlocked = value; }
    }

    public LabourManager Manager
    {
        get { return mLabourManager; }
    }

    public List<Mission> AllMission
    {
        get { return mAllMissions; }
    }

    public LabourPackageData LabourPackageData
    {
        get { return mPackageData; }
    }

    public LabourData LabourData
    {
        get { return mData; }
    }

    public int MissionIndex
    {
        get { return mMissionIndex; }
    }

    public eDownloadState BundleDownloadedState
    {
        get { return mBundleDownloadState; }
        set { mBundleDownloadState = value; }
    }

    #endregion 
}
