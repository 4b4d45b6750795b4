// Stand-in for the maker's Flurry video-ad plugin Zenmetor.FlurryAds: no ad network here, so no ad is ever
// available and no reward is given.
using System;

namespace Zenmetor.FlurryAds
{
	public static class FlurryAds
	{
		public static event Action<uint> onReward;
		public static event Action onStarted;
		public static event Action onFinished;

		public static void SetUserID(string userId)
		{
			UnityEngine.Debug.Log("[FlurryAds] SetUserID " + userId);
		}

		public static void Init(string apiKey, string adSpace, uint reward)
		{
			UnityEngine.Debug.Log("[FlurryAds] Init " + adSpace + " (no ads)");
		}

		public static bool IsAvailable()
		{
			return false;
		}

		public static void Show()
		{
			UnityEngine.Debug.Log("[FlurryAds] Show: no ad");
		}
	}
}
