/*
 * Loads enemy definitions and, for a requested list of enemies, chains asynchronous XML loads that
 * build attack, interpolation, combo, stats and per-enemy data, then hands each caller a copy.
 * OnDataLoaded fills the id table that LoadEnemiesAsync reads. LoadEnemiesAsync resets the per-run
 * caches, queues one LoadEnemyData per enemy and starts the stamina-sets load, which loads enemy
 * stats, which starts the queue. Each queued entry goes through attack data, interpolation, combo
 * and enemy file in that order, each callback triggering the next, and the head of mLoadingList is
 * the entry being worked on. mLoadedFilePaths lets entries that share files skip the load and run
 * the next step at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Linq;

/// <summary>
/// One instance holds every cache below, so all callers see the same loaded data.
/// </summary>
public class HdEnemyDataManager : Singleton<HdEnemyDataManager>
{
    /// <summary>
    /// Receives a copy of the loaded EnemyData and the userData stored at queue time; from
    /// LoadEnemiesAsync that is the boxed index of the enemy in the requested list.
    /// </summary>
    public delegate void LoadEnemyDelegate(EnemyData enemyData, object userData);

    /// <summary>
    /// Summary row for one enemy from the enemies list; FilePath is relative to ConfigEnemies, and
    /// FightStyle selects the fight style whose AttackDataType picks the attack files in
    /// SetEnemyLoadDelegate.
    /// </summary>
    public class Entry
    {
        public Entry(string id, string filePath, string nameTextId, string rank, string fightStyle, string type, float score, string imagePath)
        {
            mId = id;
            mFilePath = filePath;
            mNameTextId = nameTextId;
            mRank = rank;
            mFightStyle = fightStyle;
            mScore = score;
            mType = type;
            mImagePath = imagePath;
            // Trait is not read from the XML; every entry gets Melee.
            mTrait = CombatEnums.Trait.Melee;
        }

        public string Id { get { return mId; } }
        public string FilePath { get { return mFilePath; } }
        public string ImagePath { get { return mImagePath; } }
        public string NameTextId { get { return mNameTextId; } }
        public string Rank { get { return mRank; } }
        public string FightStyle { get { return mFightStyle; } }
        public string Type { get { return mType; } }
        public float Score { get { return mScore; } }
        public CombatEnums.Trait Trait { get { return mTrait; } }

        string mId;
        string mNameTextId;
        string mFilePath;
        string mRank;
        string mFightStyle;
        string mType;
        float mScore;
        string mImagePath;
        CombatEnums.Trait mTrait;
    }

    /// <summary>
    /// Keyed by enemy id, filled by OnDataLoaded and not touched by ClearData, so it survives
    /// between LoadEnemiesAsync calls.
    /// </summary>
    Dictionary<string, Entry> mDataDict = new Dictionary<string, Entry>();
    /// <summary>
    /// Queue of pending enemy loads; index 0 is the one whose files are loading, and it is removed
    /// once its delegate has run.
    /// </summary>
    List<LoadEnemyData> mLoadingList = new List<LoadEnemyData>();
    /// <summary>
    /// Parsed enemy files keyed by the hash of their full asset path, so entries that use the same
    /// file share one parsed object.
    /// </summary>
    Dictionary<uint, EnemyData> mEnemyDataDict;
    /// <summary>
    /// Keys here and in the two dictionaries below are "{type}_{ObjectId}", with type read from the
    /// file's own type node; type "Close" and ObjectId "A1" give "Close_A1".
    /// </summary>
    Dictionary<string, EnemyComboData> mAttackComboDict;
    Dictionary<string, EnemyAttackInterpolatorData> mAttackInterpolatorDict;
    Dictionary<string, EnemyAttackData> mAttackDataDict;
    /// <summary>
    /// Every path requested during the current run, recorded when the request is made; checked
    /// before each load so a shared file is read once.
    /// </summary>
    List<string> mLoadedFilePaths;
    EnemyStaminaStatSets mEnemyStaminaStatSets;
    Dictionary<string, EnemyStatsData> mEnemyStats;

    public HdEnemyDataManager()
    {
        mLoadedFilePaths = new List<string>();
        mAttackComboDict = new Dictionary<string, EnemyComboData>();
        mAttackDataDict = new Dictionary<string, EnemyAttackData>();
        mAttackInterpolatorDict = new Dictionary<string, EnemyAttackInterpolatorData>();
        mEnemyDataDict = new Dictionary<uint, EnemyData>();
        mEnemyStats = new Dictionary<string, EnemyStatsData>();
    }

    /// <summary>
    /// Parses the master enemies list into mDataDict; LoadEnemiesAsync looks its ids up here, so
    /// this must run first.
    /// </summary>
    public void OnDataLoaded(object assetData, string assetPath, string assetID)
    {
        TextAsset asset = assetData as TextAsset;
        HdXmlReader reader = new HdXmlReader(asset, assetPath);

        XmlDocument document = reader.GetDoc();
        ParseObjects(document["enemies"]);
    }

    /// <summary>
    /// Last link of the setup chain started by LoadEnemiesAsync: stats are parsed, then the
    /// per-enemy queue begins.
    /// </summary>
    public void OnStatsLoaded(object assetData, string assetPath, string assetID)
    {
        TextAsset asset = assetData as TextAsset;
        HdXmlReader reader = new HdXmlReader(asset, assetPath);

        XmlDocument document = reader.GetDoc();
        ParseStats(document["enemies"]);

        // Needs at least one queued entry, because StartLoadingEnemies reads index 0.
        StartLoadingEnemies();
    }

    /// <summary>
    /// Empties only the id table; the caches that ClearData resets are kept.
    /// </summary>
    public void Clear()
    {
        mDataDict.Clear();
    }

    /// <summary>
    /// Returns null when the id has no stats.
    /// </summary>
    public EnemyStatsData GetEnemyStatsById(string id)
    {
        EnemyStatsData data = null;
        mEnemyStats.TryGetValue(id, out data);
        return data;
    }


    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public Entry GetEntry(string id)
    {
        Entry entry = null;

        if (!mDataDict.TryGetValue(id, out entry))
        {
            return null;
        }

        return entry;
    }

    /// <summary>
    /// Uses the same "{fightStyle}_{id}" key the combo parser builds; null when absent.
    /// </summary>
    public EnemyComboData GetComboDataById(string fightStyle, string id)
    {
        string key = string.Format("{0}_{1}", fightStyle, id);
        EnemyComboData comboData = null;

        if (!mAttackComboDict.TryGetValue(key, out comboData))
        {
            return null;
        }

        return comboData;
    }

    public EnemyAttackData GetAttackDataById(string fightStyle, string id)
    {
        string key = string.Format("{0}_{1}", fightStyle, id);
        EnemyAttackData attackData = null;
        if (!mAttackDataDict.TryGetValue(key, out attackData))
        {
            return null;
        }

        return attackData;
    }

    /// <summary>
    /// Selection is a substring match on the whole key, so fightStyle "Close" selects any key
    /// containing Close in either part; order follows dictionary enumeration.
    /// </summary>
    public EnemyComboData[] GetComboDataByFightStyle(string fightStyle)
    {

        return mAttackComboDict.AsEnumerable().Where(x => x.Key.Contains(fightStyle)).Select(x => x.Value).ToArray();

    }

    /// <summary>
    /// Same substring selection, then drops combos whose ObjectId contains Counter;
    /// GetCounterAttackDataListByFightStyle returns exactly the dropped ones.
    /// </summary>
    public List<EnemyComboData> GetAttackComboDataListByFightStyle(string fightStyle)
    {
        List<EnemyComboData> listComboData = new List<EnemyComboData>();
        listComboData = mAttackComboDict.AsEnumerable().Where(x => x.Key.Contains(fightStyle)).Select(x => x.Value).ToList();

        List<EnemyComboData> listExcludeCounterData = new List<EnemyComboData>();
        foreach (var data in listComboData)
        {
            if (!data.ObjectId.Contains("Counter"))
                listExcludeCounterData.Add(data);
        }
        return listExcludeCounterData;
    }

    public List<EnemyComboData> GetCounterAttackDataListByFightStyle(string fightStyle)
    {
        List<EnemyComboData> listComboData = new List<EnemyComboData>();
        listComboData = mAttackComboDict.AsEnumerable().Where(x => x.Key.Contains(fightStyle)).Select(x => x.Value).ToList();

        List<EnemyComboData> listAllCounterData = new List<EnemyComboData>();
        foreach (var data in listComboData)
        {
            if (data.ObjectId.Contains("Counter"))
                listAllCounterData.Add(data);
        }
        return listAllCounterData;
    }

    public EnemyAttackInterpolatorData GetInterpolatorDataById(string fightStyle, string id)
    {
        string key = string.Format("{0}_{1}", fightStyle, id);
        EnemyAttackInterpolatorData interpolatorData = null;

        if (!mAttackInterpolatorDict.TryGetValue(key, out interpolatorData))
        {
            return null;
        }

        return interpolatorData;
    }

    /// <summary>
    /// Resets the per-run caches and the loaded-path record so the next run re-reads every file;
    /// mDataDict and mLoadingList are left as they are.
    /// </summary>
    void ClearData()
    {
        mLoadedFilePaths.Clear();
        mAttackComboDict.Clear();
        mAttackDataDict.Clear();
        mAttackInterpolatorDict.Clear();
        mEnemyDataDict.Clear();
        mEnemyStats.Clear();
    }

    /// <summary>
    /// Every id must exist in mDataDict and its fight style must already be loaded in the current
    /// game mode's fight style manager, since SetEnemyLoadDelegate reads both without checks.
    /// </summary>
    public void LoadEnemiesAsync(List<string> enemyList, LoadEnemyDelegate del)
    {
        ClearData();

        int i = 0;
        foreach (string enemy in enemyList)
        {
            // Queued in list order; i becomes userData, so the delegate for enemyList[2] receives
            // 2.
            SetEnemyLoadDelegate(enemy, del, i++);
        }

        // Starts the setup chain: stamina sets, then OnEnemyStaminaStatsLoaded loads stats, then
        // OnStatsLoaded starts the queue.
        BundleManager.Instance.LoadTextAsync(GameUtils.getConfigPath("ConfigEnemyData/EnemyStaminaStatSets.xml"), OnEnemyStaminaStatsLoaded,
                BundleJob.AssetType.Config);
    }

    /// <summary>
    /// Null until the first stamina file has loaded.
    /// </summary>
    public EnemyStaminaStatSets StaminaStatSets
    {
        get
        {
            return mEnemyStaminaStatSets;
        }
    }

    public void OnEnemyStaminaStatsLoaded(object assetData, string assetPath, string assetID)
    {
        TextAsset asset = assetData as TextAsset;
        HdXmlReader reader = new HdXmlReader(asset, assetPath);

        XmlDocument document = reader.GetDoc();
        mEnemyStaminaStatSets = new EnemyStaminaStatSets(document["stamina_sets"]);

        BundleManager.Instance.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/EnemyStats.xml"), OnStatsLoaded,
            BundleJob.AssetType.Config);
    }

    /// <summary>
    /// Works out all four file paths up front, so enemies whose fight styles share an
    /// AttackDataType share the attack, interpolation and combo files.
    /// </summary>
    void SetEnemyLoadDelegate(string id, LoadEnemyDelegate del, object userData)
    {
        Entry entry = GetEntry(id);
        
        string filePath = GameUtils.getConfigPath("ConfigEnemies/" + entry.FilePath);

        LoadEnemyData loadData = new LoadEnemyData();

        GameMode gameMode = Main.Instance.CurrentGameMode;
        EnemyFightStyleData fightStyleData = gameMode.EnemyFightStyleDataManager.GetDataById(entry.FightStyle);

        loadData.mDelegate = del;
        loadData.mUserData = userData;
        loadData.mFilePath = filePath;
        // With AttackDataType X the three paths end in EnemyAttackData_X.xml,
        // EnemyAttackInterpolation_X.xml and EnemyAttackCombo_X.xml.
        loadData.mAttackDataFilePath = GameUtils.getConfigPath(
                string.Format("ConfigEnemyData/EnemyAttack/EnemyAttackData_{0}.xml", fightStyleData.AttackDataType));
        loadData.mInterpolateDataFilePath = GameUtils.getConfigPath(
                string.Format("ConfigEnemyData/EnemyAttack/EnemyAttackInterpolation_{0}.xml", fightStyleData.AttackDataType));
        loadData.mComboDataFilePath = GameUtils.getConfigPath(
                string.Format("ConfigEnemyData/EnemyAttack/EnemyAttackCombo_{0}.xml", fightStyleData.AttackDataType));

        mLoadingList.Add(loadData);
    }

    /// <summary>
    /// Begins the four-step chain for the head entry; each step either requests its file or, if the
    /// path was already requested this run, calls its own handler with null data to move on.
    /// </summary>
    private void StartLoadingEnemies()
    {
        LoadEnemyData loadData = mLoadingList[0];

        // The path is recorded before the load finishes, so a later entry with the same path goes
        // straight to the next step instead of loading it twice.
        if (!mLoadedFilePaths.Contains(loadData.mAttackDataFilePath))
        {
            mLoadedFilePaths.Add(loadData.mAttackDataFilePath);
            BundleManager.Instance.LoadTextAsync(loadData.mAttackDataFilePath, OnEnemyAttackDataLoaded,
                BundleJob.AssetType.Config);
        }
        else
        {
            // already loaded, continue with the next step
            OnEnemyAttackDataLoaded(null, loadData.mAttackDataFilePath, string.Empty);
        }
    }


    /// <summary>
    /// A fresh list each call; changing it does not change mDataDict.
    /// </summary>
    public List<Entry> DataList
    {
        get
        {
            List<Entry> list = new List<Entry>(mDataDict.Values);
            return list;
        }
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated id, so each enemy id must appear once; children not
    /// named enemy are skipped.
    /// </summary>
    private void ParseObjects(XmlNode node)
    {
        for (XmlNode n = node.FirstChild; n != null; n = n.NextSibling)
        {
            if (n.Name == "enemy")
            {
                string id = HdXmlUtils.GetString(n, "id", null);
                string path = HdXmlUtils.GetString(n, "path", null);
                string nameTextId = HdXmlUtils.GetString(n, "name_id", null);
                string rank = HdXmlUtils.GetString(n, "rank", null);
                string fightStyle = HdXmlUtils.GetString(n, "fight_style", null);
                string type = HdXmlUtils.GetString(n, "type", null);
                float score = HdXmlUtils.GetFloat(n, "score", 0);
                // A missing icon gives an empty path, while missing text attributes give null.
                string enemyImagePath = HdXmlUtils.GetString(n, "enemy_hud_icon", string.Empty);

                Entry entry = new Entry(id, path, nameTextId, rank, fightStyle, type, score, enemyImagePath);
                mDataDict.Add(id, entry);
            }
        }
    }

    /// <summary>
    /// Stats are keyed by the Id that EnemyStatsData reads from the node; a repeated id throws.
    /// </summary>
    private void ParseStats(XmlNode node)
    {
        for (XmlNode n = node.FirstChild; n != null; n = n.NextSibling)
        {
            if (n.Name == "enemy")
            {
                EnemyStatsData entry = new EnemyStatsData(n);

                mEnemyStats.Add(entry.Id, entry);
            }
        }
    }

    /// <summary>
    /// Null assetData means this file was requested earlier in the run, so only the chain advance
    /// below runs.
    /// </summary>
    void OnEnemyAttackDataLoaded(object assetData, string assetPath, string assetID)
    {
        if (null != assetData)
        {
            TextAsset asset = assetData as TextAsset;
            HdXmlReader reader = new HdXmlReader(asset, assetPath);

            XmlDocument document = reader.GetDoc();
            XmlNode enemyAttackDatasNode = document["enemy_attack_data"];
            string fightStyle = enemyAttackDatasNode["type"].InnerXml; // Close or Ranged

            for (XmlNode node = enemyAttackDatasNode.FirstChild; node != null; node = node.NextSibling)
            {
                if (node.Name == "data")
                {
                    EnemyAttackData enemyAttackData = new EnemyAttackData(node);
                    string key = string.Format("{0}_{1}", fightStyle, enemyAttackData.ObjectId);
                    // Add throws if the same type and ObjectId appear twice, including across two
                    // files that declare the same type.
                    mAttackDataDict.Add(key, enemyAttackData);
                }
            }
        }

        LoadEnemyData loadData = mLoadingList[0];
        // Advances only when this callback is for the head entry's own attack file; the path
        // comparison ties an asynchronous result to the entry that asked for it.
        if (loadData.mAttackDataFilePath == assetPath)
        {
            if (!mLoadedFilePaths.Contains(loadData.mInterpolateDataFilePath))
            {
                mLoadedFilePaths.Add(loadData.mInterpolateDataFilePath);
                BundleManager.Instance.LoadTextAsync(loadData.mInterpolateDataFilePath, OnEnemyAttackInterpolatorDataLoaded,
                    BundleJob.AssetType.Config);
            }
            else
            {
                // already loaded, continue with the next step
                OnEnemyAttackInterpolatorDataLoaded(null, loadData.mInterpolateDataFilePath, string.Empty);
            }
        }
    }

    void OnEnemyAttackInterpolatorDataLoaded(object assetData, string assetPath, string assetID)
    {
        if (null != assetData)
        {
            TextAsset asset = assetData as TextAsset;
            HdXmlReader reader = new HdXmlReader(asset, assetPath);

            XmlDocument document = reader.GetDoc();
            XmlNode enemyAttackInterpolateDatasNode = document["enemy_attack_interpolate_data"];

            string fightStyle = enemyAttackInterpolateDatasNode["type"].InnerXml; // Close or Ranged

            for (XmlNode node = enemyAttackInterpolateDatasNode.FirstChild; node != null; node = node.NextSibling)
            {
                if (node.Name == "data")
                {
                    EnemyAttackInterpolatorData interpolatorData = new EnemyAttackInterpolatorData(node, fightStyle);
                    string key = string.Format("{0}_{1}", fightStyle, interpolatorData.ObjectId);
                    mAttackInterpolatorDict.Add(key, interpolatorData);
                }
            }
        }

        LoadEnemyData loadData = mLoadingList[0];
        // Same head-entry check as the attack step, here against the interpolation path.
        if (loadData.mInterpolateDataFilePath == assetPath)
        {
            if (!mLoadedFilePaths.Contains(loadData.mComboDataFilePath))
            {
                mLoadedFilePaths.Add(loadData.mComboDataFilePath);
                BundleManager.Instance.LoadTextAsync(loadData.mComboDataFilePath, OnEnemyAttackComboDataLoaded,
                    BundleJob.AssetType.Config);
            }
            else
            {
                // already loaded, continue with the next step
                OnEnemyAttackComboDataLoaded(null, loadData.mComboDataFilePath, string.Empty);
            }
        }
    }

    void OnEnemyAttackComboDataLoaded(object assetData, string assetPath, string assetID)
    {
        if (null != assetData)
        {
            TextAsset asset = assetData as TextAsset;
            HdXmlReader reader = new HdXmlReader(asset, assetPath);

            XmlDocument document = reader.GetDoc();
            XmlNode enemyAttackCombosNode = document["enemy_attack_combo_data"];

            string fightStyle = enemyAttackCombosNode["type"].InnerXml; // Close or Ranged

            for (XmlNode node = enemyAttackCombosNode.FirstChild;
                node != null;
                node = node.NextSibling)
            {
                if (node.Name == "data")
                {
                    EnemyComboData comboData = new EnemyComboData(node, fightStyle);
                    string key = string.Format("{0}_{1}", fightStyle, comboData.ObjectId);
                    mAttackComboDict.Add(key, comboData);
                }
            }

            Debug.Log("Loaded combo data " + assetPath);
        }

        LoadEnemyData loadData = mLoadingList[0];
        // Same head-entry check, against the combo path; passing it moves on to the enemy's own
        // file.
        if (loadData.mComboDataFilePath == assetPath)
        {
            // loads the in-depth enemy data files
            if (!mLoadedFilePaths.Contains(loadData.mFilePath))
            {
                mLoadedFilePaths.Add(loadData.mFilePath);
                BundleManager.Instance.LoadTextAsync(loadData.mFilePath, OnEnemyLoaded,
                    BundleJob.AssetType.Config);
            }
            else
            {
                // already loaded, continue with the next step
                OnEnemyLoaded(null, loadData.mFilePath, string.Empty);
            }
        }
    }

    /// <summary>
    /// Final step: stores the parsed enemy under the hash of its path, delivers a copy to the head
    /// entry's delegate, dequeues that entry and starts the next.
    /// </summary>
    void OnEnemyLoaded(object assetData, string assetPath, string assetID)
    {   
        uint hashedEnemyPath = HdUtils.GetHash(assetPath);

        if (null != assetData)
        {
            TextAsset asset = assetData as TextAsset;
            HdXmlReader reader = new HdXmlReader(asset, assetPath);

            XmlDocument document = reader.GetDoc();
            // create enemy data
            XmlNode enemyData = document["enemy_data"];

            EnemyData data = new EnemyData(enemyData, assetPath);
            // If the path hash is already present, the earlier object is kept.
            if (!mEnemyDataDict.ContainsKey(hashedEnemyPath))
            {
                mEnemyDataDict.Add(hashedEnemyPath, data);

            }
        }
        else
        {
            // Null data here means this enemy file was requested earlier in the run, which happens
            // when the same enemy appears more than once in the list.
            Debug.Log(" Same enemies in one battle ");
        }

        LoadEnemyData loadData = mLoadingList[0];
        // calls the Delegate assuming that there is the EnemyData obj in the dict
        if (loadData.mFilePath == assetPath)
        {
            // The lookup relies on the parse above or on an earlier entry for the same path having
            // stored it; each caller gets its own ShallowCopy rather than the cached instance.
            loadData.RunEvent(mEnemyDataDict[hashedEnemyPath].ShallowCopy);
            mLoadingList.RemoveAt(0);
        }

        if (mLoadingList.Count > 0)
        {
            // When later entries' files were all requested already, the whole chain runs
            // synchronously and this call recurses once per such entry.
            StartLoadingEnemies();
        }

    }

    /// <summary>
    /// One queued request: the four config paths to load in order, and the delegate with its
    /// userData to call when done.
    /// </summary>
    class LoadEnemyData
    {
        public string mFilePath;
        public string mAttackDataFilePath;
        public string mInterpolateDataFilePath;
        public string mComboDataFilePath;
        public LoadEnemyDelegate mDelegate;
        public object mUserData;

        public LoadEnemyData()
        {
        }

        public void RunEvent(EnemyData enemyData)
        {
            mDelegate(enemyData, mUserData);
        }
    }
}
