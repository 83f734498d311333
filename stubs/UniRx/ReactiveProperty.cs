// Part of the UniRx stand-in: ReactiveProperty, a value that tells its current value on subscribe, then each change.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    [Serializable]
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
    {
        T value;

        [NonSerialized]
        System.Reactive.Subjects.Subject<T> publisher;

        public ReactiveProperty()
            : this(default(T))
        {
        }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        public T Value
        {
            get
            {
                return value;
            }
            set
            {
                if (!EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    SetValueAndForceNotify(value);
                }
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            if (publisher != null)
            {
                publisher.OnNext(value);
            }
        }

        /// <summary>
        /// After Dispose, a later Subscribe here builds a new publisher and sends the value and
        /// then each change; UniRx instead completes a subscriber of a disposed property at once.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (publisher == null)
            {
                publisher = new System.Reactive.Subjects.Subject<T>();
            }
            // The current value goes out first, then the observer hears every change.
            observer.OnNext(value);
            return publisher.Subscribe(observer);
        }

        public void Dispose()
        {
            if (publisher != null)
            {
                publisher.OnCompleted();
                publisher.Dispose();
                publisher = null;
            }
        }

        public override string ToString()
        {
            return value == null ? "(null)" : value.ToString();
        }
    }
}
