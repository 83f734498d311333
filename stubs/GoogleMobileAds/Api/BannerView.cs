// Stand-in for the Google Mobile Ads plugin's BannerView: no ad service; it prints and keeps a visible flag.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public bool IsVisible { get; private set; }

        public void LoadAd(AdRequest request)
        {
            // A loaded banner is shown until hidden.
            IsVisible = true;
            Debug.Log("[Ads] banner loaded");
        }

        public void Show()
        {
            IsVisible = true;
            Debug.Log("[Ads] banner shown");
        }

        public void Hide()
        {
            IsVisible = false;
            Debug.Log("[Ads] banner hidden");
        }
    }
}
