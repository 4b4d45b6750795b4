using UnityEngine;
using System;
using System.Collections.Generic;

public class PackageDataManager
{
        private HdPackageMapData mPackageMapData;
        private bool mIsDownloadingPackage;
        private string mDownloadingPackage;
        private bool mIsDownloadInProgress;
        private int mDownloadedFileCount;
        private int mTotalFileCount;
        private float mDownloadedSizeMb;
        private float mTotalSizeMb;
        private List<string> mDownloadingPackageItems;
        private Dictionary<string, string> mDownloadingStoreItems;// StoreItem id as key and bundleKey as value

        public  PackageDataManager ()
        {			
                mPackageMapData = new HdPackageMapData ();
                mIsDownloadingPackage = false;
                mIsDownloadInProgress = false;
                mDownloadingStoreItems = new Dictionary<string, string> ();
                mDownloadingPackageItems = new List<string> ();
        }

        #region public methods

        public void Update (float deltaTime)
        {
                CheckAndUpdatePackageDownload ();
                UpdateDownloadInfo ();
        }

        public float GetPackageSizeInMB (string packageName)
        {
                List<string> fileNames = mPackageMapData.GetPackageFileList (packageName);
                int totalFileCount = fileNames.Count;
                int sizeInBytes = 0;
                for (int i = 0; i < totalFileCount; i++) {
                        string fName = fileNames [i];
                        string fileName = string.Format ("{0}{1}", BundleManager.Instance.GetBundlePath (fName), HdBundleConfigData.BundleFileExtension);
                        string url = string.Format ("{0}/{1}", HdBundleConfigData.ServerBundleFolder, fileName);
                        int downloadSizeBytes = Singleton<CacheManager>.Instance.GetFileSizeFromServer (url);
                        sizeInBytes += downloadSizeBytes;
                }
                float sizeInMb = sizeInBytes / (1024f * 1024f);
                return sizeInMb;
        }

        public bool CheckFilesInLocalManifest (string packageName)
        {
                List<string> fileNames = mPackageMapData.GetPackageFileList (packageName);

                for (int i = 0; i < fileNames.Count; i++) {
                        string fName = fileNames [i];
                        string fileName = string.Format ("{0}{1}", BundleManager.Instance.GetBundlePath (fName), HdBundleConfigData.BundleFileExtension);
                        string url = string.Format ("{0}/{1}", HdBundleConfigData.ServerBundleFolder, fileName);
                        // to check if this file is present in local manifest or not
                        if (!Singleton<CacheManager>.Instance.IsFilePresentInLocalManifest (url)) {
                                return false;
                        }
                }
                return true;
        }

        public bool DownloadPackage (string packageName)
        {
                mDownloadingPackage = packageName;
                mIsDownloadingPackage = true;

                // if offline, no need to download - because calculation will be false
                if (Singleton<CacheManager>.Instance.OfflineMode) {
                        return false;
                }
                mDownloadingPackageItems.Clear ();

                List<string> fileNames = mPackageMapData.GetPackageFileList (packageName);
                mDownloadedFileCount = 0;
                mTotalFileCount = fileNames.Count;
                int sizeInBytes = 0;
                int downloadedSizeinBytes = 0;
                for (int i = 0; i < mTotalFileCount; i++) {
                        string fName = fileNames [i];
                        string fileName = string.Format ("{0}{1}", BundleManager.Instance.GetBundlePath (fName), HdBundleConfigData.BundleFileExtension);
                        string url = string.Format ("{0}/{1}", HdBundleConfigData.ServerBundleFolder, fileName);
                        int downloadSizeBytes = Singleton<CacheManager>.Instance.GetFileSizeFromServer (url);

                        // to check if this file is present in local manifest or not
                        if (Singleton<CacheManager>.Instance.IsFilePresentInLocalManifest (url)) {
                                mDownloadedFileCount++;
                                downloadedSizeinBytes += downloadSizeBytes;
                                // since the file is present in the local, we don't required to download again
                                // so add it in downloaded file count
                        } else {
                                Singleton<CacheManager>.Instance.LoadFileAsync (url, OnBundleDownloaded, true, false);	
                                mDownloadingPackageItems.Add (url);
                        }
                        sizeInBytes += downloadSizeBytes;
                }
                mDownloadedSizeMb = downloadedSizeinBytes / (1024f * 1024f);
                mTotalSizeMb = sizeInBytes / (1024f * 1024f);
                mIsDownloadInProgress = true;

                // what if all file are present in local manifest
                // in that case we need to send finish task call back
                if (mDownloadedFileCount == mTotalFileCount) {
                        OnLabourDownloaded ();
                        return false;
                }
                return true;
        }

        public void AddToStoreDownloadingItem (string id, string bundleKey)
        {
                if (!mDownloadingStoreItems.ContainsKey (id)) {
                        mDownloadingStoreItems.Add (id, bundleKey);			
                }
        }

        public bool IsDownloadingItem (string id)
        {				
                return mDownloadingStoreItems.ContainsKey (id);
        }

        public string RemoveStoreItemFromDownloadingList (string bundleKey)
        {
                // first search key if it is not empty
                string id = null;
                foreach (var item in mDownloadingStoreItems) {
                        if (item.Value == bundleKey) {
                                id = item.Key;
                                mDownloadingStoreItems.Remove (item.Key);
                                return id;
                        }
                }
                return id;
        }

        public string GetStoreItemBundleKey (string id)
        {
                var bundleKey = string.Empty;
                if (!mDownloadingStoreItems.TryGetValue (id, out bundleKey)) {
                        return null;
                }
                return bundleKey;
        }
        #endregion

        #region private methods

        private void UpdateDownloadInfo ()
        {
                if (mIsDownloadInProgress) {
                        // what is the difference between total size and remaining
                        int downLoadSizeInBytes = Singleton<CacheManager>.Instance.GetDownloadSizeRemainingBytesForUrls (mDownloadingPackageItems.ToArray ());

                        // bug fix: if download size remaining becomes 0, but some items are present in the downloading package
                        // possibility is this will happen when internet connection is restored but downloading abort due to connection loss
                        // in that case we need to reinitiate a download again
                        if (downLoadSizeInBytes == 0 && mDownloadedFileCount != mTotalFileCount) {
                                DownloadPackage (mDownloadingPackage);
                                downLoadSizeInBytes = Singleton<CacheManager>.Instance.GetDownloadSizeRemainingBytesForUrls (mDownloadingPackageItems.ToArray ());
                        }
                        // download size remaining, previous download size
                        float downloadedSize = (downLoadSizeInBytes / (1024f * 1024.0f));
                        mDownloadedSizeMb = mTotalSizeMb - downloadedSize;
                }

                // for now just adding the code to update download status for world map
                int labourIndex = -1;
                if (!string.IsNullOrEmpty (mDownloadingPackage)) {
                        labourIndex = Main.Instance.playerProfile.LabourManager.GetLabourIndexByPackage (mDownloadingPackage);
                }

                var gameMode = Main.Instance.CurrentGameMode;

                if (gameMode != null && gameMode.Mode == GameMode.eMode.WorldMap) {
                        var worldMapMode = gameMode as FrontEndWorldMap;
                        if (worldMapMode.CurrentScreen == FrontEndWorldMap.eScreen.BattleSelect) {
                                // to update progress bar in dialogue box after download is finish
                                if (labourIndex == worldMapMode.WorldMapController.ShowingLabourIndex) {
                                        worldMapMode.WorldMapController.UpdatePackageDownloadInfo ();
                                }
                        }
                }
        }

        private void CheckAndUpdatePackageDownload ()
        {
                // bug fix: in local flow we need to check if there is a connection opened again
                // if web is connected, we need to redownload the package again
                // to make sure local flow works after internet connection opens
                if (Singleton<CacheManager>.Instance.OfflineMode) {
                        if (!string.IsNullOrEmpty(mDownloadingPackage)) {
                                if (mIsDownloadInProgress) {
                                        // set download flag false, since download is not in progress
                                        mIsDownloadInProgress = false;
                                        UnityEngine.Debug.Log("Internet not accessible when download package");
                                }
                        }
                } else {
                        if (!string.IsNullOrEmpty(mDownloadingPackage)) {
                                if (!mIsDownloadInProgress) {
                                        // here we can hanndle loading in progress, 
                                        // when a package is downloading we are trying to download another package 
                                        // after cancel again we need to download it again when come online
                                        DownloadPackage (mDownloadingPackage);
                                        UnityEngine.Debug.Log("Internet regained when download package");
                                }
                        }
                }
        }

        // For updating package status
        void OnBundleDownloaded (string path)
        {	
                if (!mDownloadingPackageItems.Contains (path)) {
                        Debug.Log(" File not found in downloading items ");
                        return;
                }
                mDownloadedFileCount++;
                mDownloadingPackageItems.Remove (path);

                // when downloading is done, need to check hendle this also and set view accordingly
                if (mDownloadedFileCount == mTotalFileCount) {
                        OnLabourDownloaded ();
                } else if (Singleton<CacheManager>.Instance.GetDownloadJobCount () == 0) { // to handle automated download is cancelled
                        DownloadPackage (mDownloadingPackage);
                }
        }

        void OnLabourDownloaded ()
        {
                Debug.Log(" Downloaded Package ");
                var labourIndex = Main.Instance.playerProfile.LabourManager.GetLabourIndexByPackage (mDownloadingPackage);
                Main.Instance.playerProfile.LabourManager.AllLabours [labourIndex].BundleDownloadedState = Labour.eDownloadState.Completed;

                // Here we need to show custom notification, 
                // But it shouldn't be shown, when game is in frontend worldmap and mission select is shown for the labour we have just downloaded
                var showNotification = CreateMapOrCheckNotification (labourIndex);
                // reset flags, stop downloading, now any download can be initiated
                mIsDownloadingPackage = false;
                mDownloadingPackage = String.Empty;
                mIsDownloadInProgress = false;

                // show custom notification if user is playing level
                // user is still inside level
                if (showNotification) {
                        var message = string.Format (LocaleManager.GetString("downloaded_labour"), labourIndex + 1);
                        Singleton<HdInGameNotification>.Instance.AddNotication (message, false, Notification.Type.InGame);
                        Debug.Log(" show popup notification ");
                }
        }

        private bool CreateMapOrCheckNotification (int labourIndex)
        {
                bool playNotification = true;
                var gameMode = Main.Instance.CurrentGameMode;

                // Here we need to show custom notification, 
                // But it shouldn't be shown, when game is in frontend worldmap and mission select is shown for the labour we have just downloaded
                if (gameMode != null && gameMode.Mode == GameMode.eMode.WorldMap) {
                        var worldMapMode = gameMode as FrontEndWorldMap;
                        // to update progress bar in dialogue box after download is finish
                        if (worldMapMode.CurrentScreen == FrontEndWorldMap.eScreen.BattleSelect) {
                                // to handle the case, when package dot and dashed line is still showing due to on complete called earlier
                                // so need to void that line
                                if (labourIndex == worldMapMode.WorldMapController.ShowingLabourIndex) {
                                        worldMapMode.WorldMapController.SetStatusOfDottedLine (false);
                                        // to show next mission on map, when downloading of previous labour is finished
                                        worldMapMode.WorldMapController.ShowNextMisson (0);

                                        Labour labour = null;
                                        if (labourIndex > 0) {
                                                labour = Main.Instance.playerProfile.LabourManager.GetLabour (labourIndex - 1);
                                        }
                                        // show in progress dialog
                                        if (labour != null && !labour.IsLabourCompleted ()) {
                                                worldMapMode.WorldMapController.PackageIsDownloaded ();
                                        }
                                        playNotification = false;
                                }
                        }
                }
                return playNotification;
        }

        #endregion

        #region public properties	
        public HdPackageMapData PackageMapData {
                get {
                        return mPackageMapData;
                }
        }

        public int DownloadedFileCount {
                get { return mDownloadedFileCount; }
        }

        public int TotalFileCount {
                get { return mTotalFileCount; }
        }


        public float DownloadedSizeMb {
                get { return mDownloadedSizeMb; }
        }

        public float TotalSizeMb {
                get { return mTotalSizeMb; }
        }

        public bool IsDownloadingPackage {
                get { return mIsDownloadingPackage; }
        }

        public bool IsDownloadInProgress {
                get { return mIsDownloadInProgress; }
        }
        #endregion
}
