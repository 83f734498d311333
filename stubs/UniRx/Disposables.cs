// Part of the UniRx stand-in: Disposable and CompositeDisposable, handing on to System.Reactive.Disposables.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    public static class Disposable
    {
        public static readonly IDisposable Empty = System.Reactive.Disposables.Disposable.Empty;

        public static IDisposable Create(Action disposeAction)
        {
            return System.Reactive.Disposables.Disposable.Create(disposeAction);
        }
    }

    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        readonly System.Reactive.Disposables.CompositeDisposable inner;

        public CompositeDisposable()
        {
            inner = new System.Reactive.Disposables.CompositeDisposable();
        }

        public CompositeDisposable(params IDisposable[] disposables)
        {
            inner = new System.Reactive.Disposables.CompositeDisposable(disposables);
        }

        public CompositeDisposable(IEnumerable<IDisposable> disposables)
        {
            inner = new System.Reactive.Disposables.CompositeDisposable(disposables);
        }

        public int Count
        {
            get { return inner.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool IsDisposed
        {
            get { return inner.IsDisposed; }
        }

        // Adding to a disposed composite disposes the item at once.
        public void Add(IDisposable item)
        {
            inner.Add(item);
        }

        public bool Remove(IDisposable item)
        {
            return inner.Remove(item);
        }

        public void Clear()
        {
            inner.Clear();
        }

        public bool Contains(IDisposable item)
        {
            return inner.Contains(item);
        }

        public void CopyTo(IDisposable[] array, int arrayIndex)
        {
            inner.CopyTo(array, arrayIndex);
        }

        public void Dispose()
        {
            inner.Dispose();
        }

        public IEnumerator<IDisposable> GetEnumerator()
        {
            return inner.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
