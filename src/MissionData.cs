/*
 * Static definition of one mission: its id, type, group and location data, and the list of
 * BattleData it contains. The XML constructor parses each battle child and records which battle
 * unlocks the fighting pit. The second constructor builds a single default battle for event-style
 * mission types.
 */
using System.Collections.Generic;
using System.Xml;

public class MissionData
{
    /// <summary>
    /// This identifies the mission.
    /// </summary>
    private string mId;

    /// <summary>
    /// This defines the list of actual battles that happen in a mission.
    /// </summary>
    private List<BattleData> mBattleList;

    private eMissionState mState;
    private eMissionType mMissionType;
    private MissionLocationAndGroupData mGroupAndLocationData;
    /// <summary>
    /// Holds a BattleNumber, not a list index, and stays 0 when no battle sets unlock_FP.
    /// </summary>
    private int mBattleIndexToUnlockFightingPit;

    public MissionData(XmlNode node, int labourIndex)
    {
        mId = HdXmlUtils.GetString(node, "id", string.Empty);
        mState = eMissionState.Open;

        string type = HdXmlUtils.GetString(node, "type", "StoryMission");
        HdUtils.stringToEnum<eMissionType>(type, out mMissionType);

        // labourIndex is 1-based here, so labour 1 reads entry 0 of the group and location
        // manager; the same labourIndex is passed unchanged to every BattleData.
        mGroupAndLocationData = Singleton<HdLabourGroupAndLocationManager>.Instance.GetLabourLocationAndGroupData(labourIndex - 1).GetMissionLocationAndGroupData(mMissionType);

        // Without a battles node, mBattleList stays null. Every child of battles is parsed as a
        // battle, and if several set unlock_FP the last one wins.
        if (node["battles"] != null)
        {
            mBattleList = new List<BattleData>();
            for (XmlNode subNode = node["battles"].FirstChild; subNode != null; subNode = subNode.NextSibling)
            {
                BattleData battleData = new BattleData(subNode, mMissionType, labourIndex, mGroupAndLocationData);
                if (battleData.UnlockFightingPit)
                {
                    mBattleIndexToUnlockFightingPit = battleData.BattleNumber;
                }
                mBattleList.Add(battleData);
            }
        }
    }

    /// <summary>
    /// Constructor for missions that are not loaded from XML but built from code (see BattleData's matching constructor).
    /// Story and generic missions are skipped.
    /// </summary>
    public MissionData(MissionLocationAndGroupData data, int labourIndex)
    {
        // Returning here leaves mId and mBattleList null and mMissionType at its default value.
        if (data.MissionType == eMissionType.StoryMission || data.MissionType == eMissionType.GenericMission)
        {
            return;
        }

        mId = string.Empty;
        mState = eMissionState.Open;
        mMissionType = data.MissionType;
        mGroupAndLocationData = data;

        // Exactly one battle, built by BattleData's code-only constructor from the same group
        // data.
        mBattleList = new List<BattleData>();
        BattleData battleData = new BattleData(mMissionType, labourIndex, data);
        mBattleList.Add(battleData);
    }

    #region Properties

    public string Id
    {
        get
        {
            return mId;
        }
    }

    public eMissionState State
    {
        get
        {
            return mState;
        }
    }

    public eMissionType MissionType
    {
        get
        {
            return mMissionType;
        }
    }

    public List<LocationData> AllLocationData
    {
        get
        {
            return mGroupAndLocationData.AllLocationData;
        }
    }

    public List<GroupData> AllGroupData
    {
        get
        {
            return mGroupAndLocationData.AllGroupData;
        }
    }

    public List<BattleData> BattleList
    {
        get
        {
            return mBattleList;
        }
    }

    public int BattleIndexToUnlockFightingPit
    {
        get
        {
            return mBattleIndexToUnlockFightingPit;
        }
        set
        {
            mBattleIndexToUnlockFightingPit = value;
        }
    }
    #endregion
}
