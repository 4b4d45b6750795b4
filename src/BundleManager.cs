/*
 * Instance creates the component on a lasting object the first time it is used and reads the
 * bundle setting then. The Load...Async methods only queue jobs. From the frame after
 * SetSystemUpdateFinished, Update starts up to four jobs a frame. Resource loads finish at once,
 * while bundle loads finish in AssetLoader callbacks, tracked by mJobsInProgress. Each finished
 * job adds to DoneJobCount and calls its callback.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Loads the game's texts, assets and bundles by their BundleData/... paths. Every asynchronous
// load is a job, queued and completed over the following frames; Main waits on IsBusy and shows
// DoneJobCount against PresumedJobCountForLoad. With bundles off (the debug setting
// LoadAssetsFromBundles) assets come from Resources by their path without the extension; with
// them on, from the owning bundle in the content cache through AssetLoader.
public class BundleManager : MonoBehaviour
{
	public delegate void LoadAssetCallback(Object asset, string path, string assetId);
	public delegate void LoadBundleCallback(string bundleName);

	/// <summary>
	/// Ten queued jobs take three frames to start (4, 4, 2); bundle loads among them may finish
	/// later still.
	/// </summary>
	private const int kJobsPerFrame = 4;
	private const string kDefaultPackage = "local";

	private static BundleManager sInstance = null;
	private static GameObject sContainerObject = null;

	private Queue<BundleJob> mJobs = new Queue<BundleJob>();
	/// <summary>
	/// Counts loads started in AssetLoader but not yet called back, so IsBusy stays true while they
	/// run.
	/// </summary>
	private int mJobsInProgress;
	/// <summary>
	/// Until this is set, Update starts nothing, and IsBusy is true even with an empty queue.
	/// </summary>
	private bool mSystemUpdateFinished;

	public static BundleManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				if (sContainerObject == null)
				{
					sContainerObject = new GameObject("BundleManager");
					// DontDestroyOnLoad keeps the manager and its queue through scene loads.
					GameObject.DontDestroyOnLoad(sContainerObject);
				}
				sInstance = sContainerObject.AddComponent<BundleManager>();
				Settings debugSettings = Singleton<DebugSettings>.Instance.Settings;
				SettingsBool fromBundles = debugSettings != null ? debugSettings.GetBool("LoadAssetsFromBundles") : null;
				// The setting is read only when the instance is created; it can be changed later
				// through the property.
				sInstance.LoadAssetsFromBundles = fromBundles != null && fromBundles.Value;
			}
			return sInstance;
		}
	}

	public bool LoadAssetsFromBundles { get; set; }

	public int DoneJobCount { get; private set; }

	public int ActualJobCountForLoad { get; private set; }

	public int PresumedJobCountForLoad { get; set; }

	private void OnDestroy()
	{
		// Only the live instance clears the statics, so the next use of Instance builds a new
		// object.
		if (sInstance == this)
		{
			sInstance = null;
			sContainerObject = null;
		}
	}

	public void SetSystemUpdateFinished()
	{
		mSystemUpdateFinished = true;
	}

	public bool IsBusy()
	{
		return !mSystemUpdateFinished || mJobs.Count > 0 || mJobsInProgress > 0;
	}

	public void ClearLoadJobCounts(int presumedJobCount)
	{
		DoneJobCount = 0;
		ActualJobCountForLoad = 0;
		PresumedJobCountForLoad = presumedJobCount;
	}

	public void LoadTextAsync(string path, LoadAssetCallback callback, BundleJob.AssetType type)
	{
		LoadAssetAsync(path, callback, null, type, null);
	}

	public void LoadAssetAsync(string path, LoadAssetCallback callback, BundleHandle handle, BundleJob.AssetType type, string assetId = null)
	{
		BundleJob job = new BundleJob(BundleJob.eKind.Asset, path, type, handle);
		job.AssetCallback = callback;
		job.AssetId = assetId;
		AddJob(job);
	}

	public void LoadBundleAsync(string bundleName, LoadBundleCallback callback, BundleHandle handle, BundleJob.AssetType type)
	{
		BundleJob job = new BundleJob(BundleJob.eKind.Bundle, bundleName, type, handle);
		job.BundleCallback = callback;
		AddJob(job);
	}

	public void LoadSceneBundleAsync(string sceneName, LoadBundleCallback callback, BundleHandle handle, BundleJob.AssetType type)
	{
		BundleJob job = new BundleJob(BundleJob.eKind.SceneBundle, sceneName, type, handle);
		job.BundleCallback = callback;
		AddJob(job);
	}

	public Object LoadAsset(string path, BundleHandle handle, BundleJob.AssetType type)
	{
		string bundleName = LoadAssetsFromBundles ? GetOwningBundle(path) : null;
		if (bundleName == null)
		{
			return LoadFromResources(path);
		}
		return AssetLoader.Instance.LoadAsset(path, bundleName, handle);
	}

	// A bundle is named after the folder under BundleData that it holds, with its subfolders:
	// BundleData/Config/ConfigFrontEnd/Labours/a.xml is in config_configfrontend when the package
	// map lists that bundle. Returns null when no bundle holds the asset.
	public string GetOwningBundle(string assetPath)
	{
		if (string.IsNullOrEmpty(assetPath))
		{
			return null;
		}
		// Example: "BundleData/Config/ConfigFrontEnd/Labours/a.xml" gives the folder
		// "BundleData/Config/ConfigFrontEnd/Labours", which becomes
		// "Config/ConfigFrontEnd/Labours" once the prefix is removed.
		string folder = Path.GetDirectoryName(assetPath.Replace('\\', '/'));
		if (string.IsNullOrEmpty(folder))
		{
			return null;
		}
		// Path.GetDirectoryName may return backslashes on Windows, so the result is normalised
		// again.
		folder = folder.Replace('\\', '/');
		if (folder.StartsWith("BundleData/"))
		{
			folder = folder.Substring("BundleData/".Length);
		}
		if (!LoadAssetsFromBundles)
		{
			// With bundles off, only the asset's own folder names the bundle, and only if
			// Resources has the asset; the package map is not asked.
			return LoadFromResources(assetPath) != null ? GetBundleName(folder) : null;
		}
		// The walk goes from the deepest folder up: config_configfrontend_labours, then
		// config_configfrontend, then config. The first bundle listed by a package wins, and the
		// loop ends when the folder becomes empty.
		for (; !string.IsNullOrEmpty(folder); folder = Path.GetDirectoryName(folder))
		{
			string bundleName = GetBundleName(folder);
			if (GetPackageOfBundle(bundleName) != null)
			{
				return bundleName;
			}
		}
		return null;
	}

	// The bundle's path under the server bundle folder: the package that lists it, then its name.
	public string GetBundlePath(string bundleName)
	{
		// A bundle no package lists goes under "local", for example "local/config".
		return string.Format("{0}/{1}", GetPackageOfBundle(bundleName) ?? kDefaultPackage, bundleName);
	}

	private static string GetBundleName(string folder)
	{
		// "Config/Front End" becomes "config_front_end".
		return folder.Replace('/', '_').Replace(' ', '_').ToLower();
	}

	private static string GetPackageOfBundle(string bundleName)
	{
		// Until Main and its package data exist, no bundle has a package, so GetOwningBundle finds
		// nothing with bundles on.
		if (Main.Instance == null || Main.Instance.PackageDataManager == null)
		{
			return null;
		}
		return Main.Instance.PackageDataManager.PackageMapData.GetPackageOfFile(bundleName);
	}

	private void AddJob(BundleJob job)
	{
		mJobs.Enqueue(job);
		ActualJobCountForLoad++;
	}

	private void Update()
	{
		if (!mSystemUpdateFinished)
		{
			return;
		}
		for (int i = 0; i < kJobsPerFrame && mJobs.Count > 0; i++)
		{
			RunJob(mJobs.Dequeue());
		}
	}

	private void RunJob(BundleJob job)
	{
		if (job.Kind == BundleJob.eKind.Asset)
		{
			// The owning bundle is looked up when the job runs, not when it is queued.
			string bundleName = LoadAssetsFromBundles ? GetOwningBundle(job.Path) : null;
			if (bundleName == null)
			{
				FinishAssetJob(job, LoadFromResources(job.Path));
				return;
			}
			// A job queued without a handle gets a temporary one, released after its callback so
			// the bundle reference it took is dropped again.
			BundleHandle handle = job.Handle ?? new BundleHandle(job.Path);
			mJobsInProgress++;
			AssetLoader.Instance.LoadBundle(bundleName, GetBundleFileName(bundleName), () =>
			{
				AssetLoader.Instance.LoadAssetFromBundle(job.Path, bundleName, (Object asset) =>
				{
					mJobsInProgress--;
					FinishAssetJob(job, asset);
					if (job.Handle == null)
					{
						handle.Release();
					}
				}, handle);
			}, handle, false);
			return;
		}

		// With bundles off, bundle jobs complete at once without loading anything.
		if (!LoadAssetsFromBundles)
		{
			FinishBundleJob(job);
			return;
		}
		// For a scene name without a folder, the lookup finds no folder, so the bundle is the
		// lower-cased name: "Forest" gives "forest".
		string name = job.Kind == BundleJob.eKind.SceneBundle ? GetSceneBundle(job.Path) : job.Path;
		mJobsInProgress++;
		AssetLoader.Instance.LoadBundle(name, GetBundleFileName(name), () =>
		{
			mJobsInProgress--;
			FinishBundleJob(job);
		}, job.Handle ?? new BundleHandle(name), job.Kind == BundleJob.eKind.SceneBundle);
	}

	private void FinishAssetJob(BundleJob job, Object asset)
	{
		DoneJobCount++;
		// A failed load still counts as done, and the callback gets null.
		if (asset == null)
		{
			HdDebug.Warning(string.Format("BundleManager: could not load '{0}'.", job.Path));
		}
		if (job.AssetCallback != null)
		{
			job.AssetCallback(asset, job.Path, job.AssetId);
		}
	}

	private void FinishBundleJob(BundleJob job)
	{
		DoneJobCount++;
		if (job.BundleCallback != null)
		{
			job.BundleCallback(job.Path);
		}
	}

	private string GetSceneBundle(string sceneName)
	{
		return GetOwningBundle(sceneName.ToLower() + ".unity") ?? sceneName.ToLower();
	}

	private string GetBundleFileName(string bundleName)
	{
		return GetBundlePath(bundleName) + HdBundleConfigData.BundleFileExtension;
	}

	private static Object LoadFromResources(string path)
	{
		// "BundleData/Config/a.xml" loads the Resources entry "BundleData/Config/a".
		return Resources.Load(Path.ChangeExtension(path, null).Replace('\\', '/'));
	}
}
