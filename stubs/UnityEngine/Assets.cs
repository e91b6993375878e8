// Stand-in for Unity's art assets (Unity engine): Sprite, Texture, Texture2D, AudioClip, AnimationClip, Material, Shader, Mesh — blank placeholders.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public sealed class Sprite : Object { }
    public sealed class AudioClip : Object { }

    public sealed class AnimationClip : Object
    {
        /// <summary>
        /// Does nothing here; Unity poses go as the clip stands at time.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Never null here, whatever the name; Unity returns null for a shader it can't find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    /// <summary>Holds the values set on it and draws nothing.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();

        internal Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            foreach (KeyValuePair<string, Vector4> p in source.m_Vectors) m_Vectors[p.Key] = p.Value;
            name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public void SetVector(string property, Vector4 value) => m_Vectors[property] = value;
        public Vector4 GetVector(string property) => m_Vectors.TryGetValue(property, out Vector4 v) ? v : Vector4.zero;
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
    }

    /// <summary>A text file under Assets/Resources (loaded only when the file exists).</summary>
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }
}
