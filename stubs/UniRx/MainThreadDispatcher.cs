// Part of the UniRx stand-in: MainThreadDispatcher, the frame pump on EngineHost.BeforeUpdate and the hidden coroutine host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace UniRx
{
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        static readonly object gate = new object();
        static readonly Queue<Action> posted = new Queue<Action>();
        static readonly List<UpdateEntry> updates = new List<UpdateEntry>();
        static MainThreadDispatcher instance;
        static int mainThreadId;

        static MainThreadDispatcher()
        {
            mainThreadId = Thread.CurrentThread.ManagedThreadId;
            EngineHost.BeforeUpdate += OnBeforeUpdate;
            EngineHost.Resetting += OnResetting;
        }

        public static bool IsMainThread
        {
            get { return Thread.CurrentThread.ManagedThreadId == mainThreadId; }
        }

        // Runs the action now on the main thread, otherwise at the start of the next frame.
        public static void Send(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        // Runs the action at the start of the next frame.
        public static void Post(Action action)
        {
            lock (gate)
            {
                posted.Enqueue(action);
            }
        }

        public static Coroutine SendStartCoroutine(IEnumerator routine)
        {
            return Instance.StartCoroutine(routine);
        }

        // The host of FromCoroutine: a hidden object kept across scene loads, made again once destroyed.
        static MainThreadDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    var host = new GameObject("MainThreadDispatcher");
                    DontDestroyOnLoad(host);
                    instance = host.AddComponent<MainThreadDispatcher>();
                }
                return instance;
            }
        }

        // The action runs at the start of every frame until the returned handle is disposed.
        internal static IDisposable RegisterUpdate(Action action)
        {
            var entry = new UpdateEntry(action);
            lock (gate)
            {
                updates.Add(entry);
            }
            return entry;
        }

        static void OnBeforeUpdate()
        {
            mainThreadId = Thread.CurrentThread.ManagedThreadId;

            Action[] queued;
            UpdateEntry[] current;
            lock (gate)
            {
                queued = posted.ToArray();
                posted.Clear();
                updates.RemoveAll(x => x.IsDisposed);
                current = updates.ToArray();
            }

            foreach (var action in queued)
            {
                Run(action);
            }
            foreach (var entry in current)
            {
                if (!entry.IsDisposed)
                {
                    Run(entry.Action);
                }
            }
        }

        // An exception is logged as Unity logs one thrown from Update, and the frame goes on.
        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        static void OnResetting()
        {
            lock (gate)
            {
                posted.Clear();
                foreach (var entry in updates)
                {
                    entry.Dispose();
                }
                updates.Clear();
            }
            instance = null;
            mainThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        sealed class UpdateEntry : IDisposable
        {
            public readonly Action Action;
            public volatile bool IsDisposed;

            public UpdateEntry(Action action)
            {
                Action = action;
            }

            public void Dispose()
            {
                IsDisposed = true;
            }
        }
    }
}
