// Part of the UniRx stand-in: Observable's extension operators, handing on to System.Reactive.Linq.Observable.
using System;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
        {
            return RxObservable.Select(source, selector);
        }

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, int, TR> selector)
        {
            return RxObservable.Select(source, selector);
        }

        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
        {
            return RxObservable.SelectMany(source, selector);
        }

        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, IObservable<TR> other)
        {
            return RxObservable.SelectMany(source, other);
        }

        public static IObservable<TR> SelectMany<T, TC, TR>(this IObservable<T> source, Func<T, IObservable<TC>> collectionSelector, Func<T, TC, TR> resultSelector)
        {
            return RxObservable.SelectMany(source, collectionSelector, resultSelector);
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return RxObservable.Where(source, predicate);
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, int, bool> predicate)
        {
            return RxObservable.Where(source, predicate);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
        {
            return RxObservable.Do(source, onNext);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return RxObservable.Do(source, onNext, onError);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
        {
            return RxObservable.Do(source, onNext, onCompleted);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            return RxObservable.Do(source, onNext, onError, onCompleted);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, IObserver<T> observer)
        {
            return RxObservable.Do(source, observer);
        }

        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError)
        {
            return RxObservable.Do(source, _ => { }, onError);
        }

        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted)
        {
            return RxObservable.Do(source, _ => { }, onCompleted);
        }

        public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction)
        {
            return RxObservable.Finally(source, finallyAction);
        }

        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler)
            where TException : Exception
        {
            return RxObservable.Catch(source, errorHandler);
        }

        // UniRx's First and FirstOrDefault are observables (System.Reactive's FirstAsync), not blocking calls.
        public static IObservable<T> First<T>(this IObservable<T> source)
        {
            return RxObservable.FirstAsync(source);
        }

        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return RxObservable.FirstAsync(source, predicate);
        }

        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source)
        {
            return RxObservable.FirstOrDefaultAsync(source);
        }

        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return RxObservable.FirstOrDefaultAsync(source, predicate);
        }

        public static IObservable<T> Take<T>(this IObservable<T> source, int count)
        {
            return RxObservable.Take(source, count);
        }

        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
        {
            return RxObservable.TakeUntil(source, other);
        }

        public static IObservable<T> Skip<T>(this IObservable<T> source, int count)
        {
            return RxObservable.Skip(source, count);
        }

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source)
        {
            return RxObservable.DistinctUntilChanged(source);
        }

        public static IObservable<T> AsObservable<T>(this IObservable<T> source)
        {
            return RxObservable.AsObservable(source);
        }

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source)
        {
            return RxObservable.Select(source, _ => Unit.Default);
        }

        public static IObservable<T> Share<T>(this IObservable<T> source)
        {
            return RxObservable.RefCount(RxObservable.Publish(source));
        }
    }
}
