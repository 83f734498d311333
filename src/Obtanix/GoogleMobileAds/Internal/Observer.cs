/*
 * Single-use observer built from optional callbacks: null callbacks are skipped, and exceptions
 * from the value and completion callbacks are turned into OnError. After completion or error it is
 * disposed, so any later call throws ObjectDisposedException.
 */
using System;

namespace Obtanix.GoogleMobileAds.Internal
{
    public class Observer<T> : IObserver<T>, IDisposable
    {
        private readonly Action<T> _onNext;
        private readonly Action<Exception> _onError;
        private readonly Action _onCompleted;
        private bool _isDisposed;

        public Observer(Action<T> onNext, Action<Exception> onError = null, Action onCompleted = null)
        {
            _onNext = onNext;
            _onCompleted = onCompleted;
            _onError = onError;
        }

        public void OnNext(T value)
        {
            ThrowIfDisposed();
            try
            {
                if (_onNext != null)
                {
                    _onNext(value);
                }
            }
            catch (Exception ex)
            {
                // The error goes to this observer's own OnError, which disposes it, so later
                // values throw.
                OnError(ex);
            }
        }

        public void OnCompleted()
        {
            ThrowIfDisposed();
            try
            {
                if (_onCompleted != null)
                {
                    _onCompleted();
                }
            }
            catch (Exception ex)
            {
                // A throwing completion callback becomes an error; finally then disposes, which
                // OnError has already done.
                OnError(ex);
            }
            finally
            {
                Dispose();
            }
        }

        public void OnError(Exception ex)
        {
            ThrowIfDisposed();
            try
            {
                if (_onError != null)
                {
                    // An exception from the error callback is not caught and leaves this method,
                    // but finally still disposes the observer.
                    _onError(ex);
                }
            }
            finally
            {
                Dispose();
            }
        }

        private void ThrowIfDisposed()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException(typeof(Observer<T>).Name);
            }
        }

        public void Dispose()
        {
            _isDisposed = true;
        }
    }
}
