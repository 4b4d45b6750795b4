/*
 * Thin queries over Unity's Application and SystemInfo: platform checks, an iPad test by
 * device-model prefix, and standard data paths.
 */
using System;
using System.IO;
using UnityEngine;

public static class PlatformUtils
{
	public static bool IsIos()
	{
		return (Application.platform == RuntimePlatform.IPhonePlayer);
	}

	public static bool IsEditor()
	{
		// Only the macOS and Windows editors count.
		return (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor);
	}
	
	public static bool IsIpadFamily()
	{
		if (!IsIos())
		{
			return false;
		}

		string model = SystemInfo.deviceModel;
		if (model.Substring(0, 4) == "iPad")
		{
			return true;
		}

		return false;
	}

	public static string GetStreamingAssetsPath()
	{
		string streamPath = Application.streamingAssetsPath;

		return streamPath;
	}

	public static string GetPersistentDataPath()
	{
		string perPath = Application.persistentDataPath;

		return perPath;
	}

	public static string GetApplicationRootPath()
	{
		string[] splitPath = Application.dataPath.Split( new[] {Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar} );
		// Dropping the last segment gives the folder that holds the data folder: "/a/b/Game_Data"
		// becomes "/a/b", rejoined with the platform separator.
		Array.Resize(ref splitPath, splitPath.Length - 1);
		
		string retVal = String.Join(Path.DirectorySeparatorChar.ToString(), splitPath);
		return retVal;
	}

	public static bool IsHighGenerationIpad()
	{
		return false;
	}
}
