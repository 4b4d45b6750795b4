/*
 * Static wrapper for AdX tracking: initialization, named actions and purchases are forwarded to
 * private static methods, with a logger singleton named "Package.AdX".
 */
using System;

#region AdXLogger

namespace Zenmetor.AdX
{
	public class AdXLogger : LoggerSingleton<AdXLogger>
	{
		public AdXLogger()
		{
			LoggerSingleton<AdXLogger>.SetLoggerName("Package.AdX");
		}
	}
	
	public class AdX
	{
#region AdXC interface

		private static void ADX_initialize(string urlScheme, string clientId, string appleId, bool isUpgrade) {}
		private static void ADX_trackAction(string eventName) {}
		private static void ADX_trackSuccessfulPurchase(float itemPrice, string currencyCode) {}
#endregion AdXC interface

		private static bool _isInitialized = false;
	
		public AdX()
		{}
	
		public static void Init(string urlScheme, string clientId, string appleId)
		{
			// The short overload passes isUpgrade as false.
			Init(urlScheme, clientId, appleId, false);
		}
	
		public static void Init(string urlScheme, string clientId, string appleId, bool isUpgrade)
		{
			// Only the first call reaches the underlying initialize; later calls are ignored
			// whatever their arguments.
			if (!_isInitialized)
			{
				ADX_initialize(urlScheme, clientId, appleId, isUpgrade);
				_isInitialized = true;
			}
		}
	
		public static void TrackAction(string eventName)
		{
			ADX_trackAction(eventName);
		}
	
		/// <param name="price">
		/// A <see cref="Decimal"/> price value
		/// </param>
		/// <param name="currencyCode">
		/// A <see cref="System.String"/> ISO currency code, e.g. "USD"
		/// </param>
		public static void TrackSuccessfulPurchase(decimal price, string currencyCode)
		{
			// The decimal is narrowed to float here, so the forwarded price has float precision,
			// about seven significant digits.
			ADX_trackSuccessfulPurchase((float)price, currencyCode);
		}
	}
}

#endregion // AdX
