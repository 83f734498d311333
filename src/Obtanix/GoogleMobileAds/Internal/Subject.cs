/*
 * Hot broadcaster: each OnNext goes to all observers subscribed so far, and OnCompleted or OnError
 * notifies them and then disposes, clearing the list.
 */
using System;
using System.Collections.Generic;

namespace Obtanix.GoogleMobileAds.Internal
{
    public class Subject<T> : IObservable<T>, IObserver<T>, IDisposable
    {
        private readonly List<IObserver<T>> _listeners = new List<IObserver<T>>();
        private bool _isDisposed;

        public void OnNext(T value)
        {
            ThrowIfDisposed();

            foreach (var item in _listeners)
            {
                try
                {
                    item.OnNext(value);
                }
                catch (Exception ex)
                {
                    // A listener's exception goes to that listener's OnError, and the others still
                    // get the value.
                    item.OnError(ex);
                }
            }
        }

        public void OnCompleted()
        {
            ThrowIfDisposed();
            foreach (var item in _listeners)
            {
                try
                {
                    item.OnCompleted();
                }
                catch (Exception ex)
                {
                    item.OnError(ex);
                }
            }

            Dispose();
        }

        public void OnError(Exception ex)
        {
            ThrowIfDisposed();
            foreach (var item in _listeners)
            {
                // There is no catch here, so a listener that throws stops the remaining listeners
                // from hearing the error.
                item.OnError(ex);
            }

            Dispose();
        }

        public void Subscribe(IObserver<T> listener)
        {
            // A subscriber that arrives after completion or error is ignored silently and never
            // hears anything.
            if (_isDisposed)
            {
                return;
            }
            _listeners.Add(listener);
        }

        public void Dispose()
        {
            _listeners.Clear();
            _isDisposed = true;
        }

        private void ThrowIfDisposed()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException(typeof(Subject<T>).Name);
            }
        }
    }
}
