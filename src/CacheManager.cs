/*
 * Keeps a versioned on-disk cache of game data files under persistentDataPath/GameData in step
 * with a manifest fetched from a download server, and falls back to locally bundled copies when
 * offline. Initialize loads the local manifest and starts a check that fetches a small version
 * file and then, when that differs from the saved one, the full manifest. The download callbacks
 * move State through GetManifestVersion, GetServerManifest and NeedToUpdateCacheFromServer.
 * SyncCacheCo then copies files from persistentDataPath/Bundles into the cache, drops entries the
 * server no longer lists and queues downloads for changed files. File requests made before State
 * reaches Ready are queued and replayed by SetState, and cached data files are stored under names
 * with their version inserted before the extension.
 */
using UnityEngine;
using System;
using System.Linq;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using static AJavaTools;

/// <summary>
/// Single shared instance. Its Update is the only member here that calls the download manager's
/// Update.
/// </summary>
public class CacheManager : Singleton<CacheManager>
{
	public static readonly string[] StreamingAssets = {
	"animations_camera_combos_club",
	"animations_camera_finishingmoves_club",
	"animations_camera_victory",
	"animations_hero_combos_club",
	"animations_hero_finishingmoves_club",
	"animations_hero_generic_weaponandshield",
	"animations_hero_ui_hercules",
	"animations_minion_combos_male_club",
	"animations_minion_finishingmoves_male_club",
	"animations_minion_generic_dualweapon",
	"animations_minion_generic_dualweapon_claws",
	"animations_minion_generic_weaponandshield",
	"audio_bossbattlebgms",
	"audio_enemyspecific_labour1boss",
	"audio_generalbgms",
	"audio_labour1gameplaybgms",
	"audio_playerspecific_hercules",
	"audio_syncload_charactersharedsfx",
	"audio_syncload_enemy_claws",
	"audio_syncload_enemy_dualweapon",
	"audio_syncload_enemy_weaponandshield",
	"audio_syncload_gameplaystingers",
	"audio_syncload_generalevents",
	"audio_syncload_player",
	"audio_syncload_weaponspecific_bow",
	"audio_syncload_weaponspecific_club",
	"audio_syncload_weaponspecific_knife",
	"audio_syncload_weaponspecific_magic",
	"bundlemaps",
	"config_configcore",
	"config_configenemies",
	"config_configenemydata",
	"config_configfrontend",
	"config_configlocalization",
	"config_configplayerdata",
	"cutscenes_labour_01",
	"heroes_hercules_base",
	"heroes_hercules_sc_01",
	"items_heroes_hercules_shields_shield_01_base",
	"items_heroes_hercules_weapons_club_01_base",
	"items_heroes_hercules_weapons_club_01_sc",
	"items_minions_helmets_l1_mma_h01",
	"items_minions_helmets_l1_mma_h02",
	"items_minions_helmets_l1_mma_h03",
	"items_minions_helmets_l1_mme_h01",
	"items_minions_helmets_l1_mme_h02",
	"items_minions_helmets_l1_mme_h03",
	"labours_labour_01_bosses_bnl",
	"labours_labour_01_bosses_gui",
	"labours_labour_01_minions_gui",
	"labours_labour_01_minions_magic_m19",
	"labours_labour_01_minions_magic_m21",
	"labours_labour_01_minions_melee_m01",
	"labours_labour_01_minions_melee_m03",
	"labours_labour_01_minions_melee_m06",
	"labours_labour_01_minions_weapons_emptyweapons",
	"labours_labour_01_minions_weapons_m_axe01",
	"labours_labour_01_minions_weapons_m_shield01",
	"labours_labour_01_minions_weapons_m_shield02",
	"labours_labour_01_minions_weapons_m_sword01",
	"labours_labour_01_minions_weapons_m_w01",
	"labours_labour_01_world",
	};

	/// <summary>
	/// One pending copy from the bundled Bundles folder: mFileKey is the lowercased path relative
	/// to that folder and mSrcPath is the absolute source path.
	/// </summary>
	private struct CopyJob
	{
		public string mFileKey;
		public string mSrcPath;
	}

	/// <summary>
	/// An online check moves GetManifestVersion to GetServerManifest to
	/// NeedToUpdateCacheFromServer, or goes straight to Ready when the saved manifest is current or
	/// a fetch fails. SyncingCache marks a running SyncCacheCo.
	/// </summary>
	public enum eState
	{
		GetManifestVersion,
		GetServerManifest,
		NeedToUpdateCacheFromServer,
		SyncingCache,
		Ready,
		Count,
	}

	public eState State { get; private set; }
	public DateTime LastFileDownloadTime { get; private set; }

	/// <summary>
	/// A LoadFileAsync call deferred because State was not Ready. The key is stored lowercased and
	/// is replayed without its canIgnore or priority flags.
	/// </summary>
	private struct AssetRequest
	{
		public string mFileKey;
		public Action<string> mCallback;
	}

	/// <summary>
	/// Holds one download callback per in-flight URL, so repeated requests for the same file share
	/// a single download and only add completion callbacks.
	/// </summary>
	private Dictionary<string, FileDownloadCallback> mFileDownloadCallbacksByUrl;
	private List<AssetRequest> mAssetRequestList;
	private CacheManifest mServerManifest;
	private CacheManifest mLocalManifest;
	private FileDownloadManager mFileDownloadManager;
	/// <summary>
	/// Incremented on each counter-assigned request, so later requests get larger numbers. It
	/// starts at Int32.MinValue, the same value that high-priority loads pass.
	/// </summary>
	private int mCurrentFilePriority;
	/// <summary>
	/// Running total of bytes received across manifest and file downloads. This code only ever adds
	/// to it.
	/// </summary>
	private int mDownloadedDataSize;
	private List<CopyJob> mCopyJobList;
	/// <summary>
	/// Post-decremented on each unparsable version file. Starting from 5, the values 5 down to 1
	/// each trigger a retry, and the sixth failure gives up. It is reset to 5 after a successful
	/// parse.
	/// </summary>
	private int mReadManifestVersionRetriesRemaining;
	private string mS3FolderName;
	/// <summary>
	/// Expected SHA1 for each lowercased file key of the bundled copies, loaded from hashes.json in
	/// persistentDataPath.
	/// </summary>
	private Dictionary<string, string> mSHA1ByFileKey;
	/// <summary>
	/// Set when the check is skipped or a version or manifest fetch fails. It makes OfflineMode
	/// true and stops SetState from replaying queued requests.
	/// </summary>
	private bool mManifestVersionOrServerManifestReceiveFailed = false;
	/// <summary>
	/// Totals snapshotted at the end of SyncCacheCo, so progress can be shown as done out of total.
	/// </summary>
	private int mLastSyncTimeTotalDownloadFileCount;
	private float mLastSyncTimeTotalUpdateSizeMB;

	public CacheManager()
	{
		mFileDownloadManager = new FileDownloadManager();
		mAssetRequestList = new List<AssetRequest>();
		mFileDownloadCallbacksByUrl = new Dictionary<string, FileDownloadCallback>();
		mCurrentFilePriority = Int32.MinValue;
		mReadManifestVersionRetriesRemaining = 5;
		AddLogMessage(string.Format("Local version path {0}", LocalCachePath));
	}

	public void Initialize()
	{
        HdDebug.Log("DDD: persistentDataPath -> "+Application.persistentDataPath);
        HdDebug.Log("DDD: temporaryCachePath -> "+Application.temporaryCachePath);
        HdDebug.Log("DDD: AJavaTools.GameInfo.GetFilesPath() -> "+AJavaTools.GameInfo.GetFilesPath());
        HdDebug.Log("DDD: temporaryCachePath -> "+Application.temporaryCachePath);
        HdDebug.Log("DDD: streamingAssetsPath -> "+Application.streamingAssetsPath);
        HdDebug.Log("DDD: Path -> "+ Path.Combine(Application.streamingAssetsPath, "hashes.json"));
        HdDebug.Log("DDD: LocalCachePath -> "+LocalCachePath);
        HdDebug.Log("DDD: LocalManifestFilePath -> "+LocalManifestFilePath);
		// Slashes are converted to the platform separator before loading. The map is later read by
		// indexer, so a bundled file that is missing from it throws KeyNotFoundException during
		// the copy.
		mSHA1ByFileKey = HdUtils.DeserializeJsonFile<Dictionary<string, string>>(Path.Combine(Application.persistentDataPath, "hashes.json").Replace('/', Path.DirectorySeparatorChar));
		mS3FolderName = ReadS3FolderMappingFile();
		// The cache folder must exist before any SaveFileToCache or Directory.GetFiles call on the
		// cache path.
		Directory.CreateDirectory(LocalCachePath);

		mLocalManifest = CacheManifest.LoadManifestFromFile(LocalManifestFilePath);
		// The download size passed to the callback is ignored. OfflineMode is read when the check
		// finishes, so a failed manifest fetch makes the sync take the offline path.
		NeedToUpdateCacheAsync((int downloadSize) =>
           {
				Main.Instance.StartCoroutine(SyncCacheCo(OfflineMode));
		});
	}

	public void NeedToUpdateCacheAsync(Action<int> onUpdateNeededCheckCompleted)
	{
		// With no server data or no reachability, the check completes synchronously with size 0
		// and marks the fetch as failed, which makes OfflineMode true for the following sync.
		bool offline = !HdConfigData.LoadDataFromServer;

		if (offline || !Singleton<InternetReachability>.Instance.Reachable)
		{
			mManifestVersionOrServerManifestReceiveFailed = true;
			onUpdateNeededCheckCompleted(0);
			return;
		}
		Main.Instance.StartCoroutine(NeedToUpdateCacheCo(onUpdateNeededCheckCompleted));
	}

	private IEnumerator NeedToUpdateCacheCo(Action<int> onUpdateNeededCheckCompleted)
	{
		// Cleared so that an earlier failure does not keep OfflineMode on for this attempt.
		mManifestVersionOrServerManifestReceiveFailed = false;
		DownloadServerManifestVersionAsync();
		// Polls once per frame until a download callback moves State past the two fetching states.
		while (State == eState.GetManifestVersion || State == eState.GetServerManifest)
			yield return null;

		if (State == eState.NeedToUpdateCacheFromServer)
		{
			// Assigned directly rather than through SetState, so queued requests are not replayed
			// here. The SyncCacheCo started afterwards replays them when it reaches Ready.
			State = eState.Ready;
			// Sum of the server sizes of the files that GetFilesThatNeedUpdation would queue.
			// High-priority files that are not yet local are excluded.
			int downloadSize = GetFilesThatNeedUpdation(mServerManifest).Select(x => x.GetSize()).Sum();
			onUpdateNeededCheckCompleted(downloadSize);
		}
		else if (State == eState.Ready)
		{
			onUpdateNeededCheckCompleted(0);
		}
		else
		{
			Debug.LogError(string.Format("CacheManger went into unexpected state {0} when asked whether an update to the cache is needed.", State));
		}
	}

	public void ForceUpdateCache()
	{
		Main.Instance.StartCoroutine(SyncCacheCo(OfflineMode));
	}

	public void Update(float deltaTime)
	{
		mFileDownloadManager.Update();
	}

	private void DownloadServerManifestVersionAsync()
	{
		SetState(eState.GetManifestVersion);
		// The URL is the download root for mS3FolderName joined with the version file name. The
		// result arrives in OnServerManifestVersionReceived.
		string url = HdUtils.Reduce<string>(HdConfigData.JoinUrl, HdConfigData.GetDownloadUrl(mS3FolderName), HdConfigData.ManifestVersionFileName);
		mFileDownloadManager.AddRequest(url
		                                , mCurrentFilePriority++
		                                , 32
		                                , new CacheManagerManifestVersionCallback(this));
	}

	private void DownloadServerManifestAsync(int version)
	{
		// Requests manifest_v{version}.json. The result arrives in OnServerManifestReceived.
		SetState(eState.GetServerManifest);
		string fileName = string.Format("manifest_v{0}.json", version);
		string url = HdUtils.Reduce<string>(HdConfigData.JoinUrl, HdConfigData.GetDownloadUrl(mS3FolderName), fileName);
		mFileDownloadManager.AddRequest(url
		                                , mCurrentFilePriority++
		                                , 0
		                                , new CacheManagerManifestCallback(this));
	}

	private string GetLocallyCachedserverManifestPath(int serverManifestVersion)
	{
		return Path.Combine(LocalCachePath, string.Format("manifest_v{0}.json", serverManifestVersion));
	}

	private void SaveLocalManifest()
	{
		// A local manifest with no header takes the server's header, so a manifest saved after the
		// first copy still records the server version.
		if ((mServerManifest != null) &&
		    (mLocalManifest.HeaderInfo == null))
		{
			mLocalManifest.HeaderInfo = mServerManifest.HeaderInfo;
		}
		string manifestSerialized = mLocalManifest.GetManifestAsJSONString();
		byte[] manifestBytes = Encoding.UTF8.GetBytes(manifestSerialized);
		SaveFileToCache(HdConfigData.LocalManifestFileName, manifestBytes);
	}

	private void LoadFromServerAsync(FileInfoInManifest info, int priority, Action<string> onCompleted, bool canIgnore)
	{
		// The local entry is removed first, so IsFileInLocalCache and GetDownloadedFilePath treat
		// the file as absent until OnFileDownloaded re-adds it. Requests are deduplicated by URL:
		// a second request for the same file only changes its priority and adds onCompleted to the
		// existing callback.
		mLocalManifest.RemoveFileInfoIfExists(info.GetFileKey());
		string versionedFilePath = GetVersionedFilePath(info.GetFileKey(), info.GetVersion());
		string url = HdUtils.Reduce<string>(HdConfigData.JoinUrl, HdConfigData.GetDownloadUrl(mS3FolderName), "files", versionedFilePath);

		string currentFileKey = info.GetFileKey();
		FileDownloadCallback downloadCallback = null;
		if (mFileDownloadCallbacksByUrl.ContainsKey(url))
		{
			downloadCallback = mFileDownloadCallbacksByUrl[url];
			mFileDownloadManager.SetPriority(url, priority);
		}
		else
		{
			// The server manifest must hold the key. Its size goes to the callback, while info's
			// size is passed to the manager as the expected size.
			int fileSizeFromServer = mServerManifest.GetFileInfo(currentFileKey).GetSize();
			downloadCallback = new FileDownloadCallback(this, url, currentFileKey, info.GetVersion(), canIgnore, fileSizeFromServer);
			mFileDownloadCallbacksByUrl.Add(url, downloadCallback);
			mFileDownloadManager.AddRequest(url
			                                , priority
			                                , info.GetSize()
			                                , downloadCallback);
		}
		if (onCompleted != null)
			downloadCallback.AddCallback(new CacheManagerAssetCallback(onCompleted, this));
	}

	// returns false if the result indicates parsing failed.
	private bool ReadManifestVersionData(byte[] data, int dataSize, out int rVersion, out float rTime)
	{
		// Outputs are zeroed first, so every false return leaves them at 0.
		rVersion = 0;
		rTime = 0;

		if (data == null || dataSize == 0)
			return false;

		string strmanifestData = System.Text.Encoding.UTF8.GetString(data);
		JsonReaderSettings settings = new JsonReaderSettings();
		settings.AllowNullValueTypes = true;
		JsonReader reader = new JsonReader(strmanifestData, settings);
		
		Dictionary<string, object> manifestJsonData = reader.Deserialize() as Dictionary<string, object>;
		if (manifestJsonData == null)
			return false;

		object versionObj = null;
		if(!manifestJsonData.TryGetValue("version", out versionObj))
			return false;

		object timeObj = null;
		if(!manifestJsonData.TryGetValue("time", out timeObj))
			return false;

		// Expects a JSON object with both keys; for example {"version": 12, "time": 1.5} gives 12
		// and 1.5. A version that does not parse as an integer makes int.Parse throw
		// FormatException.
		rVersion = int.Parse(versionObj.ToString());
		rTime = float.Parse(timeObj.ToString());

		HdDebug.Log("Manifest Version :" + rVersion + ", Manifest Time:" + rTime);

		return true;
	}

	public void OnServerManifestVersionReceived(string url, byte[] data, int dataSize)
	{		
		// A null payload means the fetch failed. The request is dropped and State goes to Ready
		// with the failure flag set, so OfflineMode becomes true and queued requests stay queued.
		if (data == null)
		{
			HdDebug.Warning("CacheManager Error: Failed to Recieve Server Manifest Version file: " + url);
			mManifestVersionOrServerManifestReceiveFailed = true;
			mFileDownloadManager.RemoveRequest(url);
			SetState(eState.Ready);
			return;
		}
		mDownloadedDataSize += dataSize;

		int serverManifestVersion;
		float serverManifestTime;

		if (!ReadManifestVersionData(data, dataSize, out serverManifestVersion, out serverManifestTime))
		{
			// Initialize rereads hashes.json and the folder mapping, reloads the local manifest
			// and starts a fresh check, which begins with another version request.
			if ((mReadManifestVersionRetriesRemaining--) > 0)
				Initialize();
			else
			{
				mManifestVersionOrServerManifestReceiveFailed = true;
				SetState(eState.Ready);
			}
			return;
		}
		mReadManifestVersionRetriesRemaining = 5;

		// When the saved version file and manifest match, the manifest is loaded from disk instead
		// of downloaded, and the check ends at Ready.
		if (IsLocallyCachedServerManifestUpToDate(serverManifestVersion, serverManifestTime))
		{
			mServerManifest = CacheManifest.LoadManifestFromFile(GetLocallyCachedserverManifestPath(serverManifestVersion));
			SetState(eState.Ready);
			return;
		}

		// The version file is saved before the manifest is fetched.
		// IsLocallyCachedServerManifestUpToDate also requires manifest_v{N}.json, so a failed
		// manifest fetch still causes a download next time.
		SaveFileToCache(HdConfigData.ManifestVersionFileName, data);

		DownloadServerManifestAsync(serverManifestVersion);
	}

	public void OnServerManifestReceived(string url, byte[] data, int dataSize)
	{
		if (data == null)
		{
			HdDebug.Warning("CacheManager : Error: Failed to Recieve manifest file from: " + url);
			mManifestVersionOrServerManifestReceiveFailed = true;
			mFileDownloadManager.RemoveRequest(url);
			SetState(eState.Ready);
			return;
		}
		mDownloadedDataSize += dataSize;

		mServerManifest = new CacheManifest();
		mServerManifest.ParseJson(data, dataSize);

		// The pattern manifest_v*.json also matches the manifest_version.json name, which the
		// guard below keeps.
		string[] localManifestFiles = Directory.GetFiles(LocalCachePath, "manifest_v*.json");
		foreach (string filepath in localManifestFiles)
		{
			// Make sure that we don't nuke the version associated with the last manifest.
			if (HdUtils.Contains(filepath, "manifest_version.json", StringComparison.OrdinalIgnoreCase))
				continue;
			HdUtils.DeleteFileIfExists(filepath);
		}

		// Saved under the version from the parsed header, so the cached file name follows the
		// manifest's own header rather than the requested version.
		string fileName = string.Format("manifest_v{0}.json", mServerManifest.HeaderInfo.Version);
		SaveFileToCache(fileName, data);

		// The header is copied at once, so later SaveLocalManifest calls record the new server
		// version.
		mLocalManifest.HeaderInfo = mServerManifest.HeaderInfo;
		
		SetState(eState.NeedToUpdateCacheFromServer);
	}

	public void OnFileDownloaded(string url, string fileKey, byte[] data, int dataSize, int version)
	{
		// A null payload is ignored here, which leaves the URL's callback entry in the map.
		if (data == null)
			return;

		mFileDownloadCallbacksByUrl.Remove(url);
		mDownloadedDataSize += dataSize;

		// Builds the same name as GetVersionedFilePath: key textures/a.png with version 3 becomes
		// textures/a_v3.png. A key with no period makes Substring throw
		// ArgumentOutOfRangeException.
		string versionStr = string.Format("_v{0}.", version);

		int lastPeriod = fileKey.LastIndexOf('.');
		string versionedPath = fileKey.Substring(0, lastPeriod)
					 			+ versionStr
					 			+ fileKey.Substring(lastPeriod + 1);

		// Keys that resolve outside the cache, such as ones containing .. segments, are dropped
		// without being saved.
		if (!IsPathInsideCache(LocalCachePath + versionedPath))
		{
			HdDebug.Warning(string.Format("CacheManager : Ignoring file outside the cache folder: {0}", fileKey));
			return;
		}

		string filePath = SaveFileToCache(versionedPath, data);
		// A zip download is extracted into a .tmp path and then moved over the archive, so the
		// versioned path holds the extracted data. If extraction fails, the archive stays on disk
		// but no manifest entry is added.
		if (Path.GetExtension(fileKey).ToLower() == ".zip")
		{
			string tmpFilePath = filePath + ".tmp";
			bool result = HdNativeUtils.Unzip(filePath, tmpFilePath);
			if (!result)
			{
				HdDebug.Warning(string.Format("CacheManager : Failed to unzip {0}", fileKey));
				HdUtils.DeleteFileIfExists(tmpFilePath);
				return;
			}
			HdUtils.DeleteFileIfExists(filePath);
			File.Move(tmpFilePath, filePath);
		}

		mLocalManifest.RemoveFileInfoIfExists(fileKey);
		// The entry is copied from the server manifest, so its hash and version are the server's
		// and later hash checks against the server pass.
		FileInfoInManifest fileInfo = new FileInfoInManifest(mServerManifest.GetFileInfo(fileKey));
		mLocalManifest.AddFileInfo(fileInfo);
		SaveLocalManifest();
		LastFileDownloadTime = System.DateTime.Now;
	}

	public void OnFileDownloadFailed(string url, bool canIgnore)
	{
		Debug.Log(url);
		// Ignorable failures drop the request and its callback, so a later LoadFileAsync starts a
		// new download. Other failures only show a network popup and leave the request and
		// callback in place.
		if (canIgnore)
		{
			HdDebug.Log(string.Format("Unable to Download Ignorable File:{0}  ", url));
			mFileDownloadManager.RemoveRequest(url);
			if (mFileDownloadCallbacksByUrl.ContainsKey (url))
			{
				mFileDownloadCallbacksByUrl.Remove(url);
			}
		}
		else
		{
			HdDebug.Warning(string.Format("Unable to Download File:{0}", url));
			Main.Instance.ShowNetworkPopup(LocaleManager.GetString("network_error"), LocaleManager.GetString("popupNoInternetConnectionText"), null);
		}
	}

	public int GetDownloadSizeRemainingBytesForUrls(string[] keys)
	{
		// Each key that is not yet queued counts its full manifest size, and queued ones are
		// summed by the manager's remaining count. For example, a 1000-byte unqueued file plus a
		// queued file with 400 bytes left gives 1400.
		var existingFileDownloadList = new List<string>();
		int remainingData = 0;
		foreach (string file in keys)
		{
			FileInfoInManifest fileInfo = mServerManifest.GetFileInfo(file);
			string versionedPath = GetVersionedFilePath(fileInfo.GetFileKey(), fileInfo.GetVersion());

			string url = HdUtils.Reduce<string>(HdConfigData.JoinUrl, HdConfigData.GetDownloadUrl(mS3FolderName), "files", versionedPath);
			if (!mFileDownloadManager.RequestExists(url))
                remainingData += fileInfo.GetSize();
			else
				existingFileDownloadList.Add(url);
		}
		
		return remainingData + mFileDownloadManager.GetDownloadSizeRemainingBytesForFiles(existingFileDownloadList);
	}

	public bool IsDownloading(string fileKey)
	{
		// Offline this always reports false. Online it checks whether a request exists for the
		// file's current versioned URL.
		bool offline = OfflineMode;
		if (!offline)
		{
			FileInfoInManifest info = mServerManifest.GetFileInfo(fileKey);
			string versionedPath = GetVersionedFilePath(info.GetFileKey(), info.GetVersion());
			string url = HdUtils.Reduce<string>(HdConfigData.JoinUrl, HdConfigData.GetDownloadUrl(mS3FolderName), "files", versionedPath);
			return mFileDownloadManager.RequestExists(url);
		}
		return false;
	}

	public void LoadFileAsync(string fileKey, Action<string> onComplete, bool canIgnore, bool isHighPriority)
	{
		bool offline = OfflineMode;
		// Before Ready the request is queued, and SetState replays it with canIgnore and
		// isHighPriority both false.
		if (State != eState.Ready)
		{
			AssetRequest request;
			request.mFileKey = fileKey.ToLower();
			request.mCallback = onComplete;
			mAssetRequestList.Add(request);
		}
		else
		{
			// check to see if asset is already in the cache.
			if (IsFileInLocalCache(fileKey, !offline))
			{
				// A cached file's callback runs synchronously with its versioned path. Online, the
				// local hash must also match the server's for the file to count as cached.
				HdDebug.Log("File already present in local manifest " + fileKey);
				if (onComplete != null)
				{
					onComplete(GetDownloadedFilePath(fileKey));
				}
			}
			else if (!offline)
			{
				HdDebug.Log("Asking to load from server " + fileKey);
				FileInfoInManifest fileInfo = mServerManifest.GetFileInfo(fileKey);
				// High-priority requests use Int32.MinValue, the counter's starting value.
				// Ordering by priority is left to the download manager.
				if (isHighPriority)
				{
					LoadFromServerAsync(fileInfo, Int32.MinValue, onComplete, canIgnore);
				}
				else
				{
					LoadFromServerAsync(fileInfo, mCurrentFilePriority++, onComplete, canIgnore);
				}
			}
			else if(!canIgnore)
			{
				// Offline misses never call onComplete, and only the non-ignorable ones are
				// logged.
				AddLogMessage(string.Format("File corresponding to requested filekey: {0} not in cache, nor could it be loaded from the server.", fileKey));
			}
		}
	}

	public int GetServerManifestVersion()
	{
		// Returns 0 until a manifest with a header has been loaded or downloaded.
		if (mServerManifest == null)
			return 0;

		var serverManifestHeader = mServerManifest.HeaderInfo;
		if (serverManifestHeader == null)
			return 0;

		return serverManifestHeader.Version;
	}

	public void InterruptDownloads()
	{
		if (GetDownloadJobCount() > 0)
		{
			mFileDownloadManager.InterruptDownloads();
		}
	}

	public int GetDownloadJobCount()
	{
		return mFileDownloadManager != null ? mFileDownloadManager.GetTotalJobCount() : 0;
	}

	private float GetDownloadSizeRemainingMB()
	{
		// Converts bytes to megabytes; for example, 3,145,728 bytes gives 3.0.
		return mFileDownloadManager != null ? (mFileDownloadManager.GetDownloadSizeRemainingBytes() / (1024.0f * 1024.0f)) : 0.0f;
	}

	public void ToggleCachingInfo()
	{
	}

	public string GetDownloadProgressString()
	{
		// Completed counts are the totals from the last sync minus what remains. For example, 10
		// files with 3 jobs left shows 7 of 10, and megabytes follow the same subtraction.
		string downloadFilesString = string.Format(LocaleManager.GetString("download_files"), mLastSyncTimeTotalDownloadFileCount - GetDownloadJobCount(), mLastSyncTimeTotalDownloadFileCount);
		string downloadSizeString = string.Format(LocaleManager.GetString("download_size"), mLastSyncTimeTotalUpdateSizeMB - GetDownloadSizeRemainingMB(), mLastSyncTimeTotalUpdateSizeMB);
		return string.Format("{0} {1}", downloadFilesString, downloadSizeString);
	}

	public void RenderDebugInfo()
	{
	}

	public string GetDownloadedFilePath(string fileKey)
	{
		// Looks only at the local manifest, so it returns null for a file whose download is
		// pending. It returns a path whether or not the file exists on disk.
		FileInfoInManifest fileInfo = mLocalManifest.GetFileInfo(fileKey);
		if (fileInfo == null)
		{
			return null;
		}
		return Path.Combine(LocalCachePath, GetVersionedFilePath(fileInfo.GetFileKey(), fileInfo.GetVersion()));
	}

	public bool IsFileUptoDate(string fileKey)
	{
		// The server hash is compared only when online.
		if (!IsFileInLocalCache(fileKey, !OfflineMode))
		{
			return false;
		}
		
		return true;
	}

	public bool IsFilePresentInLocalManifest(string fileKey)
	{
		// Reports false before Ready, even when the entry exists.
		if (State != eState.Ready)
			return false;
		// check to see if asset is already in the cache.
		if (mLocalManifest.GetFileInfo(fileKey) != null)
			return true;
		return false;
	}

	public int GetFileSizeFromServer(string fileKey)
	{
		// Returns 0 when there is no manifest, when State is not Ready, or when the key is
		// unknown.
		if (mServerManifest == null)
			return 0;

		if (State != eState.Ready)
			return 0;

		FileInfoInManifest fileInfo = mServerManifest.GetFileInfo(fileKey);
		if (fileInfo == null)
			return 0;

		return fileInfo.GetSize();
	}

	private bool IsLocallyCachedServerManifestUpToDate(int serverManifestVersion, float serverManifestTime)
	{
		// The path is built by concatenation, because LocalCachePath already ends with a slash.
		string manifestVersionPath = LocalCachePath + HdConfigData.ManifestVersionFileName;

		if (!File.Exists(manifestVersionPath))
			return false;

		InputFile file = new InputFile(manifestVersionPath);
	
		int localManifestVersion;
		float localManifestTime;
		
		if (!ReadManifestVersionData(file.Data, file.Length, out localManifestVersion, out localManifestTime))
		{
			return false;
		}

		// Both version and time must match exactly, so a new time with the same version still
		// forces a manifest download.
		if ((localManifestVersion != serverManifestVersion) || (localManifestTime != serverManifestTime))
			return false;

		string serverManifestPath = GetLocallyCachedserverManifestPath(serverManifestVersion);
		if (!File.Exists(serverManifestPath))
			return false;
	
		return true;
	}

	private string ClientAppVersion
	{
		get
		{
			return (HdBuildInfo.kVersion);
		}
	}

	private string SaveFileToCache(string fileKey, byte[] data)
	{
		// Every write, manifests included, passes the inside-cache check and throws
		// ArgumentException otherwise. FileMode.Create replaces an existing file.
		string filePath = LocalCachePath + fileKey;
		if (!IsPathInsideCache(filePath))
			throw new ArgumentException(string.Format("File key {0} resolves outside the cache folder.", fileKey), "fileKey");
		string fileDirectory = Path.GetDirectoryName(filePath);
		Directory.CreateDirectory(fileDirectory);
		
		using (FileStream stream = File.Open(filePath, FileMode.Create, FileAccess.Write))
		{
			stream.Write(data, 0, data.Length);
		}
		return filePath;
	}

	private void SetState(eState newState)
	{
		AddLogMessage(string.Format("Setting state from {0} to {1}.\n", State, newState));
		State = newState;
		// Only Ready has an action: unless the last fetch failed, queued requests are replayed and
		// then cleared. The replay goes through LoadFileAsync, which sees Ready and so does not
		// queue them again.
		switch (State)
		{
		case eState.Ready:
		{
			if (!mManifestVersionOrServerManifestReceiveFailed)
			{
				foreach (AssetRequest request in mAssetRequestList)
				{
					LoadFileAsync(request.mFileKey, request.mCallback, false, false);
				}
				mAssetRequestList.Clear();
				LastFileDownloadTime = System.DateTime.Now;
			}
			break;
		}
		}
	}

	public bool OfflineMode
	{
		// Recomputed on each read from config, reachability and the failure flag, so the value can
		// change between calls.
		get { return !HdConfigData.LoadDataFromServer || !Singleton<InternetReachability>.Instance.Reachable || mManifestVersionOrServerManifestReceiveFailed; }
	}

	public static string LocalCachePath
	{
		// Uses a forward slash with a trailing separator, because callers append keys directly to
		// this string.
		get { return string.Format("{0}/GameData/", Application.persistentDataPath); }
	}

	private static string LocalManifestFilePath
	{
		get { return LocalCachePath + HdConfigData.LocalManifestFileName; }
	}

	private bool IsCopyingCacheFiles
	{
		get { return mCopyJobList.Count > 0; }
	}

	private IEnumerator SyncCacheCo(bool offlineSwitch)
	{
		// A second call while a sync is running exits immediately.
		if (State == eState.SyncingCache)
		{
			HdDebug.Warning("A cache sync job is already in progress, discarding this attempt.");
			yield break;
		}

		SetState(eState.SyncingCache);

		if (offlineSwitch)
		{
			// Offline with the same client version as the manifest, nothing is copied. A null
			// manifest version means a fresh install, and the copy proceeds. A different version
			// stops with a popup and leaves State at SyncingCache.
			if (ClientAppVersion == mLocalManifest.ClientVersion)
			{
				SetState(eState.Ready);
				yield break;
			}

			if (mLocalManifest.ClientVersion == null)
			{
				AddLogMessage(string.Format("Detected new install so copying local cache across. Client version {0}.", ClientAppVersion));
			}
			else if ((ClientAppVersion != null) && (ClientAppVersion != mLocalManifest.ClientVersion))
			{
				AddLogMessage(string.Format("Detected updated client. Client version {0} is different to the local manifest client version {1} cannot proceed in offline mode.", ClientAppVersion, mLocalManifest.ClientVersion));
				Main.Instance.ShowNetworkPopup(LocaleManager.GetString("network_error"), LocaleManager.GetString("popupnointernetconnectiontext"), null);
				yield break;
			}
		}

		// Starts a separate coroutine; the loop below waits until that coroutine empties its job
		// list.
		CopyNewLocalFilestoCacheAsync(offlineSwitch);
		while (IsCopyingCacheFiles)
			yield return null;
		
		// Pruning and queuing update downloads happen only online. By this point the copy
		// coroutine has already set Ready and replayed queued requests.
		if (!offlineSwitch)
		{
			RemoveLocalFilesDeletedFromServer();
			UpdateLocalFilesBasedOnServerManifestAsync();
		}

		// Snapshot of queued jobs and bytes, used as the totals in GetDownloadProgressString.
		mLastSyncTimeTotalDownloadFileCount = GetDownloadJobCount();
		mLastSyncTimeTotalUpdateSizeMB = GetDownloadSizeRemainingMB();
		SetState(eState.Ready);
	}

	private void CopyNewLocalFilestoCacheAsync(bool offlineSwitch)
	{
		// The job list is rebuilt on each call before the copy coroutine starts, so
		// IsCopyingCacheFiles reads the new list.
		string bundlesDirPath = Path.Combine(Application.persistentDataPath, "Bundles");
		mCopyJobList = new List<CopyJob>();
		SetupLocalCacheCopyJobs_r(new DirectoryInfo(bundlesDirPath), bundlesDirPath, offlineSwitch);
		Main.Instance.StartCoroutine(UpdateLocalCacheCopyJobsCo(offlineSwitch));
	}

	private void SetupLocalCacheCopyJobs_r(DirectoryInfo dir, string srcRootDirectory, bool offline)
	{
		var files = dir.GetFiles("*")
						.Where(x => x.Extension.ToLower() != ".meta")
						.Where(x => (x.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
						.ToArray();
		foreach (var file in files)
		{
			var srcFilePath = file.FullName;
			// The key is the lowercased path relative to the root; for example, root /data/Bundles
			// and file /data/Bundles/Heroes/A.zip give heroes/a.zip.
			var fileKey = srcFilePath.Substring((srcRootDirectory.Length + 1)).ToLower();
			// Online, files that the server manifest does not list are not copied.
			if (!offline && mServerManifest.GetFileInfo(fileKey) == null)
				continue;

			// Make sure the file isn't already in the local manifest from a previous partial copy.
			if (mLocalManifest.GetFileInfo(fileKey) != null)
				continue;
			
			CopyJob copyJob = new CopyJob();
			copyJob.mFileKey = fileKey;
			copyJob.mSrcPath = srcFilePath;
			mCopyJobList.Add(copyJob);
		}

		foreach (var subDir in dir.GetDirectories())
			SetupLocalCacheCopyJobs_r(subDir, srcRootDirectory, offline);
	}

	private IEnumerator UpdateLocalCacheCopyJobsCo(bool offline)
	{
		var unzipTimes = new List<TimeSpan>();	
		DateTime startTime = System.DateTime.Now;
		foreach (CopyJob copyJob in mCopyJobList)
		{
			// For partial copies from previous runs, skip if the local copy is up to date with the server, but
			// copy into the cache if it's new.
			if (mLocalManifest.GetFileInfo(copyJob.mFileKey) != null)
				continue;

			string dstFilePath;
			int fileVersion;
			if (!offline)
			{
				// Online, a bundled copy whose hashes.json hash differs from the server's is
				// downloaded instead of copied. A matching copy is stored under the server's
				// version.
				FileInfoInManifest serverFileInfo = mServerManifest.GetFileInfo(copyJob.mFileKey);
				var serverHash = serverFileInfo.GetSha1HashDigest();
				string localHash;
				localHash = mSHA1ByFileKey[copyJob.mFileKey];
				if (!HdUtils.CompareSha1Hash(localHash, serverHash))
				{
					// Only download what files really need updation.
					LoadFromServerAsync(serverFileInfo, mCurrentFilePriority++, null, false);
					continue;
				}
				dstFilePath = Path.Combine(LocalCachePath, GetVersionedFilePath(serverFileInfo.GetFileKey(), serverFileInfo.GetVersion()));
				fileVersion = serverFileInfo.GetVersion();
			}
			else
			{
				// Offline copies are stored as version 0.
				dstFilePath = Path.Combine(LocalCachePath, GetVersionedFilePath(copyJob.mFileKey, 0));
				fileVersion = 0;
			}

			Directory.CreateDirectory(Path.GetDirectoryName(dstFilePath));
			// Any old file at the destination is removed before the copy or unzip.
			HdUtils.DeleteFileIfExists(dstFilePath);
			if (Path.GetExtension(copyJob.mSrcPath).ToLower() == ".zip")
			{
				DateTime unzipStartTime = DateTime.Now;
				// Zip sources are extracted straight to the versioned destination path.
				HdNativeUtils.Unzip(copyJob.mSrcPath, dstFilePath);
				unzipTimes.Add(DateTime.Now - unzipStartTime);
				HdDebug.Log(string.Format("unzipped {0} in {1}", copyJob.mSrcPath, DateTime.Now - unzipStartTime));
			}
			else
			{
				HdUtils.CopyFile(copyJob.mSrcPath, dstFilePath);
			}
			// Yields one frame per copied file, so a large copy is spread over many frames.
			yield return null;

			mLocalManifest.RemoveFileInfoIfExists(copyJob.mFileKey);
			long fileSize = new FileInfo(dstFilePath).Length;
			// The entry takes the bundled hash, the chosen version, priority -1 and the size on
			// disk. The manifest is saved after each file, so a partial copy is remembered on the
			// next run.
			FileInfoInManifest localManifestEntry = new FileInfoInManifest(copyJob.mFileKey, mSHA1ByFileKey[copyJob.mFileKey], fileVersion, -1, (int)fileSize);
			mLocalManifest.AddFileInfo(localManifestEntry);
			SaveLocalManifest();
		}
		// Emptying the list ends SyncCacheCo's wait loop on its next frame.
		mCopyJobList.Clear();

		// In the offline case try loading from this newly populated local manifest.
		// In the online case try loading from the newly synced manifest from the server.
		mLocalManifest.ClientVersion = ClientAppVersion;
		SaveLocalManifest();
		
		if (unzipTimes.Any())
		{
			HdDebug.Log("Unzip time total = " + unzipTimes.Aggregate((A, B) => A + B));
		}

		HdDebug.Log(string.Format("Initial cache copy completed in {0}.", DateTime.Now - startTime));
		// Sets Ready before SyncCacheCo continues, so queued requests are replayed before pruning
		// runs and update downloads are queued.
		SetState(eState.Ready);
		yield break;
	}

	private void RemoveLocalFilesDeletedFromServer()
	{
		// Iterates over a copy because entries are removed from the local manifest inside the
		// loop.
		Dictionary<string, FileInfoInManifest> localFilesByFileKey = new Dictionary<string, FileInfoInManifest>(mLocalManifest.GetFileInfosByFileKey());

		foreach (var pair in localFilesByFileKey)
		{
			FileInfoInManifest localFileInfo = pair.Value;
			string fileKey = localFileInfo.GetFileKey();
			string localFilePath = Path.Combine(LocalCachePath, GetVersionedFilePath(localFileInfo.GetFileKey(), localFileInfo.GetVersion()));
			if (mServerManifest.GetFileInfo(fileKey) == null)
			{
				AddLogMessage(string.Format("{0} is no longer in the server cache manifest.", fileKey));
				mLocalManifest.RemoveFileInfoIfExists(fileKey);
				// A file is deleted only if its path stays inside the cache, while its entry is
				// removed in either case.
				if (IsPathInsideCache(localFilePath))
					HdUtils.DeleteFileIfExists(localFilePath);
			}
		}
		SaveLocalManifest();
	}

	private List<FileInfoInManifest> GetFilesThatNeedUpdation(CacheManifest serverManifest)
	{
		List<FileInfoInManifest> filesToBeUpdated = new List<FileInfoInManifest>();
		// Reads the mServerManifest field.
		var serverFilesByFileKey = mServerManifest.GetFileInfosByFileKey();
		foreach (var pair in serverFilesByFileKey)
		{
			FileInfoInManifest serverFileInfo = pair.Value;

			if (IsFileInLocalCache(serverFileInfo.GetFileKey(), !OfflineMode))
				continue;

			// For example, a priority -1 file that is absent locally is skipped and left for
			// LoadFileAsync. The same file present locally with a different hash is queued, and a
			// priority 3 file that is absent is queued.
			int priority = serverFileInfo.GetPriority();

			// High priority files that are already in the local manifest are fine as they are from a fresh install or game client
			// update. These will only be non-local once a server file has been updated.

			if (priority < 0 && mLocalManifest.GetFileInfo(serverFileInfo.GetFileKey()) == null)
				continue;

			filesToBeUpdated.Add(serverFileInfo);
		}
		return filesToBeUpdated;
	}

	private void UpdateLocalFilesBasedOnServerManifestAsync()
	{
		var filesToBeUpdated = GetFilesThatNeedUpdation(mServerManifest);
		foreach (FileInfoInManifest fileInfo in filesToBeUpdated)
		{
			// Each file is queued with its manifest priority and no completion callback.
			LoadFromServerAsync(fileInfo, fileInfo.GetPriority(), null, false);
		}
	}

	private bool IsFileInLocalCache(string fileKey, bool checkServerVersion)
	{
		// A file counts as cached only if it has a local entry and a file on disk at its versioned
		// path. When checkServerVersion is set, its SHA1 must also match the server entry.
		FileInfoInManifest localFileInfo = mLocalManifest.GetFileInfo(fileKey);
		if (localFileInfo == null)
		{
			return false;
		}
		
		string localFilePath = GetDownloadedFilePath(fileKey);
		if (!File.Exists(localFilePath))
		{
			return false;
		}
		if (checkServerVersion)
		{
			FileInfoInManifest serverFileInfo = mServerManifest.GetFileInfo(fileKey);
			if (!HdUtils.CompareSha1Hash(localFileInfo.GetSha1HashDigest(), serverFileInfo.GetSha1HashDigest()))
			{
				return false;
			}
		}
		return true;
	}

	private void AddLogMessage(string message)
	{
	}

	private static bool IsPathInsideCache(string path)
	{
		// GetFullPath resolves .. segments, and the root keeps its trailing separator, so a
		// sibling folder such as GameData2 fails the ordinal prefix check.
		string root = Path.GetFullPath(LocalCachePath);
		string full = Path.GetFullPath(path);
		return full.StartsWith(root, StringComparison.Ordinal);
	}

	private string GetVersionedFilePath(string filePath, int version)
	{
		// Inserts _v{version} before the last period; for example, data/a.bin with 2 gives
		// data/a_v2.bin. A path with no period makes Insert throw ArgumentOutOfRangeException.
		string versionStr = string.Format("_v{0}", version);
		
		int lastPeriod = filePath.LastIndexOf('.');
		
		return filePath.Insert(lastPeriod, versionStr);
	}

	public static string ReadS3FolderMappingFile()
	{
		// Reads the s3build entry from s3mapping.json in persistentDataPath. A missing key throws
		// KeyNotFoundException.
		string jsonFilePath = Path.Combine(Application.persistentDataPath, "s3mapping.json");
		Dictionary<string, string> jsonData = HdUtils.DeserializeJsonFile<Dictionary<string, string>>(jsonFilePath);
		var s3Folder = jsonData["s3build"];
		return s3Folder;
	}
}
