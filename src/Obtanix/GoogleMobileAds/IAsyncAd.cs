/*
 * Ad shown through ShowAsync, which returns an IObservable<T> that callers subscribe to for the
 * outcome.
 */
using System;
using UniRx;

namespace Obtanix.GoogleMobileAds
{
    public interface IAsyncAd<T>
    {
        IObservable<T> ShowAsync();
    }
}
