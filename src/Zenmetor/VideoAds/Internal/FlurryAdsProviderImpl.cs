/*
 * Adapts the FlurryAds wrapper to IProviderImpl. The first instance sets the optional user id,
 * initialises the SDK with key, ad space and reward amount, hooks its reward handler and records
 * debug text; later instances do nothing in the constructor. Activate and Deactivate attach and
 * detach start/finish forwarding. Availability comes from the SDK, while the expected reward is a
 * fixed 1.
 */
using System;
using Zenmetor.VideoAds.Providers;
using Zenmetor.FlurryAds;

namespace Zenmetor.VideoAds.Internal
{
	public class FlurryAdsProviderImpl : IProviderImpl
	{
		#region fields
		/// <summary>
		/// Process-wide guard: later instances ignore their arguments, and only the first
		/// instance's ResultDelegate receives rewards.
		/// </summary>
		private static bool _flurryAdsInitialized = false;
		private class Logger : LoggerSingleton<Logger>
		{
			public Logger() { SetLoggerName("Package.VideoAds.FlurryAdsProviderImpl"); }
		}
		#endregion //fields
	
		#region API
		public FlurryAdsProviderImpl( string apiKey, string adSpaceName, uint rewardAmount )
			: this( apiKey, adSpaceName, rewardAmount, null ) { }
		public FlurryAdsProviderImpl( string apiKey, string adSpaceName, uint rewardAmount, string userId )
		{
			if( !_flurryAdsInitialized )
			{
				if( userId != null )
				{
					FlurryAds.FlurryAds.SetUserID( userId );
				}
				
				FlurryAds.FlurryAds.Init( apiKey, adSpaceName, rewardAmount );
				FlurryAds.FlurryAds.onReward += ResultDelegate;
				_debugInfo = "\nFlurryAds" +
					"\nApiKey:" + apiKey +
					"\nAdSpaceName:" + adSpaceName +
					"\nReward amount:" + rewardAmount +
					( userId != null ? "\nUser Id:" + userId : string.Empty );
				
				_flurryAdsInitialized = true;
			}
		}
		#endregion //API

		#region events
		public event Action onStarted;
		public event Action onFinished;
		public event Action<uint> onReward;
		#endregion //events

		#region properties
		private static string _debugInfo = string.Empty;
		public string debugInfo{ get { return _debugInfo; } }
		#endregion //properties
						
		#region IProviderImpl implementation
		public void Activate()
		{
			FlurryAds.FlurryAds.onStarted += FlurryAdsStarted;
			FlurryAds.FlurryAds.onFinished += FlurryAdsFinished;
		}
		
		public void Deactivate()
		{
			FlurryAds.FlurryAds.onStarted -= FlurryAdsStarted;
			FlurryAds.FlurryAds.onFinished -= FlurryAdsFinished;
		}
		
		public void Show()
		{
			if( FlurryAds.FlurryAds.IsAvailable() )
			{
				FlurryAds.FlurryAds.Show();
			}
			else
			{
				Logger.instance.Debug( "VerifyAndShow called but not available!" );
			}
		}
		
		/// <summary>
		/// Unlike the AdColony version, a fixed reward of 1 means availability depends only on the
		/// SDK.
		/// </summary>
		public bool isAvailable { get { return FlurryAds.FlurryAds.IsAvailable(); } }
		public uint GetExpectedReward()
		{
			// Flurry currently returns the amount in the reward callback and does not have a mechanism to allow querying
			// the amount otherwise.
			return 1;
		}
		#endregion //IProviderImpl implementation

		#region event handlers
		private void FlurryAdsStarted()
		{
			if( onStarted != null ) { onStarted(); }
		}
		
		private void FlurryAdsFinished()
		{
			if( onFinished != null ) { onFinished(); }
		}
		
		private void ResultDelegate( uint amount )
		{
			// Forwards every reported amount with no success check.
			if( onReward != null ) { onReward( amount ); }
		}
		#endregion //event handlers
	}
}
