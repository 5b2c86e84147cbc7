// Stand-in for TextMeshPro (TMPro): a plain headless replacement, not the package. Nothing is drawn;
// the text is laid out with a fixed advance so widths and bounds can be read.
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Text : MonoBehaviour
    {
        // Fixed metrics in world units: every visible character advances CharWidth, every line is
        // LineHeight tall.
        const float CharWidth = 0.5f;
        const float LineHeight = 1f;
        static readonly Regex RichTextTag = new Regex("<[^>]*>");

        string m_text = string.Empty;
        bool m_havePropertiesChanged = true;
        float m_renderedWidth;
        Bounds m_textBounds;

        public string text
        {
            get { return m_text; }
            set
            {
                if (m_text == value) return;
                m_text = value;
                m_havePropertiesChanged = true;
            }
        }

        public Color color = Color.white;
        public TMP_FontAsset font;
        public TMP_ColorGradient colorGradientPreset;

        /// <summary>Width of the text as last laid out (by ForceMeshUpdate or the frame's mesh update).</summary>
        public float renderedWidth { get { return m_renderedWidth; } }

        /// <summary>Local bounds of the text as last laid out, centred on the pivot.</summary>
        public Bounds textBounds { get { return m_textBounds; } }

        /// <summary>Lays the text out now instead of at the end of the frame.</summary>
        public void ForceMeshUpdate()
        {
            m_havePropertiesChanged = false;
            string plain = string.IsNullOrEmpty(m_text) ? string.Empty : RichTextTag.Replace(m_text, string.Empty);
            int longest = 0, lines = 0;
            if (plain.Length > 0)
            {
                foreach (string line in plain.Split('\n'))
                {
                    longest = Mathf.Max(longest, line.TrimEnd('\r').Length);
                    lines++;
                }
            }
            m_renderedWidth = longest * CharWidth;
            m_textBounds = new Bounds(Vector3.zero, new Vector3(m_renderedWidth, lines * LineHeight, 0f));
        }

        // The mesh is regenerated once per frame when the text changed, as before rendering.
        protected void LateUpdate()
        {
            if (m_havePropertiesChanged) ForceMeshUpdate();
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
