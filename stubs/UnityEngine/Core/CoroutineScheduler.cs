// Stand-in for Unity's coroutine scheduler (Unity engine): runs MonoBehaviour coroutines, nested enumerators and yield instructions per frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class CoroutineScheduler
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            Coroutine,
            Operation
        }

        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine();
            c.m_Owner = owner;
            c.m_Root = routine;
            c.m_Stack.Push(routine);
            owner.m_Coroutines.Add(c);
            s_Running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c.m_Done) return;
            Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            if (owner.m_Coroutines.Count == 0) return;
            foreach (Coroutine c in owner.m_Coroutines.ToArray()) Stop(c);
        }

        internal static void Clear()
        {
            foreach (Coroutine c in s_Running) c.m_Done = true;
            s_Running.Clear();
        }

        private static void Finish(Coroutine c)
        {
            c.m_Done = true;
            c.m_Stack.Clear();
            c.m_Owner.m_Coroutines.Remove(c);
            s_Running.Remove(c);
            // Coroutines waiting on this one continue at once.
            foreach (Coroutine waiter in s_Running.ToArray())
            {
                if (!waiter.m_Done && waiter.m_Wait == Wait.Coroutine && waiter.m_WaitCoroutine == c)
                {
                    waiter.m_WaitCoroutine = null;
                    Advance(waiter);
                }
            }
        }

        // Runs the coroutine until its next yield (or its end).
        private static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    if (!c.m_Done) Finish(c);
                    return;
                }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                c.m_WaitFrame = Time.s_FrameCount;
                if (y is WaitForSeconds wfs)
                {
                    c.m_Wait = Wait.Seconds;
                    c.m_WaitUntil = Time.s_Time + wfs.m_Seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    c.m_Wait = Wait.EndOfFrame;
                    // Inside a frame, before its end-of-frame step: this frame; otherwise the next one.
                    if (EngineLoop.s_InFrame && !EngineLoop.s_InEndOfFrame) c.m_WaitFrame = Time.s_FrameCount - 1;
                }
                else if (y is Coroutine other)
                {
                    if (other.m_Done) continue;
                    c.m_Wait = Wait.Coroutine;
                    c.m_WaitCoroutine = other;
                }
                else if (y is AsyncOperation op)
                {
                    if (op.isDone) continue;
                    c.m_Wait = Wait.Operation;
                    c.m_WaitOperation = op;
                }
                else
                {
                    // A yielded WaitForFixedUpdate, or any other value not matched above, waits
                    // one frame here, whereas Unity resumes after WaitForFixedUpdate only once the
                    // next physics step has run.
                    c.m_Wait = Wait.NextFrame;
                }
                return;
            }
        }

        // Resumes coroutines whose wait is over: the normal step after Update, or the end-of-frame step.
        internal static void RunStep(bool endOfFrame)
        {
            if (s_Running.Count == 0) return;
            Coroutine[] snapshot = s_Running.ToArray();
            int frame = Time.s_FrameCount;
            foreach (Coroutine c in snapshot)
            {
                if (c.m_Done) continue;
                bool resume = false;
                switch (c.m_Wait)
                {
                    case Wait.NextFrame:
                        resume = !endOfFrame && frame > c.m_WaitFrame;
                        break;
                    case Wait.Seconds:
                        resume = !endOfFrame && frame > c.m_WaitFrame && Time.s_Time + 1e-6 >= c.m_WaitUntil;
                        break;
                    case Wait.EndOfFrame:
                        resume = endOfFrame && frame > c.m_WaitFrame;
                        break;
                    case Wait.Coroutine:
                        resume = c.m_WaitCoroutine == null || c.m_WaitCoroutine.m_Done;
                        break;
                    case Wait.Operation:
                        resume = !endOfFrame && c.m_WaitOperation.isDone;
                        break;
                }
                if (!resume) continue;
                c.m_WaitCoroutine = null;
                c.m_WaitOperation = null;
                Advance(c);
            }
        }
    }
}
