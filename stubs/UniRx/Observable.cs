// Part of the UniRx stand-in: Observable's factories, handing on to System.Reactive.Linq.Observable.
using System;
using System.Collections.Generic;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
        {
            return RxObservable.Create<T>(subscribe);
        }

        public static IObservable<T> Return<T>(T value)
        {
            return RxObservable.Return(value, System.Reactive.Concurrency.Scheduler.Immediate);
        }

        public static IObservable<Unit> ReturnUnit()
        {
            return Return(Unit.Default);
        }

        public static IObservable<T> Empty<T>()
        {
            return RxObservable.Empty<T>(System.Reactive.Concurrency.Scheduler.Immediate);
        }

        // One Unit once every source has completed.
        public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources)
        {
            return RxObservable.Select(RxObservable.LastOrDefaultAsync(RxObservable.Merge(sources)), _ => Unit.Default);
        }

    }
}
