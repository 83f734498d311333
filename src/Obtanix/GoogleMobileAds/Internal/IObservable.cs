/*
 * Minimal observable contract: Subscribe registers an observer from this namespace and returns
 * nothing for unsubscribing.
 */
namespace Obtanix.GoogleMobileAds.Internal
{
    public interface IObservable<T>
    {
        void Subscribe(IObserver<T> observer);
    }
}
