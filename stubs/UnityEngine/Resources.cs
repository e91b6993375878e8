// Stand-in for UnityEngine.Resources (Unity engine): prefabs from plain JSON files under Assets/Resources, art as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        internal static void ClearCache() { lock (s_Cache) s_Cache.Clear(); }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string key = type.FullName + ":" + path;
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out Object cached) && cached) return cached;
                Object asset = LoadUncached(path, type);
                if (asset != null) s_Cache[key] = asset;
                return asset;
            }
        }

        static string FindFile(string path, params string[] extensions)
        {
            string file = Path.Combine(Application.dataPath, "Resources", path);
            // A path written with its file extension is still found here, whereas Unity's
            // Resources.Load needs the extension left off.
            if (File.Exists(file)) return file;
            if (Path.HasExtension(path)) return null;
            foreach (string ext in extensions)
                if (File.Exists(file + ext)) return file + ext;
            return null;
        }

        static Object LoadUncached(string path, Type type)
        {
            bool any = type == typeof(Object);
            if (any || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                string file = FindFile(path, ".prefab");
                GameObject prefab = file != null ? PrefabLoader.Load(file) : null;
                if (prefab != null || !any)
                    return prefab == null || !typeof(Component).IsAssignableFrom(type) ? (Object)prefab : prefab.GetComponent(type);
            }
            if (any || typeof(TextAsset).IsAssignableFrom(type))
            {
                string file = FindFile(path, ".txt", ".json", ".bytes", ".xml", ".csv", ".yaml");
                if (file == null) return null;
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(path) };
            }
            if (type.IsAbstract || type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return null;
            // Art and other assets: a blank placeholder by any name.
            Object placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = Path.GetFileNameWithoutExtension(path);
            return placeholder;
        }
    }
}
