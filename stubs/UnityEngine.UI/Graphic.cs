// Stand-in for UnityEngine.UI.Graphic / MaskableGraphic (Unity UI): holds color, material and raycastTarget; draws nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A missing material becomes a new UI/Default material kept per graphic, where Unity returns a
    /// shared default.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual Material material { get => m_Material != null ? m_Material : (m_Material = new Material(Shader.Find("UI/Default"))); set => m_Material = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool m_Maskable = true;
        public bool maskable { get => m_Maskable; set => m_Maskable = value; }
    }
}
