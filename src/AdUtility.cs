/*
 * Static helpers that toggle the AdMob banner and show the AdMob interstitial, either directly or
 * on a random percentage chance.
 */
using System;

using GoogleMobileAds.Api;

using UnityEngine;

using UniRx;

using Obtanix.GoogleMobileAds;

public static class AdUtility
{
    public static bool BannerVisible
    {
        get { return AdMob.Instance.Banner.Visible; }
    }

    public static void SetBannerVisible(bool value)
    {
        AdMob.Instance.Banner.Visible = value;
    }

    public static bool ShowInterstitial()
    {
        if (!AdMob.Instance.Interstitial.IsLoaded)
        {
            Debug.Log("Interstitial is not loaded.");
            return false;
        }

        Debug.Log("Show Interstitial");
        AdMob.Instance.Interstitial.ShowAsync().Subscribe(_ => { }, ex =>
        {
            Debug.LogError(ex);
            Debug.LogException(ex);
        });
        // Returns true as soon as showing has started, before the ad closes; a later failure while
        // showing is only logged.
        return true;
    }

    public static bool ShowInterstitialRandom(float percentage)
    {
        if (Probably(percentage))
        {
            return ShowInterstitial();
        }
        return false;
    }

    private static bool Probably(float percentage)
    {
        // Range yields 0 to 100, so percentage 30 shows about three times in ten and percentage 0
        // never shows.
        return UnityEngine.Random.Range(0f, 100f) < percentage;
    }
}
