/*
 * Adapts the plugin's single shared rewarded video ad to observables. The constructor hooks every
 * ad event and starts a load, and the event handlers then settle whichever request is pending. Two
 * pending subjects hold that state, _loadSubject for a load in progress and _rewardSubject for a
 * video being shown, while _isOpening tracks whether a video is on screen. ShowAsync chains a load
 * request with a show, and closing a video completes the show and starts the next load.
 */
using System;

using UniRx;

using GoogleMobileAds.Api;

namespace Obtanix.GoogleMobileAds
{
    public class RewardedVideoAdvertisement : IAsyncAd<Reward>
    {
        private readonly IAdvertisementOwner _owner;
        private readonly AdSetting _setting;
        private Subject<Unit> _loadSubject;
        private Subject<Reward> _rewardSubject;
        private bool _isOpening;


        private readonly EventLogger<RewardedVideoAdvertisement> _logger = new EventLogger<RewardedVideoAdvertisement>(true);
        private readonly EventLogger<RewardedVideoAdvertisement> _developLogger = new EventLogger<RewardedVideoAdvertisement>(true);


        public RewardedVideoAdvertisement(IAdvertisementOwner owner, AdSetting setting)
        {
            _owner = owner;
            _setting = setting;

            // Handlers are attached to the shared RewardBasedVideoAd instance returned by the
            // property below, not to a per-object ad.
            RewardedBasedVideo.OnAdLoaded += OnLoaded;
            RewardedBasedVideo.OnAdFailedToLoad += OnFailedToLoad;
            RewardedBasedVideo.OnAdOpening += OnOpened;
            RewardedBasedVideo.OnAdStarted += OnStarted;
            RewardedBasedVideo.OnAdRewarded += OnRewarded;
            RewardedBasedVideo.OnAdClosed += OnClosed;
            RewardedBasedVideo.OnAdLeavingApplication += OnLeftApplication;

            RequestAsync().Subscribe();
        }

        private RewardBasedVideoAd RewardedBasedVideo
        {
            get { return RewardBasedVideoAd.Instance; }
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            _logger.Log("OnLoaded");
            _developLogger.Log("_loadSubject is", _loadSubject);

            // The subject is taken and cleared before it is notified, so a handler reacting to the
            // load can start a fresh request.
            var temp = _loadSubject;
            _loadSubject = null;
            if (temp != null)
            {
                temp.OnNext(Unit.Default);
                temp.OnCompleted();
            }
        }

        private void OnFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            _logger.Log("OnFailedToLoad", e.Message);

            _developLogger.Log("_loadSubject is", _loadSubject);

            var temp = _loadSubject;
            _loadSubject = null;
            if (temp != null)
            {
                temp.OnError(new Exception(e.Message));
            }
        }

        private void OnRewarded(object sender, Reward e)
        {
            _logger.Log("OnRewarded", e.Type, e.Amount);

            _developLogger.Log("_rewardSubject is", _rewardSubject);

            var temp = _rewardSubject;
            // Clearing first means a later OnClosed finds no pending show, so a rewarded video's
            // show completes once, with its reward.
            _rewardSubject = null;
            if (temp != null)
            {
                temp.OnNext(e);
                temp.OnCompleted();
            }
        }

        private void OnClosed(object sender, EventArgs e)
        {
            _logger.Log("OnClosed");

            // Cleared before RequestAsync below, so the new load is not skipped as if a video were
            // still open.
            _isOpening = false;

            // A video closed before its reward ends the pending ShowAsync without a reward.
            var temp = _rewardSubject;
            _rewardSubject = null;
            if (temp != null)
            {
                temp.OnCompleted();
            }

            // Closing starts the next load right away so the following show can find a video
            // ready.
            RequestAsync().Subscribe();
        }

        private void OnLeftApplication(object sender, EventArgs e)
        {
            _logger.Log("OnLeftApplication");

            // The video stays open while the user is away: a pending load or reward still arrives,
            // and OnClosed ends a pending reward.
            _isOpening = false;
        }


        private void OnOpened(object sender, EventArgs e)
        {
            _logger.Log("OnOpened");

            // While true, RequestAsync reports success without loading and ShowAsyncCore refuses
            // to show again.
            _isOpening = true;
        }

        private void OnStarted(object sender, EventArgs e)
        {
            _logger.Log("OnOpened");
        }

        private IObservable<Unit> RequestAsync()
        {
            return Observable.Create<Unit>(observer =>
            {
                // A load already in progress is joined instead of starting a second one.
                if (_loadSubject != null)
                {
                    _developLogger.Log("exists _loadSubject");
                    return _loadSubject.Subscribe(observer);
                }

                if (RewardedBasedVideo.IsLoaded())
                {
                    _developLogger.Log("The video is loaded.");
                    return Observable.ReturnUnit().Subscribe(observer);
                }

                if (_isOpening)
                {
                    _developLogger.Log("The video is opened.");
                    return Observable.ReturnUnit().Subscribe(observer);
                }

                _loadSubject = new Subject<Unit>();
                // The observer subscribes before LoadAd, so a load event raised during that call
                // still reaches it.
                var disposable = _loadSubject.Subscribe(observer);
                var request = _owner.CreateAdRequest();

                _developLogger.Log("Load the video.");
                RewardedBasedVideo.LoadAd(request, _setting.AdUnitId);

                return disposable;
            })
            .ObserveOnMainThread();
        }

        private IObservable<Reward> ShowAsyncCore()
        {
            return Observable.Create<Reward>(observer =>
            {
                // A show already in progress is joined, so a second caller gets the same reward.
                if (_rewardSubject != null)
                {
                    _developLogger.Log("exists _rewardSubject");
                    return _rewardSubject.Subscribe(observer);
                }

                if (!RewardedBasedVideo.IsLoaded())
                {
                    // Errors are sent straight to the observer; no subject is created and the
                    // shared state is left as it was.
                    observer.OnError(new InvalidOperationException("The video is not loaded."));
                    return Disposable.Empty;
                }

                if (_isOpening)
                {
                    observer.OnError(new InvalidOperationException("The video has been already opened."));
                    return Disposable.Empty;
                }

                _rewardSubject = new Subject<Reward>();
                var disposable = _rewardSubject.Subscribe(observer);

                _developLogger.Log("Show the video.");
                RewardedBasedVideo.Show();

                return disposable;
            })
            .ObserveOnMainThread();
        }

        public IObservable<Reward> ShowAsync()
        {
            // Example: with a video loaded, RequestAsync emits at once and the video is shown; a
            // reward yields one Reward and then completion, while closing early yields completion
            // with no value.
            return RequestAsync().SelectMany(_ => ShowAsyncCore());
        }
    }
}
