/*
 * Reports whether advertising is active and supported, and builds AdRequest objects.
 */
namespace Obtanix.GoogleMobileAds
{
    public interface IAdvertisementOwner
    {
        bool IsActive { get; }
        bool IsSupported { get; }

        global::GoogleMobileAds.Api.AdRequest CreateAdRequest();
    }
}
