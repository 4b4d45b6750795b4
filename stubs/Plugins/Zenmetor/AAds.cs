// Stand-in for the maker's ad plugin Zenmetor.Plugins.AAds (ChartBoost, PlayHaven, Gifting, SponsorPay,
// VideoAds, TrialPay, Advertising, local notifications): there is no ad network on this machine, so every
// call is accepted and logged, no ad is shown and no reward is ever given.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Plugins.AAds
{
	public interface IReward
	{
		int Amount { get; }
		string Type { get; }
		void Confirm();
	}

	public class RewardsReceivedEventArgs : EventArgs
	{
		private readonly List<IReward> mRewards;
		private readonly bool mSuccessful;

		public IEnumerable<IReward> Rewards { get { return mRewards; } }
		public bool Successful { get { return mSuccessful; } }
	}

	internal static class AdsLog
	{
		public static void Log(string service, string text)
		{
			UnityEngine.Debug.Log("[" + service + "] " + text);
		}
	}

	public static class AAds
	{
		public static void Init(GameObject listener)
		{
			AdsLog.Log("AAds", "Init (no ad network: no ad, no reward)");
		}

		public static class ChartBoost
		{
			public static void Init()
			{
				AdsLog.Log("ChartBoost", "Init");
			}

			// The back key closes an open interstitial; none is ever open here.
			public static bool BackKeyReceived()
			{
				return false;
			}
		}

		public static class PlayHaven
		{
			public static event EventHandler<RewardsReceivedEventArgs> RewardsReceived;

			public static void Init(string listenerName)
			{
				AdsLog.Log("PlayHaven", "Init, listener " + listenerName);
			}
		}
	}

	public static class Gifting
	{
		public static event EventHandler<RewardsReceivedEventArgs> RewardsReceived;

		// Gifting is an Android service: the button is offered there, but Launch shows nothing.
		public static bool Supported { get { return UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android; } }

		public static void Init()
		{
			AdsLog.Log("Gifting", Supported ? "Init" : "Init (not supported)");
		}

		public static void Launch()
		{
			AdsLog.Log("Gifting", "Launch: no gifting service here, nothing shown");
		}
	}

	public static class SponsorPay
	{
		public static event EventHandler<RewardsReceivedEventArgs> RewardsReceived;

		public static void Init()
		{
			AdsLog.Log("SponsorPay", "Init");
		}

		public static void QueryRewards()
		{
			AdsLog.Log("SponsorPay", "QueryRewards: no rewards");
		}
	}

	public static class VideoAds
	{
		public static event EventHandler<RewardsReceivedEventArgs> RewardsReceived;

		public static void Init()
		{
			AdsLog.Log("VideoAds", "Init (no video ads)");
		}
	}

	public static class TrialPay
	{
		public static event Action onOfferwallClosed;
		public static event Action<uint> onReward;

		public static void Init(string integrationCode, bool enabled)
		{
			AdsLog.Log("TrialPay", "Init " + integrationCode);
		}

		// No offer wall can be shown: it closes at once and gives no reward.
		public static void OpenOfferwall()
		{
			AdsLog.Log("TrialPay", "OpenOfferwall: no offer wall, closed");
			if (onOfferwallClosed != null)
			{
				onOfferwallClosed();
			}
		}
	}

	public static class Advertising
	{
		public static void ShowInterstitial(string placement)
		{
			AdsLog.Log("Advertising", "ShowInterstitial " + placement + ": no ad");
		}

		public static void LaunchGetFreeCredits()
		{
			AdsLog.Log("Advertising", "LaunchGetFreeCredits: no offer wall");
		}
	}

	// Android local notifications; there is no notification bar here, so the calls are logged.
	public static class ANotificationManager
	{
		public static void Init(string smallIcon)
		{
			AdsLog.Log("ANotificationManager", "Init");
		}

		public static void ClearActiveNotifications()
		{
			AdsLog.Log("ANotificationManager", "ClearActiveNotifications");
		}

		public static void ClearScheduledNotifications()
		{
			AdsLog.Log("ANotificationManager", "ClearScheduledNotifications");
		}
	}
}
