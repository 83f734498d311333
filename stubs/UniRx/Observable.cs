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

        public static IObservable<T> Defer<T>(Func<IObservable<T>> observableFactory)
        {
            return RxObservable.Defer(observableFactory);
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

        public static IObservable<T> Never<T>()
        {
            return RxObservable.Never<T>();
        }

        public static IObservable<T> Throw<T>(Exception error)
        {
            return RxObservable.Throw<T>(error, System.Reactive.Concurrency.Scheduler.Immediate);
        }

        // One Unit once every source has completed.
        public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources)
        {
            return RxObservable.Select(RxObservable.LastOrDefaultAsync(RxObservable.Merge(sources)), _ => Unit.Default);
        }

        // The last value of each source, in source order, once every source has completed (default for an empty source).
        public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources)
        {
            return RxObservable.Defer(() =>
            {
                var values = new T[sources.Length];
                var indexed = new IObservable<int>[sources.Length];
                for (var i = 0; i < sources.Length; i++)
                {
                    var index = i;
                    indexed[i] = RxObservable.Select(RxObservable.LastOrDefaultAsync(sources[i]), value =>
                    {
                        values[index] = value;
                        return index;
                    });
                }
                return RxObservable.Select(RxObservable.LastOrDefaultAsync(RxObservable.Merge(indexed)), _ => values);
            });
        }

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources)
        {
            return RxObservable.Merge(sources);
        }

        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds)
        {
            var all = new List<IObservable<T>> { first };
            all.AddRange(seconds);
            return RxObservable.Merge(all);
        }

        public static IObservable<T> Concat<T>(params IObservable<T>[] sources)
        {
            return RxObservable.Concat(sources);
        }

        public static IObservable<T> Concat<T>(this IObservable<T> first, params IObservable<T>[] seconds)
        {
            var all = new List<IObservable<T>> { first };
            all.AddRange(seconds);
            return RxObservable.Concat(all);
        }

        public static IObservable<TResult> Zip<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector)
        {
            return RxObservable.Zip(left, right, selector);
        }

        public static IObservable<TResult> CombineLatest<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector)
        {
            return RxObservable.CombineLatest(left, right, selector);
        }
    }
}
