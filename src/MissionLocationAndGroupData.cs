/*
 * Holds the ordered location and group entries for one mission type, which BattleData and
 * MissionData index by position. The XML constructor fills both lists from the node's locations
 * and groups children; the default constructor leaves them empty.
 */
using System.Collections.Generic;
using System.Xml;

public class MissionLocationAndGroupData
{
    private List<LocationData> mLocationList;
    private List<GroupData> mGroupList;
    private eMissionType mMissionType;

    public MissionLocationAndGroupData()
    {
        mLocationList = new List<LocationData>();
        mGroupList = new List<GroupData>();
    }

    /// <summary>
    /// Expects the node to contain both locations and groups children, since their FirstChild is
    /// read without a null check.
    /// </summary>
    public MissionLocationAndGroupData(XmlNode node)
    {
        if (mLocationList == null)
        {
            mLocationList = new List<LocationData>();
        }
        else
        {
            mLocationList.Clear();
        }

        if (mGroupList == null)
        {
            mGroupList = new List<GroupData>();
        }
        else
        {
            mGroupList.Clear();
        }

        string type = HdXmlUtils.GetString(node, "type", "StoryMission");
        HdUtils.stringToEnum<eMissionType>(type, out mMissionType);

        // Every child is parsed regardless of its name, and order is kept, so the first location
        // and the first group share index 0.
        for (XmlNode locationNode = node["locations"].FirstChild; locationNode != null; locationNode = locationNode.NextSibling)
        {
            LocationData locationData = new LocationData(locationNode);
            mLocationList.Add(locationData);
        }

        for (XmlNode groupNode = node["groups"].FirstChild; groupNode != null; groupNode = groupNode.NextSibling)
        {
            GroupData groupData = new GroupData(groupNode);
            mGroupList.Add(groupData);
        }
    }

    /// <summary>
    /// 0-based index; any value outside the list returns null instead of throwing. BattleData
    /// passes its group number minus 1.
    /// </summary>
    public LocationData GetLocationData(int index)
    {
        if (index >= 0 && index < mLocationList.Count)
        {
            return mLocationList[index];
        }

        return null;
    }

    public GroupData GetGroupData(int index)
    {
        if (index >= 0 && index < mGroupList.Count)
        {
            return mGroupList[index];
        }

        return null;
    }

    public List<LocationData> AllLocationData
    {
        get
        {
            return mLocationList;
        }
    }

    public List<GroupData> AllGroupData
    {
        get
        {
            return mGroupList;
        }
    }

    public eMissionType MissionType
    {
        get
        {
            return mMissionType;
        }
    }
}
