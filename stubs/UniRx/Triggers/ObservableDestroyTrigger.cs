// Part of the UniRx stand-in: ObservableDestroyTrigger, the component that tells of its GameObject's destruction and disposes what AddTo gave it.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UniRx.Triggers
{
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        // Kept outside the component's fields, so a copy made by Instantiate starts with nothing of the original's.
        static readonly ConditionalWeakTable<ObservableDestroyTrigger, State> states = new ConditionalWeakTable<ObservableDestroyTrigger, State>();

        sealed class State
        {
            public bool IsDestroyed;
            public Subject<Unit> OnDestroyed;
            public CompositeDisposable Disposables;
        }

        State Current
        {
            get { return states.GetValue(this, _ => new State()); }
        }

        public bool IsDestroyed
        {
            get { return Current.IsDestroyed; }
        }

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            var state = Current;
            if (state.IsDestroyed)
            {
                disposable.Dispose();
                return;
            }
            if (state.Disposables == null)
            {
                state.Disposables = new CompositeDisposable();
            }
            state.Disposables.Add(disposable);
        }

        // One Unit then completion when destroyed; at once if already destroyed.
        public IObservable<Unit> OnDestroyAsObservable()
        {
            var state = Current;
            if (state.IsDestroyed)
            {
                return Observable.ReturnUnit();
            }
            if (state.OnDestroyed == null)
            {
                state.OnDestroyed = new Subject<Unit>();
            }
            return state.OnDestroyed;
        }

        void OnDestroy()
        {
            var state = Current;
            if (state.IsDestroyed)
            {
                return;
            }
            state.IsDestroyed = true;
            if (state.OnDestroyed != null)
            {
                state.OnDestroyed.OnNext(Unit.Default);
                state.OnDestroyed.OnCompleted();
            }
            if (state.Disposables != null)
            {
                state.Disposables.Dispose();
            }
        }
    }
}
