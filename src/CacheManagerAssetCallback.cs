using System;

// One request for a content file that was not in the cache yet: told the file's key once the
// file is downloaded and stored.
public class CacheManagerAssetCallback
{
	private Action<string> mOnComplete;
	private CacheManager mCacheManager;

	public CacheManagerAssetCallback(Action<string> onComplete, CacheManager cacheManager)
	{
		mOnComplete = onComplete;
		mCacheManager = cacheManager;
	}

	public void OnFileReady(string fileKey)
	{
		if (mOnComplete != null && mCacheManager.IsFileUptoDate(fileKey))
		{
			mOnComplete(fileKey);
		}
	}
}
