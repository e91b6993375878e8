using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Custom
{
    public static class Util
    {
        private static readonly Stack<StringBuilder> mBuilderPool = new Stack<StringBuilder>();

        public static StringBuilder GetStringBuilder()
        {
            return mBuilderPool.Count > 0 ? mBuilderPool.Pop() : new StringBuilder();
        }

        public static void RecycleStringBuiler(StringBuilder sb)
        {
            sb.Clear();
            mBuilderPool.Push(sb);
        }

        public static GameObject Find(string name)
        {
            return GameObject.Find(name);
        }

        /// <summary>
        /// Depth-first search of the whole subtree for a child of that name.
        /// </summary>
        public static Transform FindChild(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                if (child.name == name)
                {
                    return child;
                }
                var found = FindChild(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static void SetLayer(GameObject go, int layer, bool includeChildren)
        {
            go.layer = layer;
            if (includeChildren)
            {
                foreach (Transform child in go.transform)
                {
                    SetLayer(child.gameObject, layer, true);
                }
            }
        }

        /// <summary>
        /// Rebuilds the dictionary so that enumeration follows the keys in ascending order.
        /// </summary>
        public static void SortDictionaryByKeyASC<TValue>(Dictionary<string, TValue> dict)
        {
            var keys = new List<string>(dict.Keys);
            keys.Sort(System.StringComparer.Ordinal);
            var values = new List<TValue>();
            foreach (var key in keys)
            {
                values.Add(dict[key]);
            }
            dict.Clear();
            for (int i = 0; i < keys.Count; i++)
            {
                dict.Add(keys[i], values[i]);
            }
        }

        /// <summary>
        /// Text for an emoji-capable label; without emoji art the text stands as it is.
        /// </summary>
        public static string GetEmojiText(string text)
        {
            return text;
        }

        /// <summary>
        /// The text without its rich-text colour tags.
        /// </summary>
        public static string GetColorlessText(string text)
        {
            return Regex.Replace(text, "</?color[^>]*>", string.Empty);
        }
    }
}
