/*
 * Keeps hero data from a loaded XML text asset in a singleton dictionary keyed by each hero's
 * object_id. OnDataLoaded reads the heroes root and registers each hero child. GetDataById returns
 * null for unknown ids, and Clear must run before the same ids are loaded again.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Stores all the Hero Data.
/// </summary>
public class HdHeroDataManager : Singleton<HdHeroDataManager> 
{
    private Dictionary<string, HeroData> mDataDict;

    public HdHeroDataManager()
    {
        this.mDataDict = new Dictionary<string, HeroData>();
    }

    public void OnDataLoaded(object assetData,
                             string assetPath,
                             string assetID)
    {
        TextAsset xmlData = assetData as TextAsset;
        HdXmlReader reader = new HdXmlReader(xmlData, assetPath);
        XmlDocument xmlDoc = reader.GetDoc();

        this.ParseObjects(xmlDoc["heroes"]);
    }

    public void Clear()
    {
        this.mDataDict.Clear();
    }

    public HeroData GetDataById(string id)
    {
        HeroData resultData;

        if (this.mDataDict.TryGetValue(id, out resultData) == false)
        {
            return null;
        }

        return resultData;
    }

#region Public Properties
    public List<HeroData> DataList
    {
        // A fresh copy on each call, so edits to the returned list do not reach the store.
        get { return new List<HeroData>(this.mDataDict.Values); }
    }
#endregion

#region Private Functions

    private void ParseObjects(XmlNode node)
    {
        for (XmlNode childNode = node.FirstChild; childNode != null; childNode = childNode.NextSibling)
        {
            if (childNode.Name == "hero")
            {
                // The key comes from object_id while HeroData parses the rest of the node; Add
                // throws if this key is null or already stored.
                string charId = HdXmlUtils.GetString(childNode, "object_id", null);
                HeroData newData = new HeroData(childNode);
                this.mDataDict.Add(charId, newData);
            }
        }
    }

#endregion
}
