// Part of the UniRx stand-in: Observable's frame-driven members (coroutines, EveryUpdate, Interval/Timer, ObserveOnMainThread).
using System;
using System.Collections;
using UnityEngine;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        // Runs the coroutine on the hidden host; one Unit and completion when it ends. Disposing stops it at its next step.
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
        {
            return RxObservable.Create<Unit>(observer =>
            {
                var cancel = new CancelFlag();
                MainThreadDispatcher.SendStartCoroutine(RunCoroutine(coroutine(), observer, cancel, () =>
                {
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                }));
                return cancel;
            });
        }

        // The coroutine reports through the observer itself; completion also follows when it ends.
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
        {
            return RxObservable.Create<T>(observer =>
            {
                var cancel = new CancelFlag();
                MainThreadDispatcher.SendStartCoroutine(RunCoroutine(coroutine(observer), observer, cancel, observer.OnCompleted));
                return cancel;
            });
        }

        static IEnumerator RunCoroutine<T>(IEnumerator routine, IObserver<T> observer, CancelFlag cancel, Action onEnd)
        {
            while (!cancel.IsDisposed)
            {
                bool hasNext;
                Exception error = null;
                try
                {
                    hasNext = routine.MoveNext();
                }
                catch (Exception ex)
                {
                    hasNext = false;
                    error = ex;
                }
                if (error != null)
                {
                    observer.OnError(error);
                    yield break;
                }
                if (!hasNext)
                {
                    onEnd();
                    yield break;
                }
                yield return routine.Current;
            }
        }

        // A count at the start of every frame, from the next frame on.
        public static IObservable<long> EveryUpdate()
        {
            return RxObservable.Create<long>(observer =>
            {
                long count = 0;
                return MainThreadDispatcher.RegisterUpdate(() => observer.OnNext(count++));
            });
        }

        // Ticks on the engine's frame clock (Time.time), checked at the start of each frame; at most one tick a frame.
        public static IObservable<long> Interval(TimeSpan period)
        {
            return FrameTimer(period, period);
        }

        static IObservable<long> FrameTimer(TimeSpan dueTime, TimeSpan? period)
        {
            return RxObservable.Create<long>(observer =>
            {
                // Half a frame of slack, so float rounding of Time.time never shifts a tick by a frame.
                var slack = EngineHost.FrameTime * 0.5f;
                var next = Time.time + (float)dueTime.TotalSeconds;
                long count = 0;
                IDisposable registration = null;
                registration = MainThreadDispatcher.RegisterUpdate(() =>
                {
                    if (Time.time + slack < next)
                    {
                        return;
                    }
                    observer.OnNext(count++);
                    if (period == null)
                    {
                        registration.Dispose();
                        observer.OnCompleted();
                        return;
                    }
                    next += (float)Math.Max(period.Value.TotalSeconds, 0.0);
                    if (next < Time.time)
                    {
                        next = Time.time;
                    }
                });
                return registration;
            });
        }

        // Notifications called on the main thread go on at once; from another thread they wait for the next frame.
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
        {
            return RxObservable.Create<T>(observer =>
            {
                var cancel = new CancelFlag();
                var subscription = source.Subscribe(
                    value => MainThreadDispatcher.Send(() =>
                    {
                        if (!cancel.IsDisposed)
                        {
                            observer.OnNext(value);
                        }
                    }),
                    error => MainThreadDispatcher.Send(() =>
                    {
                        if (!cancel.IsDisposed)
                        {
                            observer.OnError(error);
                        }
                    }),
                    () => MainThreadDispatcher.Send(() =>
                    {
                        if (!cancel.IsDisposed)
                        {
                            observer.OnCompleted();
                        }
                    }));
                return System.Reactive.Disposables.Disposable.Create(() =>
                {
                    cancel.Dispose();
                    subscription.Dispose();
                });
            });
        }

        sealed class CancelFlag : IDisposable
        {
            public volatile bool IsDisposed;

            public void Dispose()
            {
                IsDisposed = true;
            }
        }
    }
}
