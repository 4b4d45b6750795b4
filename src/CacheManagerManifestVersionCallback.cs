// Hands the server's manifest_version.json (or its failure, as null data) to the CacheManager.
public class CacheManagerManifestVersionCallback : FileDownloadManager.Callback
{
	private CacheManager mCacheManager;

	public CacheManagerManifestVersionCallback(CacheManager cacheManager)
	{
		mCacheManager = cacheManager;
	}

	public override void OnDownloaded(string url, byte[] data, int dataSize)
	{
		mCacheManager.OnServerManifestVersionReceived(url, data, dataSize);
	}

	public override void OnFailed(string url)
	{
		mCacheManager.OnServerManifestVersionReceived(url, null, 0);
	}
}
