// Stand-in for UnityEngine.Object (Unity engine): names, ids, Unity's null rule for destroyed objects, Instantiate/Destroy/Find.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        readonly int m_InstanceID = Interlocked.Increment(ref s_NextId);
        internal bool m_Destroyed;
        string m_Name = "";

        public string name
        {
            get { return this is Component c && c.m_GameObject != null ? c.m_GameObject.name : m_Name; }
            set { if (this is Component c && c.m_GameObject != null) c.m_GameObject.name = value; else m_Name = value ?? ""; }
        }

        public int GetInstanceID() => m_InstanceID;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null), bNull = ReferenceEquals(b, null);
            if (aNull && bNull) return true;
            if (bNull) return a.m_Destroyed;
            if (aNull) return b.m_Destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }
        public override int GetHashCode() => m_InstanceID;
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        // ---- Instantiate ----
        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
            Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Cloner.Instantiate(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            Cloner.Instantiate(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Instantiate((Object)original, position, rotation, parent);

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            StandIn.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) StandIn.DestroyNow(obj); }
        /// <summary>
        /// The flag is ignored and the call acts like DestroyImmediate(obj), while Unity refuses to
        /// destroy an asset unless allowDestroyingAssets is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => DestroyImmediate(obj);
        /// <summary>
        /// Does nothing here, while Unity moves the object's root GameObject into a scene that is
        /// kept across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        // ---- Find (live, active objects only) ----
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            List<Object> found = StandIn.FindObjects(type, includeInactive, true);
            return found.Count > 0 ? found[0] : null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<Object> found = StandIn.FindObjects(typeof(T), includeInactive, false);
            T[] result = new T[found.Count];
            for (int i = 0; i < result.Length; i++) result[i] = (T)found[i];
            return result;
        }
        public static Object[] FindObjectsOfType(Type type) => StandIn.FindObjects(type, false, false).ToArray();
    }
}
