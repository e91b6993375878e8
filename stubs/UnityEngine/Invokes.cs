// Stand-in for Unity's Invoke/InvokeRepeating timers (Unity engine): methods called by name on game time.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Invokes
    {
        sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat; // < 0: once
        }

        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float delay, float repeat)
        {
            if (StandIn.FindMethod(owner.GetType(), method, true) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            s_Entries.Add(new Entry { Owner = owner, Method = method, Due = Time.time + Math.Max(0f, delay), Repeat = repeat });
        }

        /// <summary>Calls the invokes that are due (each at most once a frame).</summary>
        internal static void Run()
        {
            foreach (Entry e in s_Entries.ToArray())
            {
                if (e.Due > Time.time || !s_Entries.Contains(e)) continue;
                if (e.Repeat < 0) s_Entries.Remove(e);
                else e.Due += Math.Max(e.Repeat, 0.0001f);
                if (e.Owner.m_Destroyed) continue;
                MethodInfo m = StandIn.FindMethod(e.Owner.GetType(), e.Method, true);
                try { m.Invoke(e.Owner, null); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, e.Owner); }
            }
        }

        internal static void Cancel(MonoBehaviour owner, string method) =>
            s_Entries.RemoveAll(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            s_Entries.Exists(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));

        internal static void Clear() => s_Entries.Clear();
    }
}
