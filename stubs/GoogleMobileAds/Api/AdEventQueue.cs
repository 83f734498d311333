// Stand-in for the Google Mobile Ads plugin's native callbacks: ad events are raised on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Holds the ad events to raise at the start of the next frame, as the plugin raises them after
    /// LoadAd and Show have returned.
    /// </summary>
    internal static class AdEventQueue
    {
        private static List<Action> pending = new List<Action>();

        static AdEventQueue()
        {
            EngineHost.BeforeUpdate += RaisePending;
            EngineHost.Resetting += () => pending.Clear();
        }

        public static void Post(Action raise)
        {
            pending.Add(raise);
        }

        private static void RaisePending()
        {
            // Events posted while these run wait for the following frame.
            var now = pending;
            pending = new List<Action>();
            foreach (var raise in now)
            {
                raise();
            }
        }
    }
}
