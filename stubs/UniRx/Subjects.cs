// Part of the UniRx stand-in: ISubject and the subjects, each handing on to a System.Reactive subject.
using System;

namespace UniRx
{
    public interface ISubject<T> : IObserver<T>, IObservable<T>
    {
    }

    public sealed class Subject<T> : ISubject<T>, IDisposable
    {
        readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value)
        {
            inner.OnNext(value);
        }

        public void OnError(Exception error)
        {
            inner.OnError(error);
        }

        public void OnCompleted()
        {
            inner.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return inner.Subscribe(observer);
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }

    public sealed class ReplaySubject<T> : ISubject<T>, IDisposable
    {
        readonly System.Reactive.Subjects.ReplaySubject<T> inner;

        public ReplaySubject()
        {
            inner = new System.Reactive.Subjects.ReplaySubject<T>();
        }

        public ReplaySubject(int bufferSize)
        {
            inner = new System.Reactive.Subjects.ReplaySubject<T>(bufferSize);
        }

        public void OnNext(T value)
        {
            inner.OnNext(value);
        }

        public void OnError(Exception error)
        {
            inner.OnError(error);
        }

        public void OnCompleted()
        {
            inner.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return inner.Subscribe(observer);
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }

}
