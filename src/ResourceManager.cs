/*
 * Preloads resources by path and caches them by lowercased path. AddResource or AddResources queue
 * paths, and LoadAll or the per-frame Update drains the queue into the cache. GetResource reads
 * from the cache and falls back to an uncached load with a warning.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceManager : Singleton<ResourceManager>
{
	private List<string> mResourcesToLoad;
	private Dictionary<string, Entry> mDict;

	public ResourceManager()
	{	
		mResourcesToLoad = new List<string>();
		mDict = new Dictionary<string, Entry>();
	}

	~ResourceManager()
	{
	}

	public void AddResource(string path)
	{
		if (path == null || path == string.Empty)
		{
			return;
		}

		mResourcesToLoad.Add(path);
	}

	public void AddResources(string[] paths)
	{
		foreach (string path in paths)
		{
			AddResource(path);
		}
	}

	public void ClearAll()
	{
		// References are dropped before the collection so that UnloadUnusedAssets can free the
		// cached assets.
		mDict.Clear();
		mResourcesToLoad.Clear();
		
		Singleton<Garbage>.Instance.Collect();
		Resources.UnloadUnusedAssets();
	}

	public void LoadAll()
	{
		foreach (string path in mResourcesToLoad)
		{
			LoadResource(path);
		}

		mResourcesToLoad.Clear();
	}
	
	public void Update()
	{
		LoadAll();
	}

	public Object GetResource(string path)
	{
		Entry entry;

		// Keys are lowercased, so "UI/Icon" and "ui/icon" share one entry.
		string key = path.ToLower();
		if (!mDict.TryGetValue(key, out entry))
		{
			HdDebug.Warning(string.Format("Resource Manager Warning: Loading resource '{0}' on demand.", path));
			return HdResources.Load(path);
		}

		return entry.mResource;
	}

	////////////////////////////////////////////
	
	private void LoadResource(string path)
	{
		string key = path.ToLower();
		// A path already cached in any letter case is skipped, so queuing it twice loads it once.
		if (mDict.ContainsKey(key))
		{
			// skip.
			return;
		}

		Object resource = HdResources.Load(key);

		Entry entry = new Entry();
		entry.mPath = key;
		entry.mResource = resource;

		AddMessage(string.Format("Loaded Resource '{0}'.", key));

		mDict.Add(key, entry);
	}

	private void AddMessage(string text)
	{
	}

	private class Entry
	{
		public Entry()
		{
		}
	
		~Entry()
		{
		}

		public string mPath;
		public Object mResource;
	}
}
