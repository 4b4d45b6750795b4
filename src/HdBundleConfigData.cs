/*
 * Static settings for downloading and caching asset bundles: local folders under
 * Application.persistentDataPath, server folder and file extensions, and the server poll interval.
 */
using System;
using System.IO;
using UnityEngine;

// this class configures the setting needed to download and cache bundles
public class HdBundleConfigData
{
	public HdBundleConfigData()
    {

    }

    // directories
    public static string BundleSaveDirectory { get { return Path.Combine(Application.persistentDataPath, "Bundles/bundles"); } }
    public static string DataBundlePrefabPath { get { return "Assets/Content/DataBundlePrefab.prefab"; } }
    public static string ServerBundleFolder { get { return "bundles"; } }
    public static string BundleFileExtension { get { return ".zip"; } }
    public static string LocalCacheFolder { get { return string.Format("{0}/{1}", Application.persistentDataPath, "Bundles"); } }
    /// <summary>
    /// Resolves to the same place as BundleSaveDirectory, built with a '/' format instead of
    /// Path.Combine, and sits inside LocalCacheFolder.
    /// </summary>
    public static string LocalBundleFolder { get { return string.Format("{0}/{1}", Application.persistentDataPath, BundleFolder); } }
    public static string BundleFolder { get { return "Bundles/bundles"; } }
    public static string CustomAssetFileExtension { get { return ".asset"; } }
    public static string VersionKey { get { return "UnityVersion"; } }

    public static bool UncompressedLocalAssetBundles
    {
        get { return true; }
    }
	
    public static TimeSpan ServerPollInterval
    {
	    get
        {
		    // A fresh 30-minute TimeSpan is created on every read.
		    return new TimeSpan(0/*hours*/, 30/*minutes*/, 0/*seconds*/);
	    }
    }
}
