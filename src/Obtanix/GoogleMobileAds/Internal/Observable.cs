/*
 * Extension methods over the Internal observables. The Subscribe overloads wrap up to three
 * lambdas in an Observer and treat omitted ones as no-ops, and Create builds a CreateOperator.
 * DoOnCompleted and DoOnError wrap a source so that a side effect runs before the matching
 * notification is passed on. SelectMany maps each value to an inner stream and merges their
 * output. Each operator subscribes to its source only when the returned stream is subscribed to.
 */
using System;

namespace Obtanix.GoogleMobileAds.Internal
{
    public static class Observable
    {
        public static void Subscribe<T>(this IObservable<T> source)
        {
            // Subscribing with no handlers only starts the source; its values, errors and
            // completion are ignored.
            source.Subscribe(new Observer<T>(onNext: null, onError: null, onCompleted: null));
        }

        public static void Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            source.Subscribe(new Observer<T>(onNext, onError: null, onCompleted: null));
        }

        public static void Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            source.Subscribe(new Observer<T>(onNext, onError, onCompleted: null));
        }

        public static void Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            source.Subscribe(new Observer<T>(onNext, onError, onCompleted));
        }

        public static IObservable<T> Create<T>(Action<IObserver<T>> factory)
        {
            return new CreateOperator<T>(factory);
        }

        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted)
        {
            return Create<T>(observer =>
            {
                // If the side effect throws, Observer<T>.OnCompleted catches it and calls
                // observer.OnError, so downstream sees an error instead of completion.
                source.Subscribe(new Observer<T>(observer.OnNext, observer.OnError, () =>
                {
                    try
                    {
                        if (onCompleted != null)
                        {
                            onCompleted();
                        }
                    }
                    catch
                    {
                        throw;
                    }

                    observer.OnCompleted();
                }));
            });
        }

        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError)
        {
            return Create<T>(observer =>
            {
                // Runs the side effect before forwarding the error; completion passes through.
                source.Subscribe(new Observer<T>(observer.OnNext, ex =>
                {
                    // If the side effect throws, Observer<T>.OnError has no catch, so the
                    // exception escapes the source's OnError call and observer.OnError is never
                    // called.
                    try
                    {
                        if (onError != null)
                        {
                            onError(ex);
                        }
                    }
                    catch
                    {
                        throw;
                    }

                    observer.OnError(ex);
                }, observer.OnCompleted));
            });
        }


        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
        {
            return Create<TR>(listener =>
            {
                // The source and each inner stream count while running; the result completes
                // when the last of them completes.
                var running = 1;
                source.Subscribe(new Observer<T>(value =>
                {
                    try
                    {
                        // A throwing selector is caught by Observer<T>.OnNext and turned into
                        // listener.OnError.
                        var observable = selector(value);
                        // Counted before subscribing, so an inner stream that completes
                        // synchronously cannot bring the count to zero while the source is still
                        // running.
                        running++;
                        observable.Subscribe(innerValue =>
                        {
                            listener.OnNext(innerValue);
                        },
                        ex =>
                        {
                            listener.OnError(ex);
                        },
                        () =>
                        {
                            // Example: the source emits once and completes before the inner
                            // stream; running goes 1, 2, then 1 at source completion, then 0 here,
                            // and the result completes.
                            if (--running == 0)
                            {
                                listener.OnCompleted();
                            }
                        });
                    }
                    catch
                    {
                        throw;
                    }
                },
                ex =>
                {
                    // Errors from the source or from any inner stream pass through at once without
                    // touching the count.
                    listener.OnError(ex);
                },
                () =>
                {
                    if (--running == 0)
                    {
                        listener.OnCompleted();
                    }
                }));
            });
        }
    }
}
