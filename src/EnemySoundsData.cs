/*
 * Parses effect elements from XML into a map from effect id to an ordered array of clip paths,
 * filled once by the constructor and only read afterwards. The two lookups return either the whole
 * array for an effect or one path's position within it.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class EnemySoundsData
{
    private Dictionary<string, string[]> mEffectsDict;

    public EnemySoundsData(XmlNode rootNode)
    {
        mEffectsDict = new Dictionary<string, string[]>();

        XmlNode effect = rootNode.FirstChild;
        // Child nodes not named effect are passed over, and a repeated id makes Dictionary.Add
        // throw.
        for(; effect != null; effect = effect.NextSibling)
        {
            // Skip no-node lines.
            if(effect.Name != "effect")
                continue;

            // Get ID
            string effectId = HdXmlUtils.GetString(effect, "id", null);

            // Make a list of clip paths.
            XmlNode filesNode = HdXmlUtils.GetChild(effect, "files");
            List<string> clipPaths = new List<string>();
            XmlNode fileNode = filesNode.FirstChild;
            for(; fileNode != null; fileNode = fileNode.NextSibling)
            {
                string filePath = HdXmlUtils.GetString(fileNode, "path", null);
                clipPaths.Add(filePath);
            }

            // Stuff into the effects 
            mEffectsDict.Add(effectId, clipPaths.ToArray());
        }
    }

    /// <summary>
    /// Returns the zero-based index of the first exact match of path, or -1 when the effect or path
    /// is absent; for paths a, b, b, asking for b gives 1.
    /// </summary>
    public int GetIndexForEffect(string effect, string path)
    {
        string[] paths = null;
        if(mEffectsDict.TryGetValue(effect, out paths) == false)
            return -1;

        int index = -1;
        int idx = 0;
        foreach(string p in paths)
        {
            if(p == path)
            {
                index = idx;
                break;
            }

            ++idx;
        }

        return index;
    }

    /// <summary>
    /// Hands back the stored array itself, so writes into it change later lookups.
    /// </summary>
    public string[] LoadAudioClips(string effect)
    {
        string[] paths = null;
        if(mEffectsDict.TryGetValue(effect, out paths) == false)
            return null;

        return paths;
    }
}
