/*
 * Holds one labour's missions and its difficulty gain table. The missions come from the Missions
 * child of its XML node, plus ContractFight and FightingPit missions built from the group and
 * location entry at index id minus one. That entry is already loaded when this constructor runs in
 * the normal load chain. SetDiffcultydata fills the gain table later. GetDifficultyGain caps a
 * value at the maximum, rounds it up to a multiple of the range step and looks up the gain stored
 * under that key.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;

public class LabourData
{
    public LabourData()
    {
        mMissionDataList = new List<MissionData>();
        mDifficultyGainDict = new Dictionary<int, float>();
    }

    public LabourData(XmlNode node)
    {
        if (mMissionDataList == null)
            mMissionDataList = new List<MissionData>();
        else
            mMissionDataList.Clear();


        if (mDifficultyGainDict == null)
            mDifficultyGainDict = new Dictionary<int, float>();
        else
            mDifficultyGainDict.Clear();

        // The id defaults to 1, which maps to group and location entry 0.
        mLabourIndex = HdXmlUtils.GetInt(node, "id", 1);

        // A node without a Missions child leaves child null, and the loop then throws
        // NullReferenceException.
        XmlNode child = node["Missions"];
        for (XmlNode grandchild = child.FirstChild; grandchild != null; grandchild = grandchild.NextSibling)
        {
            MissionData data = new MissionData(grandchild, mLabourIndex);
            mMissionDataList.Add(data);
        }

        // Subtracts one to turn the 1-based labour id into a position in the group and location
        // manager's list. A missing entry just adds no extra missions.
        LabourGroupAndLocationData locationAndGroupData = Singleton<HdLabourGroupAndLocationManager>.Instance.GetLabourLocationAndGroupData(mLabourIndex - 1);

        if (locationAndGroupData != null)
        {
            for (int index = 0; index < locationAndGroupData.DataList.Count; index++)
            {
                if (locationAndGroupData.DataList[index].MissionType == eMissionType.ContractFight
                    || locationAndGroupData.DataList[index].MissionType == eMissionType.FightingPit)
                {
                    MissionData data = new MissionData(locationAndGroupData.DataList[index], mLabourIndex);
                    mMissionDataList.Add(data);
                }
            }
        }


    }


    public void SetDiffcultydata(XmlNode node)
    {

        // Both values are attributes parsed with the invariant culture, so a value such as 2.5
        // reads the same under any locale. The defaults are 10 and 100.
        mDifficultyRange = float.Parse(HdXmlUtils.GetAttributeValueFromNode(node, "range", "10"), CultureInfo.InvariantCulture);
        mMaxDiffcultyValue = float.Parse(HdXmlUtils.GetAttributeValueFromNode(node, "max", "100"), CultureInfo.InvariantCulture);

        for (XmlNode grandChild = node.FirstChild; grandChild != null; grandChild = grandChild.NextSibling)
        {
            // Each child needs an integer val attribute as the key and a float as inner text. A
            // missing attribute throws NullReferenceException, and a repeated key makes
            // Dictionary.Add throw ArgumentException.
            int key = int.Parse(grandChild.Attributes["val"].Value);
            float value = float.Parse(grandChild.InnerXml, CultureInfo.InvariantCulture);

            mDifficultyGainDict.Add(key, value);
        }
    }

    public float GetDifficultyGain(float range)
    {
        // The lower bound is the value itself, so this only caps it at the maximum. For example,
        // 137 with max 100 becomes 100.
        range = Mathf.Clamp(range, range, mMaxDiffcultyValue);
        // Rounds up to the next multiple of the range step. With step 10, 23 gives ceil(2.3) * 10
        // = 30, and 100 stays 100.
        int key = (int)(Mathf.Ceil(range / mDifficultyRange) * mDifficultyRange);
        float value = 0;

        // A key with no entry in the table yields a gain of 0.
        if (!mDifficultyGainDict.TryGetValue(key, out value))
        {
            return 0.0f;
        }


        Debug.Log(" range :" + key + " gain :" + value);

        return value;
    }

    /// <summary>
    /// Returns the first mission of the given type, or null.
    /// </summary>
    public MissionData GetMissionData(eMissionType missionType)
    {
        for (int i = 0; i < mMissionDataList.Count; i++)
        {
            if (mMissionDataList[i].MissionType == missionType)
            {
                return mMissionDataList[i];
            }
        }

        return null;
    }

    public List<MissionData> AllMissions { get { return mMissionDataList; } }

    public int LabourIndex { get { return mLabourIndex; } }

    private List<MissionData> mMissionDataList;
    private int mLabourIndex;

    private Dictionary<int, float> mDifficultyGainDict;
    private float mDifficultyRange = 10f;
    private float mMaxDiffcultyValue = 100f;
}
