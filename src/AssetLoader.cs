/*
 * Loads asset bundles once per bundle name and serves assets from them, tracking users through
 * BundleHandle references. LoadBundle either reuses a cached BundleData or starts a coroutine that
 * fetches the file through CacheManager, opens it and stores it. Assets then come from LoadAsset,
 * LoadAllObjectsInBundle or the coroutine-based LoadAssetFromBundle, and each of these needs the
 * bundle to be loaded already. RemoveUnusedBundles drops bundles with no references, and
 * UnLoadBundles drops all of them. A single instance lives on a persistent GameObject created the
 * first time Instance is read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class AssetLoader : MonoBehaviour
{
    #region FIELDS

    private Dictionary<string, BundleData> mAssetBundleDataByBundleName = new Dictionary<string, BundleData>();
    /// <summary>
    /// Download keys of bundles whose coroutine is in progress, so a second request for the same
    /// key waits instead of loading it twice.
    /// </summary>
    private List<string> mBundleKeysBeingLoaded = new List<string>();

    private static AssetLoader sInstance = null;
    private static GameObject sContainerObject = null;

    /// <summary>
    /// Maps a file extension, dot included, to the type requested from the bundle; lookups are
    /// case-sensitive, so ".FBX" is not matched.
    /// </summary>
    private static readonly Dictionary<string, System.Type> sExtentionToTypeDictionary;

    #endregion

    #region PUBLIC METHODS

    static AssetLoader() 
    {
        sExtentionToTypeDictionary = new Dictionary<string, System.Type>();
        sExtentionToTypeDictionary.Add(".mat", typeof(Material));
        sExtentionToTypeDictionary.Add(".tif", typeof(Texture2D));
        sExtentionToTypeDictionary.Add(".tga", typeof(Texture2D));
        sExtentionToTypeDictionary.Add(".png", typeof(Texture2D));
        sExtentionToTypeDictionary.Add(".exr", typeof(Texture2D));
        sExtentionToTypeDictionary.Add(".fbx", typeof(GameObject));
        sExtentionToTypeDictionary.Add(".prefab", typeof(GameObject));
    }

    private void OnDestroy()
    {
        // Only the current instance clears the statics, so the next read of Instance builds a new
        // container and component.
        if (sInstance == this)
        {
            sInstance = null;
            sContainerObject = null;
        }
    }

    public Object[] LoadAllObjectsInBundle(string bundleName, BundleHandle bundleHandle)
    {
        BundleData data = GetBundleData(bundleName);
        if (data == null)
        {
            return null;
        }
        Object[] assetArray = data.LoadAll(bundleHandle);

        return assetArray;
    }

    public Object LoadAsset(string assetPath, string bundleName, BundleHandle bundleHandle)
    {
        BundleData data = GetBundleData(bundleName);
        if (data == null)
        {
            return null;
        }
        System.Type assetType = GetAssetType(assetPath);
        Object asset = data.Load(assetPath, assetType, bundleHandle);

        return asset;
    }

    public void LoadBundle(string bundleName, string bundlePath, System.Action onComplete, BundleHandle bundleHandle, bool bundleCompressed)
    {
        BundleData data = null;
        if (mAssetBundleDataByBundleName.TryGetValue(bundleName, out data))
        {
            // The bundle is already loaded, so the handle takes a reference and onComplete runs
            // before this method returns.
            bundleHandle.AddRef(data);

            onComplete();
        }
        else
        {
            // The download key is the server bundle folder and bundlePath joined by a slash. The
            // coroutine deduplicates on this key, while the cache is keyed by bundleName.
            string bundleKey = string.Format("{0}/{1}", HdBundleConfigData.ServerBundleFolder, bundlePath);
            StartCoroutine(LoadBundleCo(bundleName, bundleKey, onComplete, bundleHandle, bundleCompressed));
        }
    }

    public void LoadAssetFromBundle(string assetPath, string bundleName, System.Action<Object> onComplete, BundleHandle bundleHandle)
    {
        BundleData data = null;
        if (!mAssetBundleDataByBundleName.TryGetValue(bundleName, out data))
        {
            // The bundle must have been loaded with LoadBundle first; otherwise onComplete
            // receives null synchronously.
            onComplete(null);
            return;
        }

        StartCoroutine(InternalLoadAssetAsync(assetPath, data, onComplete, bundleHandle));
    }

    public void UnLoadBundles(bool force = false)
    {
        // Keys are copied first because entries are removed inside the loop. Every bundle is
        // dropped whatever its reference count, and force chooses between releasing all assets or
        // only unused ones.
        foreach (string bundleName in new List<string>(mAssetBundleDataByBundleName.Keys))
        {
            if (force)
            {
                mAssetBundleDataByBundleName[bundleName].ReleaseAllAssets();

            }
            else
            {
                mAssetBundleDataByBundleName[bundleName].ReleaseUnusedAssets();
            }
            mAssetBundleDataByBundleName.Remove(bundleName);
        }
    }

    public void RemoveUnusedBundles()
    {
        // ToList builds the key list before the loop removes entries.
        var keys = mAssetBundleDataByBundleName
            .AsEnumerable()
            .Where(x => x.Value.RefCount == 0)
            .Select(x => x.Key)
            .ToList();

        foreach (string bundleName in keys)
        {
            mAssetBundleDataByBundleName[bundleName].ReleaseUnusedAssets();
            mAssetBundleDataByBundleName.Remove(bundleName);
        }
    }
    #endregion

    #region PRIVATE METHODS

    private BundleData GetBundleData(string bundleName)
    {
        BundleData bundle = null;
        if (mAssetBundleDataByBundleName.TryGetValue(bundleName, out bundle))
        {
            return bundle;
        }

        return null;
    }

    private System.Type GetAssetType(string assetPath)
    {
        System.Type assetType = null;

        string extention = Path.GetExtension(assetPath);
        // Path.GetExtension keeps the dot, so "chars/hero.fbx" gives ".fbx" and maps to
        // GameObject; a missing or unknown extension falls back to Object.
        if (!sExtentionToTypeDictionary.TryGetValue(extention, out assetType))
        {
            return typeof(Object);
        }

        return assetType;
    }

    private IEnumerator LoadBundleCo(string bundleName, string bundleKey, System.Action onComplete, BundleHandle bundleHandle, bool compressed)
    {
        while (mBundleKeysBeingLoaded.Contains(bundleKey))
        {
            yield return null;
        }

        if (mAssetBundleDataByBundleName.ContainsKey(bundleName))
        {
            // the bundle was loaded by another GameObject while we were waiting.
            bundleHandle.AddRef(mAssetBundleDataByBundleName[bundleName]);
            onComplete();
            yield break;
        }

        // The key is marked before the download yields, so concurrent callers for the same key
        // wait in the loop above.
        mBundleKeysBeingLoaded.Add(bundleKey);

        Singleton<CacheManager>.Instance.LoadFileAsync(bundleKey, null, false, false);

        // Polls once per frame until CacheManager lists the file in its local manifest, and only
        // then reads its local path.
        while (!Singleton<CacheManager>.Instance.IsFilePresentInLocalManifest(bundleKey))
        {
            yield return null;
        }

        string bundlePath = Singleton<CacheManager>.Instance.GetDownloadedFilePath(bundleKey);

        AssetBundle bundle = null;
        string url;
        if (compressed)
        {
            url = string.Format("file://{0}", bundlePath);
            WWW wwwBundle = new WWW(url);
            yield return wwwBundle;
            bundle = wwwBundle.assetBundle;
            wwwBundle.Dispose();
        }
        else
        {
            url = bundlePath;
            bundle = AssetBundle.CreateFromFile(url);
        }
        BundleData bundleData = new BundleData(bundle, bundleName);
        bundleHandle.AddRef(bundleData);
        mAssetBundleDataByBundleName.Add(bundleName, bundleData);

        // allow others to load the same asset even if it was being loaded by this coroutine.
        mBundleKeysBeingLoaded.Remove(bundleKey);

        onComplete();
    }

    private IEnumerator InternalLoadAssetAsync(string assetPath, BundleData bundleData, System.Action<Object> onComplete, BundleHandle bundleHandle)
    {
        Object loadedObject = null;

        System.Type assetType = GetAssetType(assetPath);

        // onComplete runs once the yielded request finishes, and it receives request.asset.
        AssetBundleRequest request = bundleData.LoadAsync(assetPath, assetType, bundleHandle);
        yield return request;
        loadedObject = request.asset;

        onComplete(loadedObject);
    }
    #endregion


    public static AssetLoader Instance
    {
        get
        {
            // Creates the persistent container on first use; if only the component was lost, the
            // existing container is reused.
            if (sInstance == null)
            {
                if (sContainerObject == null)
                {
                    sContainerObject = new GameObject("AssetLoader");
                    GameObject.DontDestroyOnLoad(sContainerObject);
                }

                sInstance = sContainerObject.AddComponent<AssetLoader>();
            }

            return sInstance;
        }
    }

    public void DebugPrint()
    {
        List<BundleData> bundles = new List<BundleData>(mAssetBundleDataByBundleName.Values);
        // Sorted by name ignoring case, then printed with indices starting at 1.
        bundles.Sort((BundleData p1, BundleData p2) =>
        {
            return string.Compare(p1.Name, p2.Name, true);
        });
        int index = 0;
        foreach (BundleData data in bundles)
        {
            data.DebugPrint(++index);
        }
    }
}
