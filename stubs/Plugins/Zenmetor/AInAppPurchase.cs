// Stand-in for the maker's billing plugin Zenmetor.Plugins.AInAppPurchase: there is no app store on this
// machine, so billing stays unpaid (nothing is bought, no key, no receipt); the store's own pages (more
// games, rate the game) are only logged.
using System;

namespace Zenmetor.Plugins.AInAppPurchase
{
	public enum StoreCapability
	{
		GetReview,
		MoreGames,
		GetMoreGames,
		Sponsorpay,
	}

	public static class AInAppPurchase
	{
		public static void Init()
		{
			UnityEngine.Debug.Log("[AInAppPurchase] Init (no store: unpaid)");
		}

		// Answers a purchase: (paid, transaction id, receipt). Unpaid, it has no transaction and no receipt.
		public static void Purchase(string productId, Action<bool, string, string> onDone)
		{
			UnityEngine.Debug.Log("[AInAppPurchase] Purchase " + productId + ": no payment, cancelled");
			onDone(false, null, null);
		}
	}

	public static class Marketplace
	{
		// The store can show its own pages; offer walls such as Sponsorpay are an ad service and absent.
		public static bool IsSupported(StoreCapability capability)
		{
			return capability != StoreCapability.Sponsorpay;
		}

		public static void LaunchRateTheGame()
		{
			UnityEngine.Debug.Log("[Marketplace] LaunchRateTheGame: store page not available here");
		}

		public static void LaunchGetMoreGames()
		{
			UnityEngine.Debug.Log("[Marketplace] LaunchGetMoreGames: store page not available here");
		}
	}
}
