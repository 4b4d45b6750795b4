/*
 * LabourGroupAndLocationData wraps one MissionLocationAndGroupData per child of an XML node and
 * finds an entry by mission type. HdLabourGroupAndLocationManager is the callback for each labour
 * package's mission file, which HdLabourPackageDataManager requests. It appends one
 * LabourGroupAndLocationData per file in the order the callbacks arrive. When that count reaches
 * the package count, it requests MissionStats.xml and routes it to
 * HdLabourDataManager.OnDataLoaded, which continues the load chain.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;


public class LabourGroupAndLocationData
{
    private List<MissionLocationAndGroupData> mDataList;
    public List<MissionLocationAndGroupData> DataList { get { return mDataList; } }

    public LabourGroupAndLocationData()
    {
        mDataList = new List<MissionLocationAndGroupData>();
    }

    public LabourGroupAndLocationData(XmlNode node)
    {
        if (mDataList == null)
            mDataList = new List<MissionLocationAndGroupData>();
        else
            mDataList.Clear();

        for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
        {
            MissionLocationAndGroupData locationAndGroupData = new MissionLocationAndGroupData(child);
            mDataList.Add(locationAndGroupData);
        }
    }

    /// <summary>
    /// Returns the first entry whose mission type matches, or null if none does.
    /// </summary>
    public MissionLocationAndGroupData GetMissionLocationAndGroupData(eMissionType type)
    {
        for (int index = 0; index < mDataList.Count; index++)
        {
            if (mDataList[index].MissionType == type)
            {
                return mDataList[index];
            }
        }

        return null;
    }
}

public class HdLabourGroupAndLocationManager : Singleton<HdLabourGroupAndLocationManager>
{
    private List<LabourGroupAndLocationData> mDataList;

    // Constructor
    public HdLabourGroupAndLocationManager()
    {
        mDataList = new List<LabourGroupAndLocationData>();
    }

    public void OnDataLoaded(object assetData, string assetPath, string assetID)
    {
        TextAsset assetObject = assetData as TextAsset;
        HdXmlReader reader = new HdXmlReader(assetObject, assetPath);
        XmlDocument doc = reader.GetDoc();
        ParseObjects(doc["Labour"]);
    }

    /// <summary>
    /// An out-of-range index returns null instead of throwing. LabourData passes its labour id
    /// minus one, so id 1 reads entry 0.
    /// </summary>
    public LabourGroupAndLocationData GetLabourLocationAndGroupData(int LabourIndex)
    {
        if (LabourIndex >= 0 && LabourIndex < mDataList.Count)
        {
            return mDataList[LabourIndex];
        }
        else
            return null;
    }

    private void ParseObjects(XmlNode node)
    {
        // Each mission file adds one entry, and the entry's position is simply the order in which
        // the file arrived.
        LabourGroupAndLocationData locationAndGroupData = new LabourGroupAndLocationData(node);
        mDataList.Add(locationAndGroupData);

        // Only the call that brings the count level with the package count starts the next stage
        // of loading.
        if (mDataList.Count == Singleton<HdLabourPackageDataManager>.Instance.DataList.Count)
        {
            BundleManager.Instance.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/MissionStats.xml"),
                                            Singleton<HdLabourDataManager>.Instance.OnDataLoaded, BundleJob.AssetType.Config);
        }

    }
}
