/// <summary>
/// Holds three small helpers. EditorOnly switches its own GameObject off in Awake, so any object
/// carrying it is hidden as soon as it wakes at runtime. HdIntDict wraps a string-keyed dictionary
/// and turns each int key into its decimal string before every lookup. HdResources wraps Resources
/// loading: it reads the native used-memory figure before and after a load and hands the difference
/// to LogMemoryCost, and its Instantiate and GetComponent helpers all go through Load.
/// </summary>
public class EditorOnly : UnityEngine.MonoBehaviour
{
    // MonoBehaviour Methods
    //
    private void Awake()
    {
        gameObject.SetActive(false);
    }
}

public class HdIntDict<T> // Dictionary with integer keys
{
    // Constructer/Destructor
    //
    public HdIntDict()
    {
        // Keys are stored as their decimal strings, so key 42 lives under "42", and internalDict
        // exposes those string keys to callers.
        mDict = new System.Collections.Generic.Dictionary<string, T>();
    }

    public void Add(int key, T value)
    {
        // Dictionary.Add throws if the key is already present; use the indexer setter to
        // overwrite.
        mDict.Add(key.ToString(), value);
    }

    public void Remove(int key)
    {
        mDict.Remove(key.ToString());
    }

    public bool ContainsKey(int key)
    {
        return mDict.ContainsKey(key.ToString());
    }

    public bool TryGetValue(int key, out T value)
    {
        return mDict.TryGetValue(key.ToString(), out value);
    }

    public void Clear()
    {
        mDict.Clear();
    }

    public T this[int key]
    {
        // The getter throws KeyNotFoundException for an absent key, while the setter adds or
        // overwrites.
        get { return mDict[key.ToString()]; }
        set { mDict[key.ToString()] = value; }
    }

    public System.Collections.Generic.Dictionary<string, T> internalDict
    {
        get { return mDict; }
    }

    public int Count
    {
        get { return mDict.Count; }
    }

    private System.Collections.Generic.Dictionary<string, T> mDict;
}

public static class HdResources
{
    // Helper
    //
    private static void LogMemoryCost(int costInBytes, string resourcePath)
    {
        if (costInBytes == 0)
        {
            return;
        }

        // Converts bytes to megabytes, so 3,145,728 bytes gives 3.0.
        float costInMb = costInBytes / (1024.0f * 1024.0f);
    }

    // Public API
    //
    public static UnityEngine.Object Load(string path, System.Type type = null)
    {
        int memory = HdNativeUtils.CurrentUsedMemory();

        UnityEngine.Object resource =
            (type == null) ?
            UnityEngine.Resources.Load(path) :
            UnityEngine.Resources.Load(path, type);

        if (resource == null)
        { 
            UnityEngine.Debug.LogError(
                string.Format(
                    "Loading resource [{0}] failed",
                    path
                    )
                );
        }

        // The memory difference is handed on even when the load failed and resource is null.
        LogMemoryCost(
            HdNativeUtils.CurrentUsedMemory() - memory,
            path
            );

        return resource;
    }

    public static UnityEngine.Object[] LoadAll(string path)
    {
        int memory = HdNativeUtils.CurrentUsedMemory();

        UnityEngine.Object[] resources = UnityEngine.Resources.LoadAll(path);

        LogMemoryCost(
            HdNativeUtils.CurrentUsedMemory() - memory,
            path
            );

        return resources;
    }

    public static T Instantiate<T>(string path) where T : UnityEngine.Object
    {
        return (UnityEngine.Object.Instantiate(Load(path, typeof(T))) as T);
    }

    public static T InstantiateAndGetComponent<T>(string path) where T : UnityEngine.Component
    {
        return (Instantiate<UnityEngine.GameObject>(path).GetComponent<T>());
    }

    public static T LoadAndGetComponent<T>(string path) where T : UnityEngine.Component
    {
        // The path must name a GameObject asset. The component returned sits on the loaded asset
        // itself, not on a scene copy.
        return ((Load(path) as UnityEngine.GameObject).GetComponent<T>());
    }
}
