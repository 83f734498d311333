// Part of the Unity engine stand-in: MonoBehaviour and the by-name engine messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state (declared here, so Instantiate does not copy it).
        internal bool awoken;
        internal bool onEnableCalled;
        internal bool started;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (owner == null || destroyed || !owner.activeInHierarchy || owner.IsAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + (owner != null ? owner.name : "") + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }
    }

    // Finds engine messages by name (any access level, declared in the class or a base class
    // below MonoBehaviour) and calls them; an exception is logged, as Unity does.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        public static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            MethodInfo found;
            if (cache.TryGetValue(key, out found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            MethodInfo zeroArgs = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int count = m.GetParameters().Length;
                    if (count == argCount && found == null)
                    {
                        found = m;
                    }
                    else if (count == 0 && zeroArgs == null)
                    {
                        zeroArgs = m;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            found = found ?? zeroArgs;
            cache[key] = found;
            return found;
        }

        // Returns whether the behaviour has the message.
        public static bool Send(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo method = Find(mb.GetType(), name, args.Length);
            if (method == null)
            {
                return false;
            }
            try
            {
                object result = method.Invoke(mb, method.GetParameters().Length == 0 ? null : args);
                IEnumerator routine = result as IEnumerator;
                if (routine != null && !mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }
    }
}
