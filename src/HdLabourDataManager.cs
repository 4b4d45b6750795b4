/*
 * Singleton that builds one LabourData per child of a labours root. It stops once it has as many
 * labours as HdLabourPackageDataManager has packages, then requests DifficultyGain.xml. When that
 * file arrives, each child of its Labours root goes to the LabourData at the same position. Its
 * OnDataLoaded is the callback HdLabourGroupAndLocationManager registers once every mission file
 * is in.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class HdLabourDataManager : Singleton<HdLabourDataManager>
{    
    public void OnDataLoaded(object assetData, string assetPath, string assetID)
    {
        TextAsset assetObject = assetData as TextAsset;
        HdXmlReader reader = new HdXmlReader(assetObject, assetPath);
        XmlDocument doc = reader.GetDoc();
        ParseObjects(doc["labours"]);
    }

    public List<LabourData> DataList { get { return mDataList; } }

    public HdLabourDataManager()
    {
        mDataList = new List<LabourData>();
    }

    void ParseObjects(XmlNode node)
    {
        for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
        {
            LabourData data = new LabourData(child);
            mDataList.Add(data);

            // Stops when the labour count matches the package count, so any further XML children
            // are ignored.
            if (mDataList.Count == Singleton<HdLabourPackageDataManager>.Instance.DataList.Count)
                break;
           
        }
        // The difficulty file is requested only after the list is built, because ParseDifficulty
        // pairs nodes to labours by position.
        BundleManager.Instance.LoadTextAsync(GameUtils.getConfigPath("ConfigFrontEnd/Labours/DifficultyGain.xml"),
                                    this.OnDifficultyDataLoaded, BundleJob.AssetType.Config);         
  
    }

	void OnDifficultyDataLoaded (object assetData, string assetPath, string assetID) 
	{
        TextAsset assetObject = assetData as TextAsset;
        HdXmlReader reader = new HdXmlReader(assetObject, assetPath);
        XmlDocument doc = reader.GetDoc();
        ParseDifficulty(doc["Labours"]);
	}

    void ParseDifficulty(XmlNode node)
    {
        int index = 0;
        for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
        {
            // Difficulty nodes beyond the labour count are skipped. If there are fewer nodes, the
            // remaining labours keep the default range and max and an empty gain table.
            if (index < mDataList.Count)
            {
                mDataList[index].SetDiffcultydata(child);
                index++;
            }
        }
    }

    List<LabourData> mDataList;
}
