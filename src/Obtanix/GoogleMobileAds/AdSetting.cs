/*
 * Serializable per-platform ad unit ids, with a banner variant that adds a screen position.
 */
using UnityEngine;
using UnityEngine.Events;
using GoogleMobileAds.Api;

namespace Obtanix.GoogleMobileAds
{
    [System.Serializable]
    public class AdSetting
    {
        [SerializeField]
        private string _androidId;

        [SerializeField]
        private string _iOSId;

        public string AdUnitId
        {
            get
            {
                if (Application.isEditor)
                {
                    return string.Empty;
                }

                // Outside the editor only Android and iOS players have ids; any other platform
                // throws NotSupportedException.
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        return _androidId;

                    case RuntimePlatform.IPhonePlayer:
                        return _iOSId;

                    default:
                        throw new System.NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Unlike AdUnitId this never throws, and it is what AdMob reports as IsSupported; in the
        /// editor Application.platform reports an editor platform, so this is false there.
        /// </summary>
        public static bool IsSupportedPlatform
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                    case RuntimePlatform.IPhonePlayer:
                        return true;

                    default:
                        return false;
                }
            }
        }
    }

    [System.Serializable]
    public class BannerAdSetting : AdSetting
    {
        [SerializeField]
        private AdPosition _position;

        public AdPosition Position
        {
            get { return _position; }
        }
    }
}
