/*
 * Holds the Flurry settings given at construction and builds a new FlurryAdsProviderImpl from them
 * on every Init call; because that class configures the SDK only once per process, only the first
 * Init's values reach the SDK.
 */
using Zenmetor.VideoAds.Internal;

namespace Zenmetor.VideoAds.Providers
{
	public class FlurryAdsProvider : IProvider
	{
		#region fields
		private string _apiKey;
		private string _adSpaceName;
		private string _userId;
		private uint _rewardAmount;

		private class Logger : LoggerSingleton<Logger>
		{
			public Logger() { SetLoggerName("Package.VideoAds.FlurryAdsProvider"); }
		}
		#endregion //fields

		#region API
		public FlurryAdsProvider( string apiKey, string adSpaceName, uint rewardAmount )
			: this( apiKey, adSpaceName, rewardAmount, null ) { }
		public FlurryAdsProvider( string apiKey, string adSpaceName, uint rewardAmount, string userId )
		{
			_apiKey = apiKey;
			_adSpaceName = adSpaceName;
			_rewardAmount = rewardAmount;
			_userId = userId;
		}
		#endregion //API
				
		#region IProvider implementation
		public IProviderImpl Init()
		{
			return new FlurryAdsProviderImpl( _apiKey, _adSpaceName, _rewardAmount, _userId );
		}
		#endregion //IProvider implementation
	}
}
