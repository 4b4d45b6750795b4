/*
 * Singleton that parses the Labours root into LabourPackageData records and numbers them from 1.
 * It then asynchronously requests each package's mission file, with
 * HdLabourGroupAndLocationManager.OnDataLoaded as the callback. The size of its list is the target
 * count that the group manager and HdLabourDataManager both compare against to know when their
 * stage is complete.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class HdLabourPackageDataManager : Singleton<HdLabourPackageDataManager>
{
    public void OnDataLoaded(object assetData, string assetPath, string assetID)
    {
        TextAsset assetObject = assetData as TextAsset;
        HdXmlReader reader = new HdXmlReader(assetObject, assetPath);
        XmlDocument doc = reader.GetDoc();
        ParseObjects(doc["Labours"]);
    }

    /// <summary>
    /// Linear search that returns the first package with a matching id, or null.
    /// </summary>
    public LabourPackageData GetLabourPackageById(string id)
    {
        LabourPackageData data = null;

        for (int i = 0; i < mDataList.Count; i++)
        {
            if (mDataList[i].LabourId == id)
            {
                data = mDataList[i];
                break;
            }
        }

        return data;
    }
    public LabourPackageData GetLabourPackageByIndex(int index)
    {
        // Has no bounds check, so an index outside the list makes the List indexer throw
        // ArgumentOutOfRangeException.
        return mDataList[index];
    }
    
    /// <summary>
    /// Returns the zero-based list position of the first matching id. When nothing matches it
    /// returns the list count, so 3 packages and an unknown id give 3.
    /// </summary>
    public int GetLabourPackageIndex(string id)
    {
        int index = 0;
        for (index = 0; index < mDataList.Count; index++)
        {
            if (mDataList[index].LabourId == id)
            {
                break;
            }
        }

        return index;
    }

    public List<LabourPackageData> DataList { get { return mDataList; } }

    public HdLabourPackageDataManager()
    {
        mDataList = new List<LabourPackageData>();
    }

    void ParseObjects(XmlNode node)
    {
        // Numbering starts at 1. The number is handed to each new record and advances only when
        // that record is actually added.
        int index = 1;
		// Clearing first means a reload replaces the packages instead of appending to them.
		mDataList.Clear();
		
        for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
        {
            LabourPackageData data = new LabourPackageData(child, index);
            
            if (!mDataList.Contains(data))
            {
                mDataList.Add(data);
                index++;
            }
        }

        // One load is requested per package, and the group manager waits for exactly this many
        // callbacks.
        for (int i = 0; i < mDataList.Count; i++)
        {
            BundleManager.Instance.LoadTextAsync(GameUtils.getConfigPath(mDataList[i].MissionPath),
                    Singleton<HdLabourGroupAndLocationManager>.Instance.OnDataLoaded, BundleJob.AssetType.Config);
        }

    }
    
    List<LabourPackageData> mDataList;
}
