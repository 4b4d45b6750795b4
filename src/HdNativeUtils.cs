/*
 * The game's calls into the device: memory in use, preferred languages, native alerts, the store
 * page, and unzipping downloaded files. Alerts go to the Android bridge (AJavaTools) and the store
 * page is opened as a URL; unzipping uses the DotNetZip package.
 */
using System;
using System.Globalization;
using System.IO;
using Ionic.Zip;
using UnityEngine;

public static class HdNativeUtils
{
	// Extracts the archive's first file to dstPath (a file path). False if the archive can't be read.
	public static bool Unzip(string srcPath, string dstPath)
	{
		try
		{
			using (ZipFile zip = ZipFile.Read(srcPath))
			{
				foreach (ZipEntry entry in zip)
				{
					if (entry.IsDirectory)
					{
						continue;
					}
					using (FileStream output = File.Create(dstPath))
					{
						entry.Extract(output);
					}
					return true;
				}
			}
			HdDebug.Error(string.Format("Unzip: {0} holds no file.", srcPath));
		}
		catch (Exception exc)
		{
			HdDebug.Error(string.Format("Unzip of {0} failed: {1}", srcPath, exc.Message));
		}
		return false;
	}

	// Bytes of memory the process uses.
	public static int CurrentUsedMemory()
	{
		return (int)Math.Min(int.MaxValue, Environment.WorkingSet);
	}

	// Comma separated language codes, most preferred first.
	public static string PreferredLanguages()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			return AJavaTools.DeviceInfo.GetDeviceLanguage();
		}
		return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
	}

	public static void CreateAlert(string title, string message, string button)
	{
		AJavaTools.UI.ShowAlert(title, message, button);
	}

	public static void LaunchStoreForUpdate(string url)
	{
		Application.OpenURL(url);
	}
}
