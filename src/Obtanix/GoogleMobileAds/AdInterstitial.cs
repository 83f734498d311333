/*
 * Keeps one interstitial ad loaded and exposes showing it as an observable. A load starts at
 * construction; ShowAsync first makes sure a load has happened, then shows the ad and, once it is
 * closed, destroys it and starts the next load. The isLoaded flag and the current ad are shared by
 * the load, show and close steps, and Destroy resets both. When the owner reports an unsupported
 * platform or is inactive, loading and showing complete at once without creating or showing an ad.
 */
using GoogleMobileAds.Api;

using UnityEngine;

using System;
using UniRx;

namespace Obtanix.GoogleMobileAds
{
    public class AdInterstitial : IAsyncAd<Unit>
    {
        private readonly IAdvertisementOwner _owner;
        private readonly AdSetting _setting;

        private bool isLoaded;
        private IObservable<Unit> loadingStream;

        private InterstitialAd ad;

        private readonly EventLogger<AdInterstitial> _logger = new EventLogger<AdInterstitial>(true);

        public AdInterstitial(IAdvertisementOwner owner, AdSetting setting)
        {
            _owner = owner;
            _setting = setting;

            LoadAndPublish();
        }

        public bool IsLoaded
        {
            get { return isLoaded; }
        }

        private void LoadAndPublish()
        {
            // Subscribes without handlers only to start the load; its result is read later through
            // IsLoaded.
            Load().Subscribe();
        }

        private void Destroy()
        {
            _logger.Log("Destroy");
            // Needs a current ad; each caller reaches this only after an ad was created.
            ad.Destroy();
            ad = null;
            isLoaded = false;
        }

        public IObservable<Unit> ShowAsync()
        {
            return Load()
                .SelectMany(_ => ShowCore().DoOnCompleted(() =>
                {
                    // Starts loading the next ad right after the close, so a later show can find
                    // it ready.
                    LoadAndPublish();
                }));
        }

        private IObservable<Unit> ShowCore()
        {
            return Observable.Create<Unit>(observer =>
            {
                if (!_owner.IsSupported || !_owner.IsActive)
                {
                    return Observable.ReturnUnit().Subscribe(observer);
                }

                var subject = new Subject<Unit>();

                ad.OnAdClosed += ((sender, e) =>
                {
                    _logger.Log("OnAdClosed");

                    Destroy();
                    subject.OnNext(Unit.Default);
                    subject.OnCompleted();
                });

                ad.Show();
                return subject.Subscribe(observer);
            })
            .ObserveOnMainThread();
        }

        private IObservable<Unit> Load()
        {
            // A loaded ad, or one skipped because the owner is unsupported or inactive, needs no
            // new load.
            if (isLoaded)
            {
                return Observable.ReturnUnit();
            }

            if (loadingStream != null)
            {
                return loadingStream;
            }

            // The stored stream is cleared on error or completion, so after a failed load the next
            // call builds a new one.
            return loadingStream = LoadCore()
                .DoOnError(ex =>
                {
                    loadingStream = null;
                })
                .DoOnCompleted(() =>
                {
                    loadingStream = null;
                });
        }

        private IObservable<Unit> LoadCore()
        {
            return Observable.Create<Unit>(observer =>
            {
                if (!_owner.IsSupported || !_owner.IsActive)
                {
                    isLoaded = true;
                    return Observable.ReturnUnit().Subscribe(observer);
                }

                isLoaded = false;
                if (ad != null)
                {
                    Destroy();
                }

                ad = new InterstitialAd(_setting.AdUnitId);

                var subject = new Subject<Unit>();
                ad.OnAdFailedToLoad += (sender, e) =>
                {
                    _logger.Log("OnAdFailedToLoad", e.Message);

                    // A failed load destroys the half-made ad, so isLoaded stays false and the
                    // next Load starts from scratch.
                    Destroy();
                    subject.OnError(new System.Exception(e.Message));
                };

                ad.OnAdLoaded += (sender, e) =>
                {
                    _logger.Log("OnAdLoaded");

                    isLoaded = true;
                    subject.OnNext(Unit.Default);
                    subject.OnCompleted();
                };

                var request = _owner.CreateAdRequest();
                ad.LoadAd(request);

                return subject.Subscribe(observer);
            })
            .ObserveOnMainThread();
        }
    }
}
