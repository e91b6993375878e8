// Stand-in for UnityEngine.UI.Text (Unity UI): holds its text and color; draws nothing.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
    }
}
