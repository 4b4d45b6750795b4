/*
 * Collects debug profiles from a loaded XML text asset into a dictionary keyed by profile name and
 * looks them up by that name. OnDataLoaded parses the profiles root and adds every profile child.
 * Clear empties the store so a later load can add the same names again.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// Stores all debug profiles.

public class DebugProfileManager
{
    private Dictionary<string, DebugProfileData> mDataDict;

    public DebugProfileManager()
    {
        this.mDataDict = new Dictionary<string, DebugProfileData>();
    }

    public void OnDataLoaded(object assetData, string assetPath, string assetID)
    {
        TextAsset xmlData = assetData as TextAsset;
        HdXmlReader reader = new HdXmlReader(xmlData, assetPath);
        XmlDocument xmlDoc = reader.GetDoc();

        this.ParseObjects(xmlDoc["profiles"]);
    }

    public void Clear()
    {
        this.mDataDict.Clear();
    }

    public DebugProfileData GetDataById(string id)
    {
        DebugProfileData profile;

        // An unknown name yields null rather than throwing.
        if (this.mDataDict.TryGetValue(id, out profile) == false)          
            return null;

        return profile;
    }

    public List<DebugProfileData> DataList
    {
        // Returns a new list on each call, so callers may change it without touching the store;
        // its order follows the dictionary.
        get { return new List<DebugProfileData>(this.mDataDict.Values); }
    }

    private void ParseObjects(XmlNode node)
    {
        for (XmlNode childNode = node.FirstChild; childNode != null; childNode = childNode.NextSibling)
        {
            if (childNode.Name == "profile")
            {
                DebugProfileData newData = new DebugProfileData(childNode);
                // Dictionary.Add throws on a name already present, which includes loading the same
                // data twice without Clear in between.
                this.mDataDict.Add(newData.Name, newData);
            }
        }
    }
}
