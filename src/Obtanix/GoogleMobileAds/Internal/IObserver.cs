/*
 * Observer receiving values through OnNext, then completion or an Exception error.
 */
using System;

namespace Obtanix.GoogleMobileAds.Internal
{
    public interface IObserver<T>
    {
        void OnNext(T value);
        void OnCompleted();
        void OnError(Exception ex);
    }
}
