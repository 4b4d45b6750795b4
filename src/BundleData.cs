/*
 * A BundleHandle adds one reference when it first meets this bundle, and Load, LoadAll and
 * LoadAsync pass their handle to it. The count is only kept here; the release methods unload the
 * bundle and drop it, and after that Load and LoadAll return null.
 */
using UnityEngine;

// One loaded asset bundle with the count of the handles holding it. Assets are looked up by
// their file name, as a bundle names them.
public class BundleData
{
	private AssetBundle mBundle;
	private string mName;
	private int mRefCount;

	public BundleData(AssetBundle bundle, string name)
	{
		mBundle = bundle;
		mName = name;
	}

	public string Name
	{
		get { return mName; }
	}

	public int RefCount
	{
		get { return mRefCount; }
	}

	public void AddRef()
	{
		mRefCount++;
	}

	public void RemoveRef()
	{
		// The count never goes below zero, even if references are removed more often than added.
		if (mRefCount > 0)
		{
			mRefCount--;
		}
	}

	public Object Load(string assetPath, System.Type type, BundleHandle handle)
	{
		if (mBundle == null)
		{
			return null;
		}
		if (handle != null)
		{
			handle.AddRef(this);
		}
		// Only the file name without folder or extension is looked up: "BundleData/Config/a.xml"
		// loads "a".
		return mBundle.Load(AssetName(assetPath), type);
	}

	public Object[] LoadAll(BundleHandle handle)
	{
		if (mBundle == null)
		{
			return null;
		}
		if (handle != null)
		{
			handle.AddRef(this);
		}
		return mBundle.LoadAll();
	}

	public AssetBundleRequest LoadAsync(string assetPath, System.Type type, BundleHandle handle)
	{
		if (handle != null)
		{
			handle.AddRef(this);
		}
		return mBundle.LoadAsync(AssetName(assetPath), type);
	}

	public void ReleaseAllAssets()
	{
		if (mBundle != null)
		{
			// Unload(true) also destroys the objects already loaded from the bundle, while
			// Unload(false) below keeps them.
			mBundle.Unload(true);
			mBundle = null;
		}
	}

	public void ReleaseUnusedAssets()
	{
		if (mBundle != null)
		{
			mBundle.Unload(false);
			mBundle = null;
		}
	}

	public void DebugPrint(int index)
	{
		HdDebug.Log(string.Format("{0}: bundle {1} refs {2}", index, mName, mRefCount));
	}

	private static string AssetName(string assetPath)
	{
		return System.IO.Path.GetFileNameWithoutExtension(assetPath);
	}
}
