/*
 * Adapts AdColony V4VC rewarded videos to IProviderImpl. The first instance configures the SDK
 * with its zones, subscribes its own result handler, and records the debug text; later instances
 * skip all of that. Activate and Deactivate attach and detach the video started/finished handlers,
 * which forward to this instance's events. Availability and expected reward are read from the SDK
 * on each call.
 */
using UnityEngine;
using System;
using Zenmetor.VideoAds.Providers;

namespace Zenmetor.VideoAds.Internal
{
	public class AdColonyProviderImpl : IProviderImpl
	{
		
		#region fields
		/// <summary>
		/// Process-wide: only the first constructed instance configures AdColony and subscribes its
		/// result handler, so later instances never receive onReward from the SDK.
		/// </summary>
		private static bool _adColonyInitialized = false;
		private class Logger : LoggerSingleton<Logger>
		{
			public Logger() { SetLoggerName("Package.VideoAds.AdColonyProviderImpl"); }
		}
		#endregion //fields
		
		#region API
		public AdColonyProviderImpl( string adColonyAppVersion, string adColonyAppId, string adColonyZoneId )
			: this( adColonyAppVersion, adColonyAppId, adColonyZoneId, null ) { }
		public AdColonyProviderImpl( string adColonyAppVersion, string adColonyAppId, string adColonyZoneId, string userId )
			: this( adColonyAppVersion, adColonyAppId, adColonyZoneId, userId, null ) { }
		public AdColonyProviderImpl( string adColonyAppVersion, string adColonyAppId, string adColonyZoneId, string userId, string[] additionalZonesToInit )
		{
			if( !_adColonyInitialized )
			{
				if( userId != null )
				{
					AdColony.SetCustomID( userId );
				}
				
				// The main zone goes last: extra zones [a, b] with main zone m give [a, b, m];
				// with no extras the array is just [m].
				var allZones = new string[] { adColonyZoneId };
				if( additionalZonesToInit != null && additionalZonesToInit.Length > 0 )
				{
					allZones = new string[additionalZonesToInit.Length + 1];
					Array.Copy( additionalZonesToInit, allZones, additionalZonesToInit.Length );
					allZones[additionalZonesToInit.Length] = adColonyZoneId;
				}
				
				AdColony.Configure( adColonyAppVersion, adColonyAppId, allZones );
				AdColony.OnV4VCResult += AdColonyResultDelegate;
				// Static, so every instance's debugInfo shows the first configuration.
				_debugInfo = "\nAdColony" +
					"\nAppVersion:" + adColonyAppVersion +
					"\nApplication Id:" + adColonyAppId +
					"\nZone Id:" + adColonyZoneId +
					( userId != null ? "\nUser Id:" + userId : string.Empty );
				
				_adColonyInitialized = true;
				if( additionalZonesToInit != null && additionalZonesToInit.Length > 0 )
				{
					foreach( var s in additionalZonesToInit )
					{
					}
				}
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
			AdColony.OnVideoStarted += AdColonyVideoStarted;
			AdColony.OnVideoFinished += AdColonyVideoFinished;
		}
		
		public void Deactivate()
		{
			AdColony.OnVideoStarted -= AdColonyVideoStarted;
			AdColony.OnVideoFinished -= AdColonyVideoFinished;
		}
		
		public void Show()
		{
			if( AdColony.IsV4VCAvailable() )
			{
				AdColony.ShowV4VC( false );
			}
			else
			{
				Logger.instance.Debug( "VerifyAndShow called but not available!" );
			}
		}
		
		/// <summary>
		/// Also requires a non-zero reward, so a video that grants nothing counts as unavailable.
		/// </summary>
		public bool isAvailable { get { return AdColony.IsV4VCAvailable() && GetExpectedReward() != 0; } }
		public uint GetExpectedReward()
		{
			return (uint)AdColony.GetV4VCAmount();
		}
		#endregion //IProviderImpl implementation
		
		#region event handlers
		private void AdColonyVideoStarted()
		{
			if( onStarted != null ) { onStarted(); }
		}
		
		private void AdColonyVideoFinished()
		{
			if( onFinished != null ) { onFinished(); }
		}
		
		private void AdColonyResultDelegate( bool success, string name, int amount  )
		{
			Logger.instance.Debug( "AdColony result. Success: {0}, name: {1}, amount: {2}", success.ToString(), name, amount );
			// Failed results are only logged; successful ones pass the int amount to subscribers
			// cast to uint.
			if( success && onReward != null ) { onReward( (uint)amount ); }
		}
		#endregion //event handlers
	}
}
