// Stand-in for TMPro.TMP_Text / TextMeshProUGUI (TextMesh Pro): holds text, color and font size; preferred sizes are a plain line estimate; draws nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;

        public virtual string text { get => m_text; set => m_text = value ?? string.Empty; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }

        public void SetText(string sourceText) => text = sourceText;

        /// <summary>The text with {0} replaced by the number.</summary>
        public void SetText(string sourceText, float arg0) => text = sourceText.Replace("{0}", arg0.ToString());

        /// <summary>Lines (by '\n') times 1.2 × font size; the stand-in lays out no glyphs.</summary>
        public float preferredHeight => (m_text.Split('\n').Length) * m_fontSize * 1.2f;

        /// <summary>Longest line's characters times 0.6 × font size.</summary>
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in m_text.Split('\n')) longest = Mathf.Max(longest, line.Length);
                return longest * m_fontSize * 0.6f;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
