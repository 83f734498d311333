// Part of the UniRx stand-in: ISubject and the subjects, each handing on to a System.Reactive subject.
using System;
using System.Reactive.Subjects;

namespace UniRx
{
    public interface ISubject<T> : IObserver<T>, IObservable<T>
    {
    }

    // What Subject and ReplaySubject share: every call goes to the System.Reactive subject inside.
    public abstract class RxSubject<T> : ISubject<T>
    {
        readonly SubjectBase<T> inner;

        protected RxSubject(SubjectBase<T> inner)
        {
            this.inner = inner;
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
    }

    public sealed class Subject<T> : RxSubject<T>
    {
        public Subject() : base(new System.Reactive.Subjects.Subject<T>())
        {
        }
    }

    public sealed class ReplaySubject<T> : RxSubject<T>
    {
        public ReplaySubject() : base(new System.Reactive.Subjects.ReplaySubject<T>())
        {
        }
    }
}
