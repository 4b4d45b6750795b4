/*
 * Loads achievement definitions from an XML asset, builds one runtime tracker per definition,
 * restores saved progress and writes it back. OnAssetLoaded parses each type-tagged node into the
 * matching data class, then calls CreateAllAchievements to pair every data object with its runtime
 * class in the same order. LoadFromPlayerProfile needs that runtime list, since it routes each
 * saved node to the tracker with the same name. SetDelegate then lets each tracker hook combat
 * events. CreateXmlNode produces the matching save element, and the name lookups are linear scans
 * returning the first match or null.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class HdAchievementManager
{
    /// <summary>
    /// Definitions in file order; AchievementName is the key used for every lookup.
    /// </summary>
    List<HdAchievementData> mAllAchievementData;
    /// <summary>
    /// Runtime trackers, one per definition and in the same order once CreateAllAchievements has
    /// run.
    /// </summary>
    List<HdAchievementRunTimeData> mAllAchievements;
	
    public HdAchievementManager()
    {
        mAllAchievementData = new List<HdAchievementData>();
        mAllAchievements = new List<HdAchievementRunTimeData>();
    }
	
	#region Parsing
    
    public void OnAssetLoaded(object assetData, string filePath, string assetID)
    {
        // The asset is expected to be a TextAsset whose XML has an xml root holding an
        // achievements element.
        TextAsset textAsset = assetData as TextAsset;
        HdXmlReader xmlReader = new HdXmlReader(textAsset, filePath);
        XmlDocument doc = xmlReader.GetDoc();

        XmlNode rootNode = doc["xml"]["achievements"];
        for (XmlNode node = rootNode.FirstChild; node != null; node = node.NextSibling)
        {
            HdAchievementData.Type type = HdAchievementData.Type.None;
            // The type element falls back to None when missing; types outside the switch, None
            // included, add nothing.
            HdUtils.stringToEnum<HdAchievementData.Type>(HdXmlUtils.GetString(node, "type","None"), out type);

            switch (type)
            {
                case HdAchievementData.Type.PlayerLevel:
                    {
                        HdAchievementLevelUpData levelUpData = new HdAchievementLevelUpData(node);
                        mAllAchievementData.Add(levelUpData);
                    }
                    break;
                    
                    case HdAchievementData.Type.KillEnemy:
                    {
                        HdAchievementDefeatEnemyData defeateEnemyData = new HdAchievementDefeatEnemyData(node);
                        mAllAchievementData.Add(defeateEnemyData);
                    }
                    break;
                    case HdAchievementData.Type.PlayerScore:
                    {
                        HdAchievementPlayerScoreData playerScoreData = new HdAchievementPlayerScoreData(node);
                        mAllAchievementData.Add(playerScoreData);
                    }
                    break;

                case HdAchievementData.Type.PlayerVictory:
                    {
                        HdAchievementPlayerVictoryData playerVictoryData = new HdAchievementPlayerVictoryData(node);
                        mAllAchievementData.Add(playerVictoryData);
                    }
                    break;
                    case HdAchievementData.Type.PlayerXP:
                    {
                        HdAchievementPlayerXPData playerXPData = new HdAchievementPlayerXPData(node);
                        mAllAchievementData.Add(playerXPData);
                    }
                    break;
                    case HdAchievementData.Type.PlayerStreak:
                    {
                        HdAchievementPlayerStreakData playerStreakData = new HdAchievementPlayerStreakData(node);
                        mAllAchievementData.Add(playerStreakData);
                    }
                    break;

            }
        }
        // Walks the whole data list, so it is meant to run once per load; each call adds a tracker
        // for every definition present.
        CreateAllAchievements();
    }

    public void CreateAllAchievements()
    {
        for (int i = 0; i < mAllAchievementData.Count; ++i)
        {
            // The cast must match the data class built for that type in OnAssetLoaded; e.g. a
            // PlayerVictory entry is a HdAchievementPlayerVictoryData.
            switch (mAllAchievementData[i].AchievementType)
            {
                case HdAchievementData.Type.PlayerLevel:
                    {
                        HdAchievementLevelUp achLevelUp = new HdAchievementLevelUp((HdAchievementLevelUpData) mAllAchievementData[i]);
                        mAllAchievements.Add(achLevelUp);
                    }
                    break;

                case HdAchievementData.Type.KillEnemy:
                    {
                        HdAchievementDefeatEnemy achDefeateEnemy = new HdAchievementDefeatEnemy((HdAchievementDefeatEnemyData)mAllAchievementData[i]);
                        mAllAchievements.Add(achDefeateEnemy);
                    }
                    break;
                case HdAchievementData.Type.PlayerScore:
                    {
                        HdAchievementPlayerScore achPlayerScore = new HdAchievementPlayerScore((HdAchievementPlayerScoreData)mAllAchievementData[i]);
                        mAllAchievements.Add(achPlayerScore);
                    }
                    break;
                    
                    case HdAchievementData.Type.PlayerVictory:
                    {
                        HdAchievementPlayerVictory achPlayervictory = new HdAchievementPlayerVictory((HdAchievementPlayerVictoryData) mAllAchievementData[i]);
                        mAllAchievements.Add(achPlayervictory);
                    }
                    break;
                    
                    case HdAchievementData.Type.PlayerXP:
                    {
                        HdAchievementPlayerXP achPlayerXP = new HdAchievementPlayerXP((HdAchievementPlayerXPData)mAllAchievementData[i]);
                        mAllAchievements.Add(achPlayerXP);
                    }
                    break;
                    
                    case HdAchievementData.Type.PlayerStreak:
                    {
                        HdAchievementPlayerStreak achPlayerStreak = new HdAchievementPlayerStreak((HdAchievementPlayerStreakData)mAllAchievementData[i]);
                        mAllAchievements.Add(achPlayerStreak);
                    }
                    break;
                
            }
        }
    }

    public void LoadFromPlayerProfile(XmlNode node)
    {
        if (node != null)
        {
            for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
            {
                // Saved entries are matched by name only; names with no current definition are
                // skipped, so they are left out of the next save.
                string achName = HdXmlUtils.GetString(child, "name", string.Empty);
                HdAchievementRunTimeData runTimeData = GetAchievement(achName);
                if (runTimeData != null)
                {
                    runTimeData.ParseNode(child);
                }
            }
        }
    }
    #endregion

    public void SetDelegate()
    {
        // Trackers such as the victory tracker skip hooking when no combat controller exists, so
        // this should run once one does.
        for (int i = 0; i < mAllAchievements.Count; ++i)
        {
            mAllAchievements[i].SetDelegate();
        }
    }

    #region AddNewAchievement
    public XmlNode CreateXmlNode(XmlDocument xmlDoc)
    {
        // Each tracker's CreateNode supplies its element, in list order.
        XmlNode rootNode = xmlDoc.CreateElement("achievements");
        for (int i = 0; i < mAllAchievements.Count; ++i)
        {
            XmlNode achievementNode = mAllAchievements[i].CreateNode(xmlDoc);
            rootNode.AppendChild(achievementNode);
        }
        return rootNode;
    }
    #endregion

    #region GettersSettersAndIsDoer
    public HdAchievementData GetAchievementData(string name)
    {
        HdAchievementData ach = null;
        for (int i = 0; i < mAllAchievementData.Count; ++i)
        {
            // Linear scan; with duplicate names the first one wins.
            if (mAllAchievementData[i].AchievementName == name)
            {
                ach = mAllAchievementData[i];
                break;
            }
        }

        return ach;
    }

    public HdAchievementRunTimeData GetAchievement(string name)
    {
        HdAchievementRunTimeData ach = null;
        for (int i = 0; i < mAllAchievements.Count; ++i)
        {
            // Matches through each tracker's data name, so the result agrees with
            // GetAchievementData.
            if (mAllAchievements[i].GetData().AchievementName == name)
            {
                ach = mAllAchievements[i];
                break;
            }
        }

        return ach;
    }

    public List<HdAchievementData> DataList
    {
        get { return mAllAchievementData; }
    }

    public List<HdAchievementRunTimeData> AchievementList
    {
        get { return mAllAchievements; }
    }
    #endregion
}
