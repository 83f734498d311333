// Stand-in for the Google Mobile Ads plugin's RewardBasedVideoAd: a load succeeds and a video is watched to its reward and closed, each on the next frame.
// A test may make its user tap the ad and leave the app before coming back, or close the video before its reward.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd instance;

        private bool loaded;

        public static bool UserLeavesApp;

        public static bool UserClosesEarly;

        static RewardBasedVideoAd()
        {
            // A new game drops the handlers that the previous game's AdMob attached, and the user watches to the end.
            EngineHost.Resetting += () =>
            {
                instance = null;
                UserLeavesApp = UserClosesEarly = false;
            };
        }

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RewardBasedVideoAd();
                }
                return instance;
            }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public bool IsLoaded()
        {
            return loaded;
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            AdEventQueue.Post(() =>
            {
                loaded = true;
                Debug.Log("[Ads] rewarded video loaded");
                Raise(OnAdLoaded);
            });
        }

        public void Show()
        {
            Debug.Log("[Ads] rewarded video shown");
            // A shown video is used up: the next show needs another load.
            loaded = false;
            AdEventQueue.Post(() =>
            {
                Raise(OnAdOpening);
                Raise(OnAdStarted);
                if (UserLeavesApp)
                {
                    Raise(OnAdLeavingApplication);
                }
                if (!UserClosesEarly)
                {
                    var reward = new Reward { Type = "reward", Amount = 1 };
                    Debug.Log("[Ads] rewarded video rewarded " + reward.Type + " " + reward.Amount);
                    if (OnAdRewarded != null)
                    {
                        OnAdRewarded(this, reward);
                    }
                }
                Debug.Log("[Ads] rewarded video closed");
                Raise(OnAdClosed);
            });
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
