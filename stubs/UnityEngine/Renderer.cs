// Stand-in for UnityEngine.Renderer, SpriteRenderer, MeshRenderer and MeshFilter (Unity engine): hold values, draw nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Material;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material material
        {
            get { if (m_Material == null) m_Material = new Material(); return m_Material; }
            set => m_Material = value;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        /// <summary>
        /// This gives back the stored mesh itself, whereas Unity's mesh getter returns an
        /// instantiated copy of the shared mesh.
        /// </summary>
        public Mesh mesh { get; set; }
    }
}
