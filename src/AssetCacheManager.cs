/*
 * Caches loaded GameObjects by string key and records which cached keys have been handed back as
 * unused. Objects handed back through AddToUnusedAssets are parked inactive under a container that
 * persists across scenes. CheckAndRemoveLastUnUsedItem evicts one parked entry once more than
 * eight keys are recorded. ClearUnUsedAssets destroys every recorded entry that no player's visual
 * data still refers to.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssetCacheManager : Singleton<AssetCacheManager> {

    private Dictionary <string , GameObject> mDictionary;

    private GameObject mContainer;

    /// <summary>
    /// Keys recorded by AddToUnusedAssets in the order they were returned; index 0 is the earliest,
    /// and CheckAndRemoveLastUnUsedItem scans from there.
    /// </summary>
    private List<string> mUnUsedKeyStack;

    private int mMaxCacheCount;

	public AssetCacheManager ()
    {
        mDictionary = new Dictionary<string, GameObject>();
        mUnUsedKeyStack = new List<string>();

        if (mContainer == null)
        {
            mContainer = new GameObject("AssetCacheContainer");
            // Kept across scene loads, so objects parked under it stay cached between scenes.
            GameObject.DontDestroyOnLoad(mContainer);
            Utils.ResetXform(mContainer.transform);        
        }

        mMaxCacheCount = 8;
	}
	
	public void Update (float deltaTime) {
	}

    public void Add(string key , GameObject obj){

        // A key already present keeps its first object, and the new one is not stored.
        if (!mDictionary.ContainsKey(key)) 
        {
            mDictionary.Add(key, obj);     
        }
    }

    public void ClearUnUsedAssets()
    {
        foreach (string path in mUnUsedKeyStack)
        {
            PlayerInfoData[] allPlayers = Main.Instance.playerProfile.PlayerManager.AllPlayers;

            bool IsFound = false;

            foreach (PlayerInfoData playerData in allPlayers)
            {
                // The .fbx extension is stripped before each player is asked, so a key such as
                // "hero.fbx" is checked as "hero"; a match from any one player keeps the entry.
                IsFound |= playerData.IsPathInVisualData(path.Replace(".fbx", string.Empty));
            }

            if(!IsFound && mDictionary.ContainsKey(path))
            {
                GameObject.Destroy(mDictionary[path]);
                mDictionary.Remove(path);
            }
        }
        // The list is emptied even of keys kept because a player still uses them; those objects
        // stay cached but are no longer recorded as unused.
        mUnUsedKeyStack.Clear();
        Singleton<ResourceManager>.Instance.ClearAll();
    }

    public void AddToUnusedAssets(GameObject obj)
    {
        string keyName = string.Empty;
        // The key is found by scanning values. An object that is not in the cache is still parked
        // below, but no key is recorded for it.
        foreach (KeyValuePair<string, GameObject> pair in mDictionary)
        {
            if (pair.Value == obj)
            {
                keyName = pair.Key;
                break;
            }
        }
        if (keyName != string.Empty)
        {
            mUnUsedKeyStack.Add(keyName);
        }

        obj.transform.parent = mContainer.transform;
        Utils.ResetXform(obj.transform);
        obj.SetActive(false);
    }

    public void RemoveAsset(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        foreach (KeyValuePair<string, GameObject> pair in mDictionary)
        {
            // Returning right after Remove keeps the enumerator from advancing over the changed
            // dictionary.
            if (pair.Value == obj)
            {
                mDictionary.Remove(pair.Key);
                Utils.SafeDestroy(obj);
                return;
            }
        }
    }

    public bool ContainesKey(string fileKey)
    {
        return mDictionary.ContainsKey(fileKey);
    }

    public GameObject GetObjectById(string fileKey)
    {
        GameObject go = null;

        bool isFound = mDictionary.TryGetValue(fileKey, out go);

        if (!isFound)
        {
            return null;
        }
        return go;
    }

    public void RemoveFromUnUsedStack(string fileKey)
    {
        mUnUsedKeyStack.Remove(fileKey);
    }

    public void LogDetails()
    {
        Debug.Log("================== Total Assets ================== ");
        
        foreach(KeyValuePair<string ,GameObject> keyValue in mDictionary){

            Debug.Log(keyValue.Key + "   : " + keyValue.Value.name);
        }
        Debug.Log("================== Unused Assets ================== ");

        foreach (string keyValue in mUnUsedKeyStack)
        {
            Debug.Log(keyValue);
        }

        Debug.Log("==================================================== ");
    }

    public void CheckAndRemoveLastUnUsedItem()
    {
        // With the limit of eight, nothing happens until nine keys are recorded.
        if (mUnUsedKeyStack.Count <= mMaxCacheCount)
        {
            return;
        }

        int removableIndex = -1;

        PlayerInfoData selectedPlayer = Main.Instance.playerProfile.PlayerManager.PlayerSelectedInMenu;

        for (int i = 0; i < mUnUsedKeyStack.Count; i++)
        {
            string namePath = mUnUsedKeyStack[i];

            // Only the player selected in the menu is checked here, whereas ClearUnUsedAssets
            // checks all players.
            if (!selectedPlayer.IsPathInVisualData(namePath.Replace(".fbx", string.Empty)))
            {
                removableIndex = i;
                break;                  
            }
        }

        // At most one entry is evicted per call; if the selected player uses every recorded key,
        // nothing is removed.
        if (removableIndex != -1)
        {
            string key = mUnUsedKeyStack[removableIndex];

            if (mDictionary.ContainsKey(key))
            {
                GameObject.Destroy(mDictionary[key]);
            }
            mDictionary.Remove(key);
            mUnUsedKeyStack.RemoveAt(removableIndex);
            Resources.UnloadUnusedAssets();

            Debug.Log("Removed ::::: "  +key);
        }
        else
        {
            Debug.Log(" All items are equipped by the players");
        }
    }

    public int Count
    {
        get
        {
            return mDictionary.Count;
        }
    }
}
