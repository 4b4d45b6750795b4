// Stand-in for the maker's analytics plugin Zenmetor.Plugins.AStats (Flurry, MobileAppTracking, Nanigans,
// Kontagent, AdX): analytics are accepted and logged, nothing is sent anywhere.
using System;

namespace Zenmetor.Plugins.AStats
{
	public static class AStats
	{
		public static void Init()
		{
			Log("AStats", "Init");
		}

		internal static void Log(string service, string text)
		{
			UnityEngine.Debug.Log("[" + service + "] " + text);
		}

		public static class Flurry
		{
			public static void StartSession()
			{
				Log("Flurry", "StartSession");
			}

			public static void EndSession()
			{
				Log("Flurry", "EndSession");
			}

			public static void LogEvent(string eventName)
			{
				Log("Flurry", "LogEvent " + eventName);
			}
		}

		public static class MobileAppTracking
		{
			public static void Init()
			{
				Log("MobileAppTracking", "Init");
			}
		}

		public static class Nanigans
		{
			public static void Init(string userId)
			{
				Log("Nanigans", "Init " + userId);
			}
		}
	}

	public static class Kontagent
	{
		public static void Init()
		{
			AStats.Log("Kontagent", "Init");
		}
	}

	public static class AdX
	{
		public static void Init()
		{
			AStats.Log("AdX", "Init");
		}
	}
}
