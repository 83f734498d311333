/*
 * Scene component that owns the app's ad objects and serves as their IAdvertisementOwner. It keeps
 * a single instance across scene loads: the first AdMob to initialize becomes the static instance,
 * and later ones destroy their own game object. On initialization it builds whichever of the
 * interstitial, banner and rewarded video objects are enabled in the inspector; each starts
 * loading at once and calls back into this owner. Instance can be used before Unity has called
 * Awake, because it finds the component and runs its initialization itself.
 */
using GoogleMobileAds.Api;
using System.Text;
using UniRx;

using UnityEngine;

namespace Obtanix.GoogleMobileAds
{
    public class AdMob : MonoBehaviour, IAdvertisementOwner
    {

        [SerializeField]
        private bool bannerEnabled = true;

        [SerializeField]
        private BannerAdSetting bannerSetting;

        [SerializeField]
        private bool interstitialEnabled = true;

        [SerializeField]
        private AdSetting interstitialSetting;

        [SerializeField]
        private bool rewardedVideoEnabled = true;

        [SerializeField]
        private AdSetting rewardedVideoSetting;

        [SerializeField]
        private bool isDebug;

        [SerializeField]
        private string[] testDeviceIds;

        public AdInterstitial Interstitial
        {
            get;
            private set;
        }

        public AdBanner Banner
        {
            get;
            private set;
        }

        public RewardedVideoAdvertisement RewardedVideo
        {
            get;
            private set;
        }

        #region IAdvertisementOwner

        public bool IsActive
        {
            // Disabling the component or its game object makes the banner skip Show and Hide and
            // the interstitial skip loading and showing.
            get { return this.enabled && this.gameObject.activeInHierarchy; }
        }

        public bool IsSupported
        {
            get { return AdSetting.IsSupportedPlatform; }
        }

        private void OnAwake()
        {
            DontDestroyOnLoad(this.gameObject);

            if (interstitialEnabled)
            {
                Interstitial = new AdInterstitial(this, interstitialSetting);
            }

            if (bannerEnabled)
            {
                Banner = new AdBanner(this, bannerSetting);
            }

            if (rewardedVideoEnabled)
            {
                RewardedVideo = new RewardedVideoAdvertisement(this, rewardedVideoSetting);
            }
        }

        AdRequest IAdvertisementOwner.CreateAdRequest()
        {
            var builder = new AdRequest.Builder();
            // With isDebug set, each listed test device id is registered on the request and all of
            // them are logged in one message.
            if (isDebug)
            {
                var stb = new StringBuilder("### AdRequest.Builder Add Test Device : \n");
                foreach (var testDeviceId in testDeviceIds)
                {
                    builder.AddTestDevice(testDeviceId);
                    stb.AppendLine(testDeviceId);
                }
                Debug.Log(stb.ToString());
            }
            return builder.Build();
        }

        #endregion

        private static AdMob __instance;
        private bool _isInitialized = false;

        public static AdMob Instance
        {
            get
            {
                if (__instance == null)
                {
                    __instance = FindObjectOfType<AdMob>();
                    if (__instance == null)
                    {
                        throw new System.InvalidOperationException();
                    }

                    // Runs initialization now; the _isInitialized guard makes Unity's own later
                    // Awake call return at once.
                    __instance.Awake();
                }
                return __instance;
            }
        }

        private void Awake()
        {
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;
            // On a normal Awake __instance is null here, or it is already this when Instance found
            // the component first, so both cases reach OnAwake.
            if (__instance == null)
            {
                __instance = this;
            }
            else if (__instance != this)
            {
                Destroy(this.gameObject);
                return;
            }

            OnAwake();
        }

        private void OnDestroy()
        {
            if (__instance == this)
            {
                __instance = null;
            }
        }
    }
}
