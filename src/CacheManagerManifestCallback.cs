// Hands the server's manifest_vN.json (or its failure, as null data) to the CacheManager.
public class CacheManagerManifestCallback : FileDownloadManager.Callback
{
	private CacheManager mCacheManager;

	public CacheManagerManifestCallback(CacheManager cacheManager)
	{
		mCacheManager = cacheManager;
	}

	public override void OnDownloaded(string url, byte[] data, int dataSize)
	{
		mCacheManager.OnServerManifestReceived(url, data, dataSize);
	}

	public override void OnFailed(string url)
	{
		mCacheManager.OnServerManifestReceived(url, null, 0);
	}
}
