// Stand-in for the Unity player loop (Unity engine): the live-object registry, the life cycle and the frame runner.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Plays the part of Unity's player loop. <see cref="Frame"/> plays one frame; <see cref="Reset"/>
    /// destroys every live object and clears the engine state (tests call it between tests).
    /// </summary>
    public static class StandIn
    {
        static readonly List<GameObject> s_Live = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly HashSet<GameObject> s_Destroying = new HashSet<GameObject>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> s_Methods = new Dictionary<(Type, string, bool), MethodInfo>();

        /// <summary>Folder that stands for the project's Assets/ (null: found by walking up from the current directory).</summary>
        public static string AssetsPath { get; set; }

        /// <summary>Plays one frame: Time advances by deltaTime, then Start, FixedUpdate, Update, Invoke timers, coroutines, LateUpdate, end-of-frame coroutines and the Destroy calls made so far.</summary>
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            AsyncOperation.Tick();
            RunStarts();
            Send("FixedUpdate");
            Physics2D.Step();
            Send("Update");
            Invokes.Run();
            Coroutines.Run(false);
            Send("LateUpdate");
            Coroutines.Run(true);
            RunDestroys();
        }

        /// <summary>Destroys every live object now (OnDisable/OnDestroy run) and clears coroutines, invokes, input, loaded prefabs and Time.</summary>
        public static void Reset()
        {
            // OnDestroy may make new objects (a singleton's Instance): those go too, a few rounds deep.
            for (int round = 0; round < 5 && s_Live.Count > 0; round++)
                foreach (GameObject go in s_Live.ToArray())
                    if (!go.m_Destroyed && go.transform.m_Parent == null) DestroyNow(go);
            foreach (GameObject go in s_Live)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            s_Live.Clear();
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Physics2D.Clear();
            AsyncOperation.Clear();
            Input.Reset();
            Application.ResetQuit();
            Resources.ClearCache();
            Time.Reset();
        }

        // ---- registry ----
        internal static void Register(GameObject go)
        {
            go.m_Live = true;
            s_Live.Add(go);
        }

        /// <summary>Makes a built (template-like) tree live: registered, scripts known, and woken when active.</summary>
        internal static void GoLive(GameObject root)
        {
            List<GameObject> tree = new List<GameObject>();
            Collect(root, tree);
            foreach (GameObject go in tree)
            {
                Register(go);
                foreach (Component c in go.m_Components)
                    if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
            }
            if (root.activeInHierarchy) Activate(root);
        }

        internal static List<GameObject> LiveObjects()
        {
            List<GameObject> list = new List<GameObject>(s_Live.Count);
            foreach (GameObject go in s_Live)
                if (!go.m_Destroyed) list.Add(go);
            return list;
        }

        internal static List<Object> FindObjects(Type type, bool includeInactive, bool firstOnly)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in s_Live)
            {
                if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
                if (firstOnly && found.Count > 0) break;
            }
            return found;
        }

        // ---- life cycle ----
        /// <summary>The most derived instance method of that name (private ones too), without parameters
        /// (or, unless messageOnly, with one); cached per type.</summary>
        internal static MethodInfo FindMethod(Type type, string name, bool messageOnly = false)
        {
            var key = (type, name, messageOnly);
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue(key, out MethodInfo m)) return m;
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    foreach (MethodInfo mi in t.GetMethods(flags))
                    {
                        int n = mi.GetParameters().Length;
                        if (mi.Name == name && !mi.IsGenericMethodDefinition && n <= (messageOnly ? 0 : 1) && (m == null || n == 0))
                            m = mi;
                    }
                s_Methods[key] = m;
                return m;
            }
        }

        /// <summary>Calls a life-cycle message (Awake, Start, Update ...) on a script; an exception is logged, not thrown.</summary>
        internal static object Call(Component c, string message)
        {
            if (!(c is MonoBehaviour)) return null;
            MethodInfo m = FindMethod(c.GetType(), message, true);
            if (m == null) return null;
            try { return m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, c); }
            catch (Exception e) { Debug.LogException(e, c); }
            return null;
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.m_GameObject;
            if (!go.m_Live) return;
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
            if (go.activeInHierarchy) Wake(c);
        }

        // Awake (once), then OnEnable if enabled: what Unity does when a component's GameObject becomes active.
        static void Wake(Component c)
        {
            if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.m_Enabled && !c.m_EnableCalled && !c.m_Destroyed && c.m_GameObject.activeInHierarchy)
            {
                c.m_EnableCalled = true;
                Call(c, "OnEnable");
            }
        }

        static void Disable(Component c)
        {
            if (!c.m_EnableCalled) return;
            c.m_EnableCalled = false;
            Call(c, "OnDisable");
        }

        /// <summary>Called when a live GameObject's activeInHierarchy changed (SetActive or SetParent).</summary>
        internal static void ActiveChanged(GameObject go)
        {
            if (!go.m_Live || go.m_Destroyed) return;
            if (go.activeInHierarchy) Activate(go);
            else Deactivate(go);
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Wake(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf && go.activeInHierarchy) Activate(child.m_GameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            GameObject go = b.m_GameObject;
            if (go == null || !go.m_Live || b.m_Destroyed || !go.activeInHierarchy) return;
            if (b.m_Enabled) Wake(b);
            else Disable(b);
        }

        static bool Runs(MonoBehaviour b) => !b.m_Destroyed && b.m_EnableCalled;

        static void RunStarts()
        {
            // Starts can create objects whose Start is due before the first Update too.
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour b in s_Behaviours.ToArray())
                {
                    if (b.m_Started || !Runs(b)) continue;
                    b.m_Started = true;
                    any = true;
                    if (Call(b, "Start") is IEnumerator routine && Runs(b)) b.StartCoroutine(routine);
                }
                if (!any) break;
            }
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (b.m_Started && Runs(b)) Call(b, message);
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        static void RunDestroys()
        {
            // An OnDestroy may Destroy more: those go in the same frame too.
            for (int round = 0; round < 10; round++)
            {
                List<KeyValuePair<Object, float>> due = s_PendingDestroy.FindAll(p => p.Value <= Time.time);
                if (due.Count == 0) return;
                s_PendingDestroy.RemoveAll(p => p.Value <= Time.time);
                foreach (KeyValuePair<Object, float> p in due)
                    if (!p.Key.m_Destroyed) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go) DestroyTree(go);
            else if (obj is Transform) Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c) DestroyComponent(c);
            else obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            Disable(c);
            if (c.m_Awoken) Call(c, "OnDestroy");
            Forget(c);
            c.m_GameObject.m_Components.Remove(c);
        }

        static void DestroyTree(GameObject root)
        {
            if (!s_Destroying.Add(root)) return; // Destroy called again from an OnDestroy of this tree
            List<GameObject> tree = new List<GameObject>();
            Collect(root, tree);
            if (root.m_Live && root.activeInHierarchy) Deactivate(root);
            foreach (GameObject go in tree)
                foreach (Component c in go.m_Components.ToArray())
                    if (c.m_Awoken && !c.m_Destroyed) Call(c, "OnDestroy");
            Transform t = root.transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            t.m_Parent = null;
            foreach (GameObject go in tree)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) Forget(c);
                s_Live.Remove(go);
            }
            s_Destroying.Remove(root);
        }

        static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.m_Children) Collect(child.m_GameObject, list);
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            c.m_EnableCalled = false;
            if (c is MonoBehaviour mb)
            {
                s_Behaviours.Remove(mb);
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
            }
        }
    }
}
