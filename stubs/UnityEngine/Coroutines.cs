// Stand-in for Unity's coroutine scheduler (Unity engine): steps the coroutines of live scripts on StandIn.Frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine };
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Step(co); // runs at once up to the first yield, as in Unity
            return co;
        }

        // Moves the coroutine on until it yields something to wait for, or ends.
        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e, co.m_Owner);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return; // stopped from inside
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                co.m_WaitFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.m_ResumeTime = Time.time + w.m_Seconds;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Stack.Clear();
            s_Running.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (Time.frameCount <= co.m_WaitFrame) return false;
            if (w is WaitForSeconds) return Time.time >= co.m_ResumeTime;
            if (w is Coroutine other) return other.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            // WaitForFixedUpdate, null and any other yielded value resume at the first Run(false)
            // of a later frame; Unity resumes WaitForFixedUpdate only after the next physics step.
            return true;
        }

        /// <summary>Resumes every coroutine whose wait is over (endOfFrame: only those waiting for the end of the frame).</summary>
        internal static void Run(bool endOfFrame)
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (!co.m_Done && Ready(co, endOfFrame)) Step(co);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co, IEnumerator routine, string methodName)
        {
            foreach (Coroutine c in s_Running.ToArray())
                if (ReferenceEquals(c.m_Owner, owner) && (ReferenceEquals(c, co) || (routine != null && c.m_Routine == routine) || (methodName != null && c.m_MethodName == methodName)))
                    Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Running.ToArray())
                if (ReferenceEquals(c.m_Owner, owner)) Finish(c);
        }

        internal static void Clear()
        {
            foreach (Coroutine c in s_Running.ToArray()) Finish(c);
        }
    }
}
