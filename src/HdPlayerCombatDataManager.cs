/*
 * Caches one PlayerCombatData per fight style, keyed by the Style read from each loaded XML.
 * LoadData and AddPlayerData only request loads through BundleManager.LoadTextAsync. Entries
 * appear later, when OnDataLoaded parses the root "style" element and ParseObjects stores it.
 * Until that callback has run for a style, GetDataById returns null for it. Clear destroys every
 * cached entry before emptying the dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

public class HdPlayerCombatDataManager
{
    /// <summary>
    /// Keyed by the Style parsed from the data, not by the string used to build the load path; the
    /// first entry for a key wins.
    /// </summary>
    private Dictionary<string, PlayerCombatData> mDataDict;

    public HdPlayerCombatDataManager()
    {
        mDataDict = new Dictionary<string, PlayerCombatData>();
    }
    public void LoadData()
    {
        mDataDict.Clear();
        var players = Main.Instance.playerProfile.AllPlayers;
        // Tracks styles already requested in this call, so several players sharing a fight style
        // cause only one load request.
        List<string> fightStyles = new List<string>();
        foreach (var item in players)
        {
            string fightStyle = item.HeroData.FightStyle.ToString();
            if(!fightStyles.Contains(fightStyle))
            {
                string path = string.Format("ConfigPlayerData/PlayerFightStyles/PlayerStyle_{0}.xml", fightStyle);
                BundleManager.Instance.LoadTextAsync(GameUtils.getConfigPath(path), OnDataLoaded, BundleJob.AssetType.Config);
                fightStyles.Add(fightStyle);
            }
        }
    }
    public void AddPlayerData(string playerStyle)
    {
        // Only checks entries that have finished loading, so a style whose load is still pending
        // can be requested again; ParseObjects keeps the first result.
        if (mDataDict.ContainsKey(playerStyle) == false)
        {
            string path = string.Format("ConfigPlayerData/PlayerFightStyles/PlayerStyle_{0}.xml", playerStyle);
            BundleManager.Instance.LoadTextAsync(GameUtils.getConfigPath(path), OnDataLoaded, BundleJob.AssetType.Config);
        }
    }
    public void OnDataLoaded(System.Object assetData, string assetPath, string assetID)
    {
        var textAsset = assetData as TextAsset;
        HdXmlReader reader = new HdXmlReader(textAsset, assetPath);
        XmlDocument doc = reader.GetDoc();
        ParseObjects(doc["style"]);
    }
    public void Clear()
    {
        foreach (var item in mDataDict)
        {
            var data = item.Value;
            data.Destroy();
        }
        mDataDict.Clear();
    }
    //-------------------------------------------------------------------------------------------------------------
    public PlayerCombatData GetDataById(string style)
    {
        PlayerCombatData data;
        if(mDataDict.TryGetValue(style, out data) == false)
        {
            return null;
        }
        return data;
    }
    //-----------------------------------------------------------------------------------
    private void ParseObjects(XmlNode node)
    {
        PlayerCombatData data = new PlayerCombatData(node);
        if(mDataDict.ContainsKey(data.Style) == false)
        {
            mDataDict.Add(data.Style, data);
        }
    }
    public List<PlayerCombatData> DataList
    {
        // Builds a new list on each call, so callers can change it without touching the cache.
        get { return new List<PlayerCombatData>(mDataDict.Values); }
    }
    public List<string> FightStyleNames
    {
        get { return mDataDict.Keys.ToList(); }
    }
}
