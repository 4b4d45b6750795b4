/*
 * Loads all cut scene data from one XML asset into dictionaries of backgrounds, characters and cut
 * scenes keyed by id, and also keeps a border file path. OnDataLoaded is the load callback. It
 * parses the root xml element and only then asks Main to initialise the cut scene UI, so lookups
 * made during that setup already find the data. The Get methods return null and log a warning for
 * an unknown id.
 */
using UnityEngine;
using System.Xml;
using System.Text;
using System.Collections.Generic;

public class CutSceneDataManager
{
    private Dictionary<string, CutSceneBgData> mBackgrounds;
    private Dictionary<string, CutSceneCharacterData> mCharacters;
    private Dictionary<string, CutScene> mCutScenes;
    /// <summary>
    /// Stays null until a border element has been parsed.
    /// </summary>
    private string mBorder;

    public CutSceneDataManager()
    {
        mBackgrounds = new Dictionary<string, CutSceneBgData>();
        mCharacters = new Dictionary<string, CutSceneCharacterData>();
        mCutScenes = new Dictionary<string, CutScene>();
    }

    public string GetBorderPath()
    {
        return mBorder;
    }
    
    public void OnDataLoaded(object assetData, string assetPath, string assetID)
    {
        TextAsset xmlAsset = assetData as TextAsset;
        HdXmlReader xmlReader = new HdXmlReader(xmlAsset, assetPath);
        XmlDocument document = xmlReader.GetDoc();
        // Only the children of the root element named xml are examined, and unknown child names
        // are ignored.
        ParseObjects(document["xml"]);
        Main.Instance.InitializeCutSceneUI();
    }
    
    public CutSceneBgData GetBgById(string id)
    {
        CutSceneBgData data = null;
        // TryGetValue sets data to null on a miss, so callers must handle a null result.
        if (!mBackgrounds.TryGetValue(id, out data))
        {
            HdDebug.Warning("No Entry for background data with id : " + id);
        }
        return data;
    }
    
    public CutSceneCharacterData GetCharacterById(string id)
    {
        CutSceneCharacterData data = null;
        if (!mCharacters.TryGetValue(id, out data))
        {
            HdDebug.Warning("No Entry for character data with id : " + id);
        }
        return data;
    }
    
    public CutScene GetCutSceneById(string id)
    {
        CutScene cs = null;
        if (!mCutScenes.TryGetValue(id, out cs))
        {
            HdDebug.Warning("No Entry for cut scene data with id : " + id);
        }
        return cs;
    }

    private void ParseObjects(XmlNode node)
    {
        for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
        {
            if (child.Name == "backgrounds")
            {
                for (XmlNode bgData = child.FirstChild; bgData != null; bgData = bgData.NextSibling)
                {
                    if (bgData.Name == "background")
                    {
                        CutSceneBgData bg = new CutSceneBgData(bgData);

                        // The first entry with a given id wins. For example, two background
                        // elements with id "a" leave only the first one stored, and later
                        // duplicates are dropped without a warning.
                        if (!mBackgrounds.ContainsKey(bg.Id))
                        {
                            mBackgrounds.Add(bg.Id, bg);
                        }
                    }
                }
            }
            else if (child.Name == "characters")
            {
                for (XmlNode charData = child.FirstChild; charData != null; charData = charData.NextSibling)
                {
                    if (charData.Name == "character")
                    {
                        CutSceneCharacterData cd = new CutSceneCharacterData(charData);
                        if (!mCharacters.ContainsKey(cd.Id))
                        {
                            mCharacters.Add(cd.Id, cd);
                        }
                    }
                }
            }
            else if (child.Name == "cutscenes")
            {
                for (XmlNode csData = child.FirstChild; csData != null; csData = csData.NextSibling)
                {
                    if (csData.Name == "cutscene")
                    {
                        CutScene cs = new CutScene(csData);

                        if (!mCutScenes.ContainsKey(cs.Id))
                        {
                            mCutScenes.Add(cs.Id, cs);
                        }
                    }
                }
            }
            else if (child.Name == "border")
            {
                // If several border elements appear, each one overwrites the last, so the final
                // one in the document is kept.
                mBorder = HdXmlUtils.GetString(child, "file_path", string.Empty);
            }
        }
    }
}
