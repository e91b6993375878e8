// Stand-in for Unity's Instantiate (Unity engine): copies a GameObject tree with its components' field values and remaps references inside the tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Type[] RectTypes = { typeof(RectTransform) };

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
            if (source == null) return CloneAsset(original);

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);

            Transform t = copy.transform, st = source.transform;
            if (pos.HasValue)
            {
                t.SetParent(parent, false);
                t.position = pos.Value;
                t.rotation = rot.Value;
            }
            else if (parent == null || worldSpace)
            {
                t.m_LocalPosition = st.position; // keeps the original's place in the world
                t.m_LocalRotation = st.rotation;
                t.SetParent(parent, true);
            }
            else t.SetParent(parent, false);
            StandIn.GoLive(copy);
            return original is Component ? map[original] : copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            Transform st = src.transform;
            GameObject go = new GameObject(src.name, false, st is RectTransform ? RectTypes : null);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            Transform t = go.transform;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            map[st] = t;
            if (st is RectTransform) CopyFields(st, t, map);
            foreach (Component sc in src.m_Components)
            {
                if (sc is Transform) continue;
                Component c = (Component)Activator.CreateInstance(sc.GetType(), true);
                c.m_GameObject = go;
                if (sc is Behaviour sb) ((Behaviour)c).m_Enabled = sb.m_Enabled;
                go.m_Components.Add(c);
                map[sc] = c;
            }
            foreach (Transform child in st.m_Children)
            {
                Transform ct = CloneTree(child.m_GameObject, map).transform;
                ct.m_Parent = t;
                t.m_Children.Add(ct);
            }
            return go;
        }

        static Object CloneAsset(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static bool IsEngineBase(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object);

        /// <summary>Copies the fields declared below the engine base classes: serialized ones (public or
        /// [SerializeField]) by value, deep for [Serializable] classes; other fields only when they are
        /// plain values, Object references or collections of those. Delegates, dictionaries and the like
        /// keep the new object's own initial value, as Unity's serializer does.</summary>
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    // Fields that are neither public nor [SerializeField] are still copied here
                    // when they hold plain values, strings, Object references or arrays and lists
                    // of those; Unity's Instantiate copies only serialized fields and leaves the
                    // others at the clone's initial values.
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (TryCopy(f.GetValue(src), f.FieldType, serialized, map, depth, out object value))
                        f.SetValue(dst, value);
                }
        }

        static bool IsListType(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool IsPlainClass(Type t) =>
            t.IsClass && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);

        static bool CanCopy(Type t, bool deep) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (deep && IsPlainClass(t));

        static bool TryCopy(object value, Type type, bool deep, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            if (type.IsValueType || type == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value is Object o && map.TryGetValue(o, out Object mapped)) result = mapped;
                return true;
            }
            if (type.IsArray || IsListType(type))
            {
                Type elem = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                if (!CanCopy(elem, deep)) return false;
                // A null array or list stays null in the clone; Unity's serializer gives a
                // serialized field of this kind an empty one instead.
                if (value == null) return true;
                IList from = (IList)value;
                IList to = type.IsArray ? Array.CreateInstance(elem, from.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < from.Count; i++)
                {
                    TryCopy(from[i], elem, deep, map, depth + 1, out object item);
                    if (type.IsArray) to[i] = item; else to.Add(item);
                }
                result = to;
                return true;
            }
            if (!deep || !IsPlainClass(type)) return false;
            // A null [Serializable] object stays null here; Unity's serializer creates a new
            // instance for such a serialized field.
            if (value == null || depth >= 10) return true;
            object copy;
            try { copy = Activator.CreateInstance(value.GetType(), true); }
            catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(value.GetType()); }
            CopyFields(value, copy, map, depth + 1);
            result = copy;
            return true;
        }
    }
}
