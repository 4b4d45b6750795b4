/*
 * Holds the fighting-pit definitions parsed from XML together with the player's records for each
 * pit. OnDataLoaded builds one FightingPitData per fighting_pit element. LoadData then copies
 * saved best streaks and high scores onto the pits whose pit_id matches, and SaveData writes the
 * same values back as pit elements under fighting_pit_high_scores, using the same child names.
 * LoadData must therefore run after the definitions are parsed, or the saved values find no pit. A
 * current-pit index, chosen through SetCurrentPitIndex, backs GetCurrentFightingPit and
 * ResetCurrentPit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class HdFightingPitEventDataManager : Singleton<HdFightingPitEventDataManager> 
{
    List<FightingPitData> mFightingPitsData;
    private int mCurrentPit;
    /// <summary>
    /// Exposed read-only through MaxAllowedStages; nothing in this class changes it.
    /// </summary>
    private int mMaxAllowedStages = 9;
     
	// Constructor
	public HdFightingPitEventDataManager() 
	{
        mFightingPitsData = new List<FightingPitData>();
        mCurrentPit = 0;
	}

    public int MaxAllowedStages
    {
        get { return mMaxAllowedStages; }
    }

    public void LoadData(System.Xml.XmlNode root)
    {
        // Every saved child node is compared against every loaded pit. A node whose pit_id matches
        // no pit changes nothing.
        for (System.Xml.XmlNode node = root.FirstChild; node != null; node = node.NextSibling)
        {
            foreach (FightingPitData data in mFightingPitsData)
            {
                if(data.PitId == HdXmlUtils.GetString(node, "pit_id", string.Empty))
                {
                    data.BestStreakFinish = HdXmlUtils.GetInt(node, "current_pit_streak", 0);
                    data.ScoreData.HighScore = HdXmlUtils.GetInt(node, "high_score", 0);
                }
            }
        }
    }

    public XmlNode SaveData(XmlDocument xmlDoc)
    {
        XmlNode root = xmlDoc.CreateElement("fighting_pit_high_scores");

        foreach (FightingPitData data in mFightingPitsData)
        {
            XmlNode pitNode = xmlDoc.CreateElement("pit");
            root.AppendChild(pitNode);

            XmlNode pitIdNode = xmlDoc.CreateElement("pit_id");
            pitIdNode.InnerXml = data.PitId;
            pitNode.AppendChild(pitIdNode);

            XmlNode highScoreNode = xmlDoc.CreateElement("high_score");
            highScoreNode.InnerXml = data.ScoreData.HighScore.ToString();
            pitNode.AppendChild(highScoreNode);

            XmlNode highStreakNode = xmlDoc.CreateElement("current_pit_streak");
            highStreakNode.InnerXml = data.BestStreakFinish.ToString();
            pitNode.AppendChild(highStreakNode);
        }
        return root;
    }

    public void OnDataLoaded(object assetData, string assetPath, string assetID)
    {
        TextAsset asset = assetData as TextAsset;
        HdXmlReader xmlDoc = new HdXmlReader(asset, assetPath);
        var doc = xmlDoc.GetDoc();
        ParseObjects(doc["fighting_pits"]);
    }

    public void Clear()
    {
        foreach(FightingPitData data in mFightingPitsData)
        {
            data.Clear();
        }

        // Each pit's own data is cleared before the list is emptied. mCurrentPit is not reset, so
        // the current-pit getters return null while that index is past the end of the list.
        mFightingPitsData.Clear();
    }

    public void SetCurrentPitIndex(string indexId)
    {
        // If no pit has the given id, mCurrentPit keeps its previous value.
        int index = 0;
        foreach (FightingPitData data in mFightingPitsData)
        {
            if(data.PitId == indexId)
            {
               mCurrentPit = index;
               break;
            }
            index++;
        }
    }

    public FightingPitData GetCurrentFightingPit()
    {
        // Returns null when the index is past the end, for example after Clear.
        if(mFightingPitsData != null && mCurrentPit < mFightingPitsData.Count)
        {
            return mFightingPitsData[mCurrentPit];
        }
        return null;
    }

    public void ResetCurrentPit()
    {
        if (mFightingPitsData != null && mCurrentPit < mFightingPitsData.Count)
        {
            mFightingPitsData[mCurrentPit].ResetFightingPitData();
        }
    }
    
	public FightingPitData GetData (string id)
	{
        for(int i=0; i<mFightingPitsData.Count; ++i)
        {
            if(mFightingPitsData[i].PitId == id)
            {
                return mFightingPitsData[i];
            }
        }
        
        return null;
	}
	
	/// <summary>
	/// Children other than fighting_pit are skipped. Pits are appended, so loading again without
	/// Clear adds a second copy of each pit, and GetData returns the first match.
	/// </summary>
	void ParseObjects (System.Xml.XmlNode node)
	{
        for (System.Xml.XmlNode pitNode = node.FirstChild; pitNode != null; pitNode = pitNode.NextSibling)
        {
            if (pitNode.Name == "fighting_pit")
            {
                FightingPitData data = new FightingPitData(pitNode);
                mFightingPitsData.Add(data);
            }
        }
	}
}
