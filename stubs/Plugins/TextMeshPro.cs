// Stand-in for the TextMesh Pro plug-in: TextMeshPro (text, colour, font size, anchor, bounds from
// the text and size) and AnchorPositions. The enums and structs in src/TMPro stay there.
// See README.md.
using System.Linq;
using UnityEngine;

namespace TMPro
{
    public enum AnchorPositions { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight, BaseLine, None }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : MonoBehaviour, IShownBounds
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private Color m_color = Color.white;
        [SerializeField] private float m_fontSize = 36f;
        [SerializeField] private AnchorPositions m_anchor = AnchorPositions.Center;

        public string text { get { return m_text; } set { m_text = value ?? ""; } }
        public Color color { get { return m_color; } set { m_color = value; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public AnchorPositions anchor { get { return m_anchor; } set { m_anchor = value; } }

        /// <summary>The text without its rich-text tags.</summary>
        public string PlainText { get { return System.Text.RegularExpressions.Regex.Replace(m_text, "<[^>]*>", ""); } }

        /// <summary>A character is half the font size wide and a line one font size high, in hundredths of a unit.</summary>
        public Bounds bounds
        {
            get
            {
                string[] lines = PlainText.Split('\n');
                Vector3 size = new Vector3(lines.Max(l => l.Length) * m_fontSize * 0.005f, lines.Length * m_fontSize * 0.01f, 0);
                if (PlainText.Length == 0) size = Vector3.zero;
                int a = (int)(m_anchor >= AnchorPositions.BaseLine ? AnchorPositions.Bottom : m_anchor);
                return new Bounds(new Vector3(size.x * (1 - a % 3) / 2f, size.y * (a / 3 - 1) / 2f, 0), size);
            }
        }

        public Bounds LocalBounds { get { return bounds; } }
    }
}
