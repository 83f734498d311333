// Part of the Unity engine stand-in: coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Waits while keepWaiting is true (checked once per frame, from the next frame on).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;

        // What the coroutine waits for since frame yieldFrame.
        internal object waitingFor;
        internal double resumeTime;
        internal int yieldFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            running.Add(co);
            Step(co);
            return co;
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    Finish(co);
                }
            }
        }

        public static void Clear()
        {
            foreach (Coroutine co in running)
            {
                co.finished = true;
            }
            running.Clear();
        }

        static void Finish(Coroutine co)
        {
            co.finished = true;
            running.Remove(co);
        }

        // endOfFrame: the pass after LateUpdate, for WaitForEndOfFrame only.
        public static void RunPass(bool endOfFrame)
        {
            int frame = EngineHost.FrameCount;
            foreach (Coroutine co in running.ToArray())
            {
                if (co.finished)
                {
                    continue;
                }
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                if ((co.waitingFor is WaitForEndOfFrame) != endOfFrame)
                {
                    continue;
                }
                if (!endOfFrame && (frame <= co.yieldFrame || !IsReady(co)))
                {
                    continue;
                }
                Step(co);
            }
        }

        static bool IsReady(Coroutine co)
        {
            object wait = co.waitingFor;
            if (wait is WaitForSeconds)
            {
                // Game time here is frameCount / 30 with no time scale, unlike Unity's scaled
                // Time.time. With the small tolerance, WaitForSeconds(0.1f) yielded in frame 0
                // gets a resumeTime just over 0.1 and resumes after Update in frame 3, when Now
                // reaches 0.1.
                return EngineHost.Now + 1e-6 >= co.resumeTime;
            }
            CustomYieldInstruction custom = wait as CustomYieldInstruction;
            if (custom != null)
            {
                return !custom.keepWaiting;
            }
            Coroutine other = wait as Coroutine;
            if (other != null)
            {
                return other.finished;
            }
            AsyncOperation operation = wait as AsyncOperation;
            if (operation != null)
            {
                return operation.isDone;
            }
            return true;
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Step(Coroutine co)
        {
            while (!co.finished)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.finished)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator && !(yielded is CustomYieldInstruction))
                {
                    co.stack.Push((IEnumerator)yielded);
                    continue;
                }
                co.waitingFor = yielded;
                co.yieldFrame = EngineHost.InFrame ? EngineHost.FrameCount : EngineHost.FrameCount - 1;
                WaitForSeconds seconds = yielded as WaitForSeconds;
                if (seconds != null)
                {
                    co.resumeTime = EngineHost.Now + seconds.seconds;
                }
                return;
            }
        }
    }
}
