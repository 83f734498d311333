/*
 * Minimal cold observable for the Internal helpers: each Subscribe runs the stored factory once
 * and hands it a fresh Subscription that relays notifications to that one observer. The relay
 * stops after the first completion or error: it drops the observer and then throws
 * ObjectDisposedException on any further call from the factory. ReturnDefault builds an operator
 * that emits default(T) and completes.
 */
using System;
using System.Collections.Generic;

namespace Obtanix.GoogleMobileAds.Internal
{
    public class CreateOperator<T> : IObservable<T>
    {
        private readonly Action<IObserver<T>> _action;

        public CreateOperator(Action<IObserver<T>> action)
        {
            if (action == null)
            {
                // A null factory is rejected here rather than failing later at Subscribe.
                throw new ArgumentNullException("action");
            }

            _action = action;
        }

        public static CreateOperator<T> ReturnDefault
        {
            get
            {
                // Built anew on each read, so each use gets its own operator.
                return new CreateOperator<T>(x =>
                {
                    x.OnNext(default(T));
                    x.OnCompleted();
                });
            }
        }

        public void Subscribe(IObserver<T> observer)
        {
            // The Subscription does its work in its constructor, so the factory runs synchronously
            // inside this call.
            new Subscription(this, observer);
        }

        private class Subscription : IObserver<T>, IDisposable
        {
            private readonly CreateOperator<T> _parent;
            private readonly IObserver<T> _outObserver;
            private readonly List<IObserver<T>> _listeners = new List<IObserver<T>>();
            private bool _isDisposed;


            public Subscription(CreateOperator<T> parent, IObserver<T> outObserver)
            {
                _parent = parent;
                _outObserver = outObserver;
                // Each Subscription keeps its own listener list, so it notifies only its own
                // observer.
                _listeners.Add(_outObserver);

                try
                {
                    _parent._action(this);
                }
                catch (Exception ex)
                {
                    // An exception thrown by the factory reaches the listener through OnError
                    // instead of escaping Subscribe.
                    foreach (var item in _listeners)
                    {
                        // If the factory throws after it has already completed or failed, the list
                        // is empty and the exception is dropped.
                        item.OnError(ex);
                    }
                }
            }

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
                        // An exception from the observer's OnNext is sent to that same observer's
                        // OnError, and the loop goes on.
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

                // Completion ends the subscription, so a factory must send nothing after
                // OnCompleted.
                Dispose();
            }

            public void OnError(Exception ex)
            {
                ThrowIfDisposed();
                foreach (var item in _listeners)
                {
                    item.OnError(ex);
                }

                Dispose();
            }

            public void Dispose()
            {
                // After this the list is empty and ThrowIfDisposed makes any later notification
                // throw.
                _listeners.Remove(_outObserver);
                _isDisposed = true;
            }

            private void ThrowIfDisposed()
            {
                if (_isDisposed)
                {
                    throw new ObjectDisposedException(typeof(Subscription).Name);
                }
            }
        }
    }
}
