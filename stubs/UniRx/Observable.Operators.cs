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

        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
        {
            return RxObservable.SelectMany(source, selector);
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return RxObservable.Where(source, predicate);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
        {
            return RxObservable.Do(source, onNext);
        }

        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError)
        {
            return RxObservable.Do(source, _ => { }, onError);
        }

        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted)
        {
            return RxObservable.Do(source, _ => { }, onCompleted);
        }

        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source)
        {
            return RxObservable.FirstOrDefaultAsync(source);
        }

        public static IObservable<T> AsObservable<T>(this IObservable<T> source)
        {
            return RxObservable.AsObservable(source);
        }

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source)
        {
            return RxObservable.Select(source, _ => Unit.Default);
        }

    }
}
