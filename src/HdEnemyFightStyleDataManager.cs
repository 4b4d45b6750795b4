/*
 * Loads fight style XML files on demand and caches the parsed styles under "Minion_{name}".
 * Callers pass a list of enemies or one enemy, plus a callback. Files not yet cached or pending
 * are requested and their keys held in mLoadingList, and each file that arrives is parsed, cached
 * and removed from that list. When the list empties, the stored callback runs once; if nothing
 * needed loading, it runs at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;


public class HdEnemyFightStyleDataManager
{

    Dictionary<string, EnemyFightStyleData> mDataDict = new Dictionary<string, EnemyFightStyleData>();
    Action mLoadedCallbackExternal;
    List<string> mLoadingList = new List<string>();

    public HdEnemyFightStyleDataManager()
    {

    }

    /// <summary>
    /// Deduplicates by fight style, so ten enemies sharing one style request one file.
    /// </summary>
    public void LoadFightStylesForEnemies(List<HdEnemyDataManager.Entry> enemies, Action OnLoadedCallback)
    {
        mLoadingList.Clear();
        foreach (HdEnemyDataManager.Entry enemyEntry in enemies)
        {
            string configFileName = string.Format("Minion_{0}", enemyEntry.FightStyle);

            if (!mDataDict.ContainsKey(configFileName) && !mLoadingList.Contains(configFileName))
            {
                string configFilePath = string.Format("ConfigEnemyData/EnemyFightStyles/{0}.xml", configFileName);
                BundleManager.Instance.LoadTextAsync(GameUtils.getConfigPath(configFilePath), OnDataLoaded, BundleJob.AssetType.Config);

                mLoadingList.Add(configFileName);
            }
        }

        if (mLoadingList.Count > 0)
        {
            // Kept for ParseObjects, which calls it after the last pending file arrives; a
            // callback still pending from an earlier call is replaced.
            mLoadedCallbackExternal = OnLoadedCallback;
        }
        else
        {
            if (null != OnLoadedCallback)
            {
                OnLoadedCallback();
            }
        }
    }

    public void LoadFightStyle(HdEnemyDataManager.Entry enemyEntry, Action OnLoadedCallback)
    {
        // This check uses "{Type}_{FightStyle}", while stored keys always begin with Minion_, so
        // it finds an entry only when Type is Minion; otherwise the file is requested again and
        // ParseObjects keeps the first cached copy.
        if (mDataDict.ContainsKey(string.Format("{0}_{1}", enemyEntry.Type, enemyEntry.FightStyle)))
        {
            OnLoadedCallback();
        }
        else
        {
            // Clearing drops any keys still pending from another call, so only this file's arrival
            // fires the callback.
            mLoadingList.Clear();
            string configFileName = string.Format("Minion_{0}", enemyEntry.FightStyle);

            string configFilePath = string.Format("ConfigEnemyData/EnemyFightStyles/{0}.xml", configFileName);
            BundleManager.Instance.LoadTextAsync(GameUtils.getConfigPath(configFilePath), OnDataLoaded, BundleJob.AssetType.Config);

            mLoadedCallbackExternal = OnLoadedCallback;

            mLoadingList.Add(configFileName);
        }
    }

    /// <summary>
    /// Lets each style release its own resources before the cache is emptied.
    /// </summary>
    public void Destroy()
    {
        foreach (KeyValuePair<string, EnemyFightStyleData> entry in mDataDict)
        {
            EnemyFightStyleData data = entry.Value;
            data.Destroy();
        }
        mDataDict.Clear();
    }


    /// <summary>
    /// Adds the same Minion_ prefix used when storing; null if that style has not loaded.
    /// </summary>
    public EnemyFightStyleData GetDataById(string style)
    {
        string key = string.Format("Minion_{0}", style);

        EnemyFightStyleData data = null;
        if (!mDataDict.TryGetValue(key, out data))
        {
            return null;
        }

        return data;
    }

    public List<EnemyFightStyleData> DataList
    {
        get
        {
            List<EnemyFightStyleData> list = new List<EnemyFightStyleData>(mDataDict.Values);
            return list;
        }
    }

    public List<string> FightStyleNames
    {
        get
        {
            List<string> keyList = new List<string>(mDataDict.Keys);
            return keyList;
        }
    }

    private void OnDataLoaded(object assetData, string assetPath, string assetID)
    {
        TextAsset asset = assetData as TextAsset;
        HdXmlReader reader = new HdXmlReader(asset, assetPath);

        XmlDocument document = reader.GetDoc();
        ParseObjects(document["style"]);
    }

    //"style" node
    private void ParseObjects(XmlNode node)
    {
        // The key comes from the file's name node, not from the requested file name, so the name
        // must equal the requested FightStyle or that key stays pending and the callback never
        // fires.
        string name = HdXmlUtils.GetString(node, "name", string.Empty);

        EnemyFightStyleData data = new EnemyFightStyleData(node);

        string key = string.Format("Minion_{0}", name);

        if (!mDataDict.ContainsKey(key))
        {
            mDataDict.Add(key, data);
        }
        mLoadingList.Remove(key);
        if (mLoadingList.Count == 0 && null != mLoadedCallbackExternal)
        {
            // Cleared before the call so the callback can start another load and set a new
            // callback without having it wiped.
            Action myCallback = mLoadedCallbackExternal;
            mLoadedCallbackExternal = null;
            myCallback();
        }
    }
}
