/*
 * Keeps one combined delegate per event name. AddListener and RemoveListener add or take away a
 * handler through Delegate.Combine and Delegate.Remove. Broadcast fetches the delegate cast to the
 * Action shape of its own type arguments and invokes it. A name with no listeners is absent from
 * the map, so broadcasting it does nothing.
 */
using System;
using System.Collections.Generic;

namespace CF.Events
{
    /// <summary>
    /// Named events with 0 to 4 typed arguments. A listener only hears broadcasts of its own
    /// argument types; a broadcast that meets a listener of other types logs an error.
    /// </summary>
    public class EventDispatcher
    {
        /// <summary>
        /// Event name to the multicast delegate of all its listeners; static, so one map serves the
        /// whole program.
        /// </summary>
        private static readonly Dictionary<string, Delegate> mEventMap = new Dictionary<string, Delegate>();

        private static void Add(string eventType, Delegate handler)
        {
            // When the name is new, d stays null, and Combine(null, handler) is just the handler.
            mEventMap.TryGetValue(eventType, out var d);
            mEventMap[eventType] = Delegate.Combine(d, handler);
        }

        private static void Remove(string eventType, Delegate handler)
        {
            if (mEventMap.TryGetValue(eventType, out var d))
            {
                d = Delegate.Remove(d, handler);
                // Removing the last handler leaves null; the name is then dropped so the map keeps
                // no empty entries.
                if (d == null)
                {
                    mEventMap.Remove(eventType);
                }
                else
                {
                    mEventMap[eventType] = d;
                }
            }
        }

        private static T Get<T>(string eventType) where T : Delegate
        {
            if (!mEventMap.TryGetValue(eventType, out var d))
            {
                return null;
            }
            // The cast succeeds only for the exact delegate type: listeners of Action<int> are not
            // reached by a broadcast shaped as Action<long>, even though int converts to long.
            if (d is T t)
            {
                return t;
            }
            // A mismatch is logged with both delegate types, and the broadcast reaches no
            // listener.
            LogUtil.LogError("事件参数不匹配: " + eventType + " 监听 " + d.GetType() + " 广播 " + typeof(T));
            return null;
        }

        public static void AddListener(string eventType, Action handler) { Add(eventType, handler); }
        public static void AddListener<T>(string eventType, Action<T> handler) { Add(eventType, handler); }
        public static void AddListener<T, U>(string eventType, Action<T, U> handler) { Add(eventType, handler); }
        public static void AddListener<T, U, V>(string eventType, Action<T, U, V> handler) { Add(eventType, handler); }
        public static void AddListener<T, U, V, W>(string eventType, Action<T, U, V, W> handler) { Add(eventType, handler); }

        public static void RemoveListener(string eventType, Action handler) { Remove(eventType, handler); }
        public static void RemoveListener<T>(string eventType, Action<T> handler) { Remove(eventType, handler); }
        public static void RemoveListener<T, U>(string eventType, Action<T, U> handler) { Remove(eventType, handler); }
        public static void RemoveListener<T, U, V>(string eventType, Action<T, U, V> handler) { Remove(eventType, handler); }
        public static void RemoveListener<T, U, V, W>(string eventType, Action<T, U, V, W> handler) { Remove(eventType, handler); }

        public static void Broadcast(string eventType) { Get<Action>(eventType)?.Invoke(); }
        /// <summary>
        /// T is inferred from the argument's static type, so Broadcast(name, someInt) needs an
        /// Action&lt;int&gt; listener.
        /// </summary>
        public static void Broadcast<T>(string eventType, T arg1) { Get<Action<T>>(eventType)?.Invoke(arg1); }
        public static void Broadcast<T, U>(string eventType, T arg1, U arg2) { Get<Action<T, U>>(eventType)?.Invoke(arg1, arg2); }
        public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3) { Get<Action<T, U, V>>(eventType)?.Invoke(arg1, arg2, arg3); }
        public static void Broadcast<T, U, V, W>(string eventType, T arg1, U arg2, V arg3, W arg4) { Get<Action<T, U, V, W>>(eventType)?.Invoke(arg1, arg2, arg3, arg4); }
    }
}

/// <summary>
/// The same dispatcher under the name most of the game uses.
/// </summary>
public class EventDispatcher : CF.Events.EventDispatcher
{
}
