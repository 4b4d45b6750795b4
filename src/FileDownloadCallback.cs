/*
 * Links FileDownloadManager and CacheManager for one content file. The constructor stores the
 * file's url, key, version, ignore flag and expected size. Asset requests queue up through
 * AddCallback. A download that arrives is passed to the cache, and the queued requests are told
 * only once the cache reports a path for the key.
 */
using System.Collections.Generic;

// Hands a downloaded content file to the CacheManager, which stores it in the cache, then tells
// every waiting asset request; a failure goes to CacheManager.OnFileDownloadFailed.
public class FileDownloadCallback : FileDownloadManager.Callback
{
	private CacheManager mCacheManager;
	private string mUrl;
	private string mFileKey;
	private int mVersion;
	private bool mCanIgnore;
	private int mSize;
	private List<CacheManagerAssetCallback> mAssetCallbacks = new List<CacheManagerAssetCallback>();

	public FileDownloadCallback(CacheManager cacheManager, string url, string fileKey, int version, bool canIgnore, int size)
	{
		mCacheManager = cacheManager;
		mUrl = url;
		mFileKey = fileKey;
		mVersion = version;
		mCanIgnore = canIgnore;
		mSize = size;
	}

	public void AddCallback(CacheManagerAssetCallback callback)
	{
		mAssetCallbacks.Add(callback);
	}

	public override void OnDownloaded(string url, byte[] data, int dataSize)
	{
		// A size of zero or less skips this check. A mismatch only warns, and the data is still
		// handed to the cache.
		if (mSize > 0 && dataSize != mSize)
		{
			HdDebug.Warning(string.Format("Downloaded {0}: {1} bytes, the manifest says {2}.", mFileKey, dataSize, mSize));
		}
		mCacheManager.OnFileDownloaded(mUrl, mFileKey, data, dataSize, mVersion);
		// If the cache has no path for the key, the requests stay in the list and are not told the
		// file is ready.
		if (mCacheManager.GetDownloadedFilePath(mFileKey) == null)
		{
			return;
		}
		foreach (CacheManagerAssetCallback callback in mAssetCallbacks)
		{
			callback.OnFileReady(mFileKey);
		}
		mAssetCallbacks.Clear();
	}

	public override void OnFailed(string url)
	{
		mCacheManager.OnFileDownloadFailed(mUrl, mCanIgnore);
	}
}
