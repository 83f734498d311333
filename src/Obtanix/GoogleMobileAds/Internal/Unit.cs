/*
 * Empty value type used as the payload of notifications that carry no data.
 */
namespace Obtanix.GoogleMobileAds.Internal
{
    public struct Unit
    {
        public static readonly Unit Default = default(Unit);
    }
}
