/*
 * Contract whose Init returns the implementation that shows video ads.
 */
using Zenmetor.VideoAds.Providers;

namespace Zenmetor.VideoAds
{
    public interface IProvider
    {
        IProviderImpl Init();
    }
}
