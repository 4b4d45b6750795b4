using System;
using System.IO;

// class to store the configuration data
public class HdConfigData
{
    public static string[] SupportedLanguages = new string[] { "English" };

    public static string GameName { get { return "hercules"; } }
    public static string Version { get { return "0.0.3"; } }

    private static string BaseDirectory()
    {
        return Directory.GetParent( UnityEngine.Application.dataPath ).FullName;
    }

    public static int ScreenSleepTimeout { get { return -1; } }

    public static string ServerURL { get { return Singleton<DebugSettings>.Instance.Settings.GetString("content_server_url").Value; } }
    public static string Bucket { get { return "example-bucket"; } }
    public static string StagingFolder { get { return "prod"; } }

    public static string Platform { get { return "XPlatform"; } }

    // these are the files that will have the version numbers for the downloaded
    public static string ManifestVersionFileName { get { return "manifest_version.json"; } }
    public static string LocalManifestFileName { get { return "manifest_local.json"; } }
    public static bool LoadDataFromServer { get { return true; } }

    public static string GetDownloadUrl( string folderName)
    {
      return HdUtils.Reduce<string>(JoinUrl, new string[]{ ServerURL, Bucket, Platform, folderName, StagingFolder });
    }

    // Joins two parts of a download URL with '/', whatever the platform's path separator.
    public static string JoinUrl(string left, string right)
    {
      return left + "/" + right;
    }
}
