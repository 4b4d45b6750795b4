/*
 * Update must be driven from outside with each frame's delta. No check starts until Start has
 * given the interval setting. While Idle it counts time; a due check moves to Checking, and the
 * CacheManager's answer leads either to Downloading or straight to FinishCheck. Update does
 * nothing while Checking and leaves Downloading once the cache is ready with no download jobs.
 * FinishCheck returns to Idle, reloads configs whose cached file path has changed since it was
 * last recorded, and then runs the actions queued meanwhile.
 */
using System;
using System.Collections.Generic;

// Keeps the content cache up to date while the game runs: every cache_update_time_in_min it asks
// the CacheManager whether the server has newer files, downloads them, and then hands each config
// registered through AddForCaching to its callback again if the cached file holding it changed.
// Scene and mode changes (CheckAndDownloadUpdates) wait until a running check is over.
public class AssetValidator : Singleton<AssetValidator>
{
	public enum eState
	{
		Idle,
		Checking,
		Downloading,
	}

	private class CachedAsset
	{
		public string mPath;
		public BundleManager.LoadAssetCallback mCallback;
		public BundleJob.AssetType mType;
		public string mFileKey;
		public string mCachedFilePath;
	}

	private class WaitingAction
	{
		public Action<string> mAction;
		public string mArgument;
	}

	/// <summary>
	/// Configs are keyed by path, so adding the same path again replaces its callback and type and
	/// records its current file path again instead of adding a second entry.
	/// </summary>
	private Dictionary<string, CachedAsset> mCachedAssets = new Dictionary<string, CachedAsset>();
	private List<WaitingAction> mWaitingActions = new List<WaitingAction>();
	private SettingsFloat mUpdateIntervalMinutes;
	/// <summary>
	/// Seconds since the last check, counted only while Idle. Start and every check reset it. With
	/// an interval of 5 minutes, a check starts once it reaches 300.
	/// </summary>
	private float mTimeSinceLastCheck;

	public eState State { get; private set; }

	public void Start(SettingsFloat updateIntervalMinutes)
	{
		mUpdateIntervalMinutes = updateIntervalMinutes;
		mTimeSinceLastCheck = 0.0f;
	}

	public void Update(float deltaTime)
	{
		switch (State)
		{
			case eState.Idle:
				if (mUpdateIntervalMinutes != null)
				{
					mTimeSinceLastCheck += deltaTime;
					if (mTimeSinceLastCheck >= mUpdateIntervalMinutes.Value * 60.0f)
					{
						StartCheck();
					}
				}
				break;
			case eState.Downloading:
				CacheManager cache = Singleton<CacheManager>.Instance;
				// Download jobs may not be queued the moment the state changes, so both conditions
				// must hold before the check is finished.
				if (cache.State == CacheManager.eState.Ready && cache.GetDownloadJobCount() == 0)
				{
					FinishCheck();
				}
				break;
		}
	}

	public void CheckAndDownloadUpdates(Action<string> onDone, string argument)
	{
		// When idle the action runs at once, inside this call; otherwise it waits for FinishCheck.
		if (State == eState.Idle)
		{
			onDone(argument);
			return;
		}
		WaitingAction waiting = new WaitingAction();
		waiting.mAction = onDone;
		waiting.mArgument = argument;
		mWaitingActions.Add(waiting);
	}

	public string GetDownloadStatusString()
	{
		return Singleton<CacheManager>.Instance.GetDownloadProgressString();
	}

	public void AddForCaching(string path, BundleManager.LoadAssetCallback callback, BundleJob.AssetType type)
	{
		CachedAsset asset;
		if (!mCachedAssets.TryGetValue(path, out asset))
		{
			asset = new CachedAsset();
			asset.mPath = path;
			mCachedAssets.Add(path, asset);
		}
		asset.mCallback = callback;
		asset.mType = type;
		asset.mFileKey = GetCacheFileKey(path);
		// The file path is recorded now so FinishCheck can tell whether a download replaced the
		// file.
		asset.mCachedFilePath = asset.mFileKey != null ? Singleton<CacheManager>.Instance.GetDownloadedFilePath(asset.mFileKey) : null;
	}

	private void StartCheck()
	{
		mTimeSinceLastCheck = 0.0f;
		State = eState.Checking;
		Singleton<CacheManager>.Instance.NeedToUpdateCacheAsync(OnUpdateNeededCheckCompleted);
	}

	private void OnUpdateNeededCheckCompleted(int downloadSize)
	{
		// A size of zero or less finishes at once, which still compares file paths and runs the
		// waiting actions.
		if (downloadSize > 0)
		{
			State = eState.Downloading;
			Singleton<CacheManager>.Instance.ForceUpdateCache();
		}
		else
		{
			FinishCheck();
		}
	}

	private void FinishCheck()
	{
		State = eState.Idle;
		// A copy of the values is looped over, so the dictionary can change during the loop
		// without breaking the enumeration.
		foreach (CachedAsset asset in new List<CachedAsset>(mCachedAssets.Values))
		{
			string cachedFilePath = asset.mFileKey != null ? Singleton<CacheManager>.Instance.GetDownloadedFilePath(asset.mFileKey) : null;
			// A config with no cached file never reloads; one whose path changed reloads once,
			// because the new path is recorded first.
			if (cachedFilePath != null && cachedFilePath != asset.mCachedFilePath)
			{
				HdDebug.Log(string.Format("AssetValidator: {0} changed, loading it again.", asset.mPath));
				asset.mCachedFilePath = cachedFilePath;
				BundleManager.Instance.LoadTextAsync(asset.mPath, asset.mCallback, asset.mType);
			}
		}
		List<WaitingAction> waitingActions = mWaitingActions;
		// The list is swapped before the actions run, so anything queued while they run goes into
		// the fresh list.
		mWaitingActions = new List<WaitingAction>();
		foreach (WaitingAction waiting in waitingActions)
		{
			waiting.mAction(waiting.mArgument);
		}
	}

	// The cache key of the bundle file a config is loaded from; null when it does not come from
	// the cache (bundles off).
	private static string GetCacheFileKey(string path)
	{
		BundleManager bundleManager = BundleManager.Instance;
		if (!bundleManager.LoadAssetsFromBundles)
		{
			return null;
		}
		string bundleName = bundleManager.GetOwningBundle(path);
		if (bundleName == null)
		{
			return null;
		}
		// The key has the form "{server folder}/{package}/{bundle}{extension}", the same path
		// BundleManager uses for the bundle file.
		return string.Format("{0}/{1}{2}", HdBundleConfigData.ServerBundleFolder, bundleManager.GetBundlePath(bundleName), HdBundleConfigData.BundleFileExtension);
	}
}
