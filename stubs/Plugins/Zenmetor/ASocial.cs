// Stand-in for the maker's social plugin Zenmetor.Plugins.ASocial (Google Play Game Services and Amazon
// GameCircle with their cloud saves): there is no sign-in service on this machine, so the player is never
// signed in, sign-in attempts fail through the plugin's events and the cloud holds no data.
using System;

namespace Zenmetor.Plugins.ASocial
{
	public class CloudDataLoadedEventArgs : EventArgs
	{
		private readonly byte[] mData;
		private readonly string mDescriptor;

		public byte[] GetRawSaveData()
		{
			return mData;
		}

		public string GetDescriptor()
		{
			return mDescriptor;
		}
	}

	public class CloudConflictEventArgs : EventArgs
	{
		private readonly string mCloudData;

		public string GetCloudData()
		{
			return mCloudData;
		}
	}

	public static class PlayGameServices
	{
		public static event EventHandler onConnectedToPGSHandler;
		public static event EventHandler onDisconnectedFromPGSHandler;
		public static event EventHandler onConnectionToPGSFailed;
		public static event EventHandler onCloudLoadNoDataHandler;
		public static event EventHandler onCloudLoadNetworkErrorHandler;
		public static event EventHandler<CloudDataLoadedEventArgs> onCloudLoadSuccessHandler;
		public static event EventHandler<CloudDataLoadedEventArgs> onCloudLoadSuccessPostConflictResolutionHandler;
		public static event EventHandler<CloudConflictEventArgs> onCloudConflictHandler;

		public static bool IsSignedIn { get { return false; } }

		private static void Log(string text)
		{
			UnityEngine.Debug.Log("[PlayGameServices] " + text);
		}

		private static void SignInFailed()
		{
			Log("sign-in failed: no sign-in service");
			if (onConnectionToPGSFailed != null)
			{
				onConnectionToPGSFailed(null, EventArgs.Empty);
			}
		}

		public static void Initialize(bool requestAppState, bool requestPlus, int maxConflictRetries)
		{
			Log("Initialize");
			SignInFailed();
		}

		public static void SignIn()
		{
			SignInFailed();
		}

		public static string GetDisplayName()
		{
			return string.Empty;
		}

		public static void LoadFromCloud()
		{
			Log("LoadFromCloud: no data");
			if (onCloudLoadNoDataHandler != null)
			{
				onCloudLoadNoDataHandler(null, EventArgs.Empty);
			}
		}

		public static void ResolveConflict(bool useCloud)
		{
			Log("ResolveConflict: no conflict");
		}

		/// <summary>
		/// The data is dropped, so a later LoadFromCloud still reports no data. Google Play's cloud
		/// save would keep it for this player across devices.
		/// </summary>
		public static void SaveToCloud(string descriptor, byte[] data)
		{
			Log("SaveToCloud: not signed in, nothing saved");
		}

		public static void UpdateProgress(string achievementId, float percent)
		{
			Log("UpdateProgress " + achievementId + ": not signed in");
		}

		public static void SubmitScore(string leaderboardId, int score)
		{
			Log("SubmitScore " + leaderboardId + ": not signed in");
		}

		public static void ShowLeaderboards()
		{
			Log("ShowLeaderboards: not signed in");
		}

		public static void ShowAchievements()
		{
			Log("ShowAchievements: not signed in");
		}
	}

	public static class Amazon
	{
		public static bool IsSignedIn()
		{
			return false;
		}

		public static byte[] GetServerData()
		{
			return null;
		}

		public static void Sync(string descriptor, byte[] data)
		{
			UnityEngine.Debug.Log("[Amazon] Sync: not signed in, nothing saved");
		}

		public static void ShowLeaderBoards()
		{
			UnityEngine.Debug.Log("[Amazon] ShowLeaderBoards: not signed in");
		}
	}
}
