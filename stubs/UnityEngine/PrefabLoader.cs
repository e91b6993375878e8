// Stand-in for Unity's prefab assets (Unity engine): builds a template GameObject tree (not live) from the plain JSON prefab form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using LitJson;

namespace UnityEngine
{
    /// <summary>
    /// Reads {"name":..., "active":true, "tag":..., "layer":0, "components":[{"type":"X", "enabled":true,
    /// "fields":{...}}], "children":[...]}. Field values: number, bool, string, enum name or number,
    /// array (arrays and List&lt;T&gt;), object (a [Serializable] class or struct), "@Child/Path" for a
    /// GameObject/Transform/component in the prefab ("@" = the root), or a name for an asset.
    /// </summary>
    internal static class PrefabLoader
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static GameObject Load(string file)
        {
            JsonData json;
            try { json = JsonMapper.ToObject(File.ReadAllText(file)); }
            catch (Exception e) { Debug.LogError("Prefab " + file + " is not valid JSON: " + e.Message); return null; }
            List<KeyValuePair<Component, JsonData>> pending = new List<KeyValuePair<Component, JsonData>>();
            GameObject root = Build(json, null, pending, Path.GetFileNameWithoutExtension(file));
            foreach (KeyValuePair<Component, JsonData> p in pending)
            {
                // A Transform listed before a component that needs a RectTransform was replaced by one.
                object target = p.Key is Transform ? p.Key.gameObject.transform : p.Key;
                foreach (string key in p.Value.Keys)
                    SetMember(target, key, p.Value[key], root, file);
            }
            return root;
        }

        static JsonData Get(JsonData node, string key) => node.ContainsKey(key) ? node[key] : null;
        static string Str(JsonData node, string key, string fallback) => Get(node, key)?.ToString() ?? fallback;

        static GameObject Build(JsonData node, Transform parent, List<KeyValuePair<Component, JsonData>> pending, string fallbackName)
        {
            JsonData comps = Get(node, "components");
            bool rect = false;
            if (comps != null)
                foreach (JsonData c in comps)
                    if (Str(c, "type", "") == "RectTransform" || Str(c, "type", "") == "UnityEngine.RectTransform") rect = true;
            GameObject go = new GameObject(Str(node, "name", fallbackName), false, rect ? new[] { typeof(RectTransform) } : null);
            if (Get(node, "active") is JsonData active && active.IsBoolean) go.m_ActiveSelf = (bool)active;
            go.tag = Str(node, "tag", null);
            if (Get(node, "layer") is JsonData layer) go.layer = layer.IsInt ? (int)layer : LayerMask.NameToLayer((string)layer);
            if (parent != null)
            {
                go.transform.m_Parent = parent;
                parent.m_Children.Add(go.transform);
            }
            HashSet<Component> claimed = new HashSet<Component>();
            if (comps != null)
                foreach (JsonData c in comps)
                {
                    string typeName = Str(c, "type", "");
                    Type type = FindType(typeName);
                    if (type == null) { Debug.LogWarning("Prefab '" + go.name + "': no component type '" + typeName + "'"); continue; }
                    Component comp;
                    if (typeof(Transform).IsAssignableFrom(type)) comp = go.transform;
                    else
                    {
                        // One that RequireComponent already added is used rather than added twice.
                        Component existing = go.GetComponent(type);
                        comp = existing != null && existing.GetType() == type && !claimed.Contains(existing) ? existing : go.AddComponent(type);
                    }
                    if (comp == null) continue;
                    claimed.Add(comp);
                    if (comp is Behaviour b && Get(c, "enabled") is JsonData e && e.IsBoolean) b.m_Enabled = (bool)e;
                    if (Get(c, "fields") is JsonData f && f.IsObject)
                        pending.Add(new KeyValuePair<Component, JsonData>(comp, f));
                }
            if (Get(node, "children") is JsonData children)
                foreach (JsonData child in children)
                    Build(child, go.transform, pending, "GameObject");
            return go;
        }

        /// <summary>A component type by full name, else by simple name, in the loaded assemblies.</summary>
        internal static Type FindType(string name)
        {
            lock (s_Types)
            {
                if (s_Types.TryGetValue(name, out Type found)) return found;
                List<Type> bySimpleName = new List<Type>();
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type t in types)
                    {
                        if (t == null || !typeof(Component).IsAssignableFrom(t)) continue;
                        if (t.FullName == name) { found = t; break; }
                        if (t.Name == name) bySimpleName.Add(t);
                    }
                    if (found != null) break;
                }
                if (found == null && bySimpleName.Count > 0)
                {
                    found = bySimpleName[0];
                    if (bySimpleName.Count > 1)
                        Debug.LogWarning("Prefab component type '" + name + "' is ambiguous; using " + found.FullName + " (write the full name)");
                }
                if (found != null) s_Types[name] = found;
                return found;
            }
        }

        static void SetMember(object target, string key, JsonData value, GameObject root, string file)
        {
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(key, Members);
                if (f != null && !f.IsLiteral) { f.SetValue(target, Convert(value, f.FieldType, root, file)); return; }
                PropertyInfo p = t.GetProperty(key, Members);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) { p.SetValue(target, Convert(value, p.PropertyType, root, file)); return; }
            }
            Debug.LogWarning("Prefab " + Path.GetFileName(file) + ": " + target.GetType().Name + " has no field '" + key + "'");
        }

        static object Convert(JsonData v, Type type, GameObject root, string file)
        {
            if (v == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (v.IsObject && typeof(ScriptableObject).IsAssignableFrom(type)) // a data asset written in place
                {
                    ScriptableObject asset = ScriptableObject.CreateInstance(type);
                    foreach (string key in v.Keys) SetMember(asset, key, v[key], root, file);
                    return asset;
                }
                string s = v.ToString();
                if (s.StartsWith("@")) return Reference(s, type, root, file);
                return Resources.Load(s, type); // another prefab or a placeholder asset
            }
            if (type.IsEnum)
                return v.IsString ? Enum.Parse(type, (string)v, true) : Enum.ToObject(type, (int)Number(v, typeof(int)));
            if (type == typeof(string)) return v.IsString ? (string)v : v.ToJson();
            if (type.IsPrimitive || type == typeof(decimal)) return Number(v, type);
            if (v.IsArray)
            {
                if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    Type elem = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    IList list = type.IsArray ? Array.CreateInstance(elem, v.Count) : (IList)Activator.CreateInstance(type);
                    for (int i = 0; i < v.Count; i++)
                        if (type.IsArray) list[i] = Convert(v[i], elem, root, file);
                        else list.Add(Convert(v[i], elem, root, file));
                    return list;
                }
                if (type.IsValueType) // [x, y, z] for Vector3, Color ...
                {
                    object box = Activator.CreateInstance(type);
                    FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
                    for (int i = 0; i < v.Count && i < fields.Length; i++) fields[i].SetValue(box, Convert(v[i], fields[i].FieldType, root, file));
                    return box;
                }
            }
            if (v.IsObject)
            {
                object obj = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
                foreach (string key in v.Keys) SetMember(obj, key, v[key], root, file);
                return obj;
            }
            Debug.LogWarning("Prefab " + Path.GetFileName(file) + ": can't read " + v.ToJson() + " as " + type.Name);
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        static object Number(JsonData v, Type type)
        {
            object raw = v.IsInt ? (int)v : v.IsLong ? (long)v : v.IsDouble ? (double)v : v.IsBoolean ? (bool)v : (object)v.ToString();
            return System.Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
        }

        static object Reference(string s, Type type, GameObject root, string file)
        {
            string path = s.Substring(1);
            Transform t = path.Length == 0 ? root.transform : root.transform.Find(path);
            if (t == null) { Debug.LogWarning("Prefab " + Path.GetFileName(file) + ": no child '" + path + "'"); return null; }
            if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
            if (typeof(Component).IsAssignableFrom(type))
            {
                Component c = t.gameObject.GetComponent(type);
                if (c == null) Debug.LogWarning("Prefab " + Path.GetFileName(file) + ": '" + path + "' has no " + type.Name);
                return c;
            }
            return null;
        }
    }
}
