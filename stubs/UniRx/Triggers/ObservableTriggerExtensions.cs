// Part of the UniRx stand-in: UpdateAsObservable and OnDestroyAsObservable on Component and GameObject.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null)
            {
                return Observable.Empty<Unit>();
            }
            return GetOrAdd<ObservableUpdateTrigger>(component.gameObject).UpdateAsObservable();
        }

        public static IObservable<Unit> OnDestroyAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null)
            {
                return Observable.ReturnUnit();
            }
            return GetOrAdd<ObservableDestroyTrigger>(component.gameObject).OnDestroyAsObservable();
        }

        static T GetOrAdd<T>(GameObject gameObject)
            where T : Component
        {
            var trigger = gameObject.GetComponent<T>();
            if (trigger == null)
            {
                trigger = gameObject.AddComponent<T>();
            }
            return trigger;
        }
    }
}
