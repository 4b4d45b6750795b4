// Stand-in for the maker's Android bridge AJavaTools (device info, build properties, native alerts, backup,
// file paths): answers from this machine and from settings of the stand-in. A native alert has nobody to
// press its buttons, so it stays pending until the start or a test answers it (AnswerAlert), which sends
// the button code to the named object as the Android side would.
using System;
using System.Globalization;
using UnityEngine;

public static class AJavaTools
{
	public static void Init(GameObject listener)
	{
		UnityEngine.Debug.Log("[AJavaTools] Init");
	}

	public static class DeviceInfo
	{
		public static int GetScreenWidth()
		{
			return Screen.width;
		}

		public static int GetScreenHeight()
		{
			return Screen.height;
		}

		private static CultureInfo Language()
		{
			CultureInfo culture = CultureInfo.CurrentUICulture;
			while (!culture.IsNeutralCulture && culture.Parent != CultureInfo.InvariantCulture)
			{
				culture = culture.Parent;
			}
			return culture.Equals(CultureInfo.InvariantCulture) ? new CultureInfo("en") : culture;
		}

		// Two-letter code of the device language, e.g. "en", "it".
		public static string GetDeviceLanguage()
		{
			return Language().TwoLetterISOLanguageName;
		}

		// The device language as the game reads it: "en" for English, "zhcn" or "zhhk" for Chinese, else the
		// language's English name, e.g. "French".
		public static string GetDeviceLocale()
		{
			CultureInfo language = Language();
			switch (language.TwoLetterISOLanguageName)
			{
				case "en":
					return "en";
				case "zh":
					return CultureInfo.CurrentUICulture.Name.EndsWith("HK") ? "zhhk" : "zhcn";
				default:
					return language.EnglishName;
			}
		}
	}

	public static class Properties
	{
		// The store flavour of the build: "google", "amazon" or "tstore".
		public static string BuildStore = "google";

		public static bool IsBuildAmazon()
		{
			return BuildStore == "amazon";
		}

		public static bool IsBuildGoogle()
		{
			return BuildStore == "google";
		}

		public static bool IsBuildTStore()
		{
			return BuildStore == "tstore";
		}

		public static string GetBuildTag()
		{
			return BuildStore;
		}
	}

	public static class GameInfo
	{
		public static string VersionName = "1.0.0";

		public static string GetVersionName()
		{
			return VersionName;
		}

		public static string GetFilesPath()
		{
			return Application.persistentDataPath;
		}

		public static string GetExternalFilesPath()
		{
			return Application.persistentDataPath;
		}
	}

	public static class Util
	{
		private const string kLastVersionKey = "AJavaTools.LastLaunchedVersion";
		private static int sFirstLaunch = -1;

		public static void VerifySignature()
		{
			UnityEngine.Debug.Log("[AJavaTools] VerifySignature: no package signature on this machine");
		}

		// True on every launch of a version that has not been launched before on this device.
		public static bool IsFirstLaunchThisVersion()
		{
			if (sFirstLaunch < 0)
			{
				sFirstLaunch = PlayerPrefs.GetString(kLastVersionKey, string.Empty) == GameInfo.VersionName ? 0 : 1;
				PlayerPrefs.SetString(kLastVersionKey, GameInfo.VersionName);
				PlayerPrefs.Save();
			}
			return sFirstLaunch == 1;
		}

		public static void RelaunchGame(int delayMs)
		{
			UnityEngine.Debug.Log("[AJavaTools] RelaunchGame in " + delayMs + " ms: the stand-in cannot restart the program");
		}
	}

	public static class Backup
	{
		public static void DataChanged()
		{
			UnityEngine.Debug.Log("[AJavaTools] Backup.DataChanged");
		}

		public static void RequestRestore()
		{
			UnityEngine.Debug.Log("[AJavaTools] Backup.RequestRestore: no backup service, nothing restored");
		}
	}

	public static class UI
	{
		public class Alert
		{
			public string ObjectName;
			public string Method;
			public string Title;
			public string Message;
			public string Positive;
			public string Negative;
			public string Neutral;
			public bool IsExitPrompt;
		}

		private static Alert sPending;

		// The alert on screen, or null.
		public static Alert PendingAlert { get { return sPending; } }

		// Android string resources are not on this machine: the key is its own text.
		public static string GetString(string key)
		{
			return key;
		}

		public static void ShowAlert(string title, string message, string button)
		{
			Show(new Alert { Title = title, Message = message, Positive = button });
		}

		public static void ShowAlert(string objectName, string method, string title, string message, string positive, string negative, string neutral)
		{
			Show(new Alert { ObjectName = objectName, Method = method, Title = title, Message = message, Positive = positive, Negative = negative, Neutral = neutral });
		}

		public static void ShowExitPrompt(string objectName, string method)
		{
			Show(new Alert { ObjectName = objectName, Method = method, Title = "Exit", IsExitPrompt = true });
		}

		private static void Show(Alert alert)
		{
			sPending = alert;
			UnityEngine.Debug.Log("[AJavaTools] alert: " + alert.Title + " / " + alert.Message + " [" + alert.Positive + "|" + alert.Negative + "|" + alert.Neutral + "]");
		}

		// Presses a button of the pending alert (an AndroidUtils.ButtonCodes value). The exit prompt's
		// positive button quits the application.
		public static void AnswerAlert(int code)
		{
			Alert alert = sPending;
			sPending = null;
			if (alert == null)
			{
				return;
			}
			if (alert.IsExitPrompt && code == (int)AndroidUtils.ButtonCodes.BUTTON_POSITIVE)
			{
				Application.Quit();
				return;
			}
			if (!string.IsNullOrEmpty(alert.ObjectName) && !string.IsNullOrEmpty(alert.Method))
			{
				GameObject target = GameObject.Find(alert.ObjectName);
				if (target != null)
				{
					target.SendMessage(alert.Method, code.ToString(), SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
