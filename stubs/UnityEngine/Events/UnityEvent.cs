// Stand-in for UnityEngine.Events.UnityEvent and its generic forms: listeners added from code, called in order by Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only listeners added from code are kept; Unity's UnityEvent also calls persistent
        /// listeners set in the Inspector on Invoke, which this stub does not have.
        /// </summary>
        private readonly List<Delegate> listeners = new List<Delegate>();

        protected void AddDelegate(Delegate call)
        {
            if (call != null)
            {
                listeners.Add(call);
            }
        }

        protected void RemoveDelegate(Delegate call)
        {
            listeners.RemoveAll(d => d.Equals(call));
        }

        // a copy, so that listeners added or removed while invoking take effect on the next Invoke
        protected Delegate[] GetDelegates()
        {
            return listeners.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveDelegate(call);
        }

        public void Invoke()
        {
            foreach (Delegate d in GetDelegates())
            {
                ((UnityAction)d)();
            }
        }
    }

    /// <summary>
    /// There is no RemoveListener here or in the two-argument form, unlike Unity, where both
    /// generic UnityEvent classes offer it.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in GetDelegates())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            AddDelegate(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in GetDelegates())
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }
}
