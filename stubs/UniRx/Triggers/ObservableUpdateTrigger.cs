// Part of the UniRx stand-in: ObservableUpdateTrigger, the component whose Update raises UpdateAsObservable.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UniRx.Triggers
{
    public class ObservableUpdateTrigger : MonoBehaviour
    {
        // Kept outside the component's fields, so a copy made by Instantiate has no subscribers of the original's.
        static readonly ConditionalWeakTable<ObservableUpdateTrigger, Subject<Unit>> updates = new ConditionalWeakTable<ObservableUpdateTrigger, Subject<Unit>>();

        void Update()
        {
            Subject<Unit> update;
            if (updates.TryGetValue(this, out update))
            {
                update.OnNext(Unit.Default);
            }
        }

        public IObservable<Unit> UpdateAsObservable()
        {
            return updates.GetValue(this, _ => new Subject<Unit>());
        }

        void OnDestroy()
        {
            Subject<Unit> update;
            if (updates.TryGetValue(this, out update))
            {
                update.OnCompleted();
            }
        }
    }
}
