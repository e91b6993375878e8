// Stand-in for UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0..T3>): runtime listeners only, invoked in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Holds runtime listeners only: persistent, Inspector-set calls are neither kept nor invoked,
    /// unlike Unity. Listeners are stored as plain delegates and cast back to the event's action
    /// type on each Invoke.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>Holds the listeners; Invoke calls a snapshot, so listeners added or removed while
    /// invoking take effect on the next Invoke (as in Unity).</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> mCalls = new List<Delegate>();

        protected void AddCall(Delegate call) { if (call != null) mCalls.Add(call); }

        protected void RemoveCall(Delegate call)
        {
            for (int i = mCalls.Count - 1; i >= 0; i--)
                if (Equals(mCalls[i], call)) { mCalls.RemoveAt(i); }
        }

        protected Delegate[] Calls() => mCalls.ToArray();

        public void RemoveAllListeners() => mCalls.Clear();

        /// <summary>Number of runtime listeners (for tests; Unity counts persistent ones only).</summary>
        public int GetListenerCount() => mCalls.Count;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() { foreach (var c in Calls()) ((UnityAction)c)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) { foreach (var c in Calls()) ((UnityAction<T0>)c)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (var c in Calls()) ((UnityAction<T0, T1>)c)(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (var c in Calls()) ((UnityAction<T0, T1, T2>)c)(arg0, arg1, arg2); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { foreach (var c in Calls()) ((UnityAction<T0, T1, T2, T3>)c)(arg0, arg1, arg2, arg3); }
    }
}
