using Zenmetor.VideoAds.Internal;

namespace Zenmetor.VideoAds.Providers
{
	// The AdColony video provider: keeps its app version, app id and zone, and starts AdColonyProviderImpl.
	public class AdColonyProvider : IProvider
	{
		private string _appVersion;
		private string _appId;
		private string _zoneId;
		private string _userId;

		public AdColonyProvider( string appVersion, string appId, string zoneId )
			: this( appVersion, appId, zoneId, null ) { }
		public AdColonyProvider( string appVersion, string appId, string zoneId, string userId )
		{
			_appVersion = appVersion;
			_appId = appId;
			_zoneId = zoneId;
			_userId = userId;
		}

		public IProviderImpl Init()
		{
			return new AdColonyProviderImpl( _appVersion, _appId, _zoneId, _userId );
		}
	}
}
