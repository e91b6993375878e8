// Stand-in for UnityEngine.AsyncOperation (Unity engine): finish on the next frame once activation is allowed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        static readonly List<AsyncOperation> s_Pending = new List<AsyncOperation>();
        readonly Action m_OnDone;
        Action<AsyncOperation> m_Completed;

        /// <summary>An operation that finishes on the next StandIn.Frame (when allowSceneActivation is true) and then runs onDone.</summary>
        public AsyncOperation(Action onDone = null)
        {
            m_OnDone = onDone;
            s_Pending.Add(this);
        }

        public bool isDone { get; private set; }
        public float progress { get; private set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        /// <summary>Fires when done; a handler added after that runs at once, as in Unity.</summary>
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value?.Invoke(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }

        internal static void Tick()
        {
            foreach (AsyncOperation op in s_Pending.ToArray())
            {
                if (!op.allowSceneActivation) { op.progress = 0.9f; continue; }
                s_Pending.Remove(op);
                try { op.m_OnDone?.Invoke(); }
                catch (Exception e) { Debug.LogException(e); }
                op.progress = 1f;
                op.isDone = true;
                op.m_Completed?.Invoke(op);
            }
        }

        internal static void Clear() => s_Pending.Clear();
    }
}
