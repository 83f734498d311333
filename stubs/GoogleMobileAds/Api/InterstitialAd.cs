// Stand-in for the Google Mobile Ads plugin's InterstitialAd: a load succeeds and a show is watched and closed, each on the next frame.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        private bool destroyed;

        public InterstitialAd(string adUnitId)
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        /// <summary>
        /// Unlike the plugin, which requests an ad over the network and may raise OnAdFailedToLoad,
        /// this always raises OnAdLoaded on the next frame.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            AdEventQueue.Post(() =>
            {
                if (destroyed)
                {
                    return;
                }
                Debug.Log("[Ads] interstitial loaded");
                Raise(OnAdLoaded);
            });
        }

        public void Show()
        {
            Debug.Log("[Ads] interstitial shown");
            AdEventQueue.Post(() =>
            {
                if (destroyed)
                {
                    return;
                }
                Raise(OnAdOpening);
                Debug.Log("[Ads] interstitial closed");
                Raise(OnAdClosed);
            });
        }

        public void Destroy()
        {
            destroyed = true;
        }

        private void Raise(EventHandler<EventArgs> handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
