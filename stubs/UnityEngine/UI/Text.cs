// Stand-in for Unity's UnityEngine.UI.Text (with HorizontalWrapMode) (engine not available here).
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
}

namespace UnityEngine.UI
{
    // Holds its string; nothing is drawn. Metrics are approximate: a CJK/full-width character advances
    // fontSize pixels, any other character half of it; a line is 1.15 * fontSize * lineSpacing high.
    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] int m_FontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (value == null) value = string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                SetVerticesDirty();
            }
        }

        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; SetVerticesDirty(); } }
        public float lineSpacing = 1f;
        public bool supportRichText = true;
        public HorizontalWrapMode horizontalOverflow = HorizontalWrapMode.Wrap;

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth { get { return 0; } }
        public virtual float minHeight { get { return 0; } }
        public virtual float flexibleWidth { get { return -1; } }
        public virtual float flexibleHeight { get { return -1; } }
        public virtual int layoutPriority { get { return 0; } }

        // Width of the longest line, unwrapped.
        public virtual float preferredWidth
        {
            get
            {
                float max = 0;
                foreach (var line in Shown().Split('\n')) max = Mathf.Max(max, LineWidth(line));
                return max;
            }
        }

        // Height of the text wrapped at the rect's width (when horizontalOverflow is Wrap).
        public virtual float preferredHeight
        {
            get
            {
                var rt = rectTransform;
                float width = rt == null ? 0 : rt.rect.width;
                int lines = 0;
                foreach (var line in Shown().Split('\n'))
                {
                    float w = LineWidth(line);
                    lines += horizontalOverflow == HorizontalWrapMode.Wrap && width > 0 && w > width ? Mathf.CeilToInt(w / width) : 1;
                }
                return lines * fontSize * 1.15f * lineSpacing;
            }
        }

        string Shown()
        {
            var s = m_Text ?? string.Empty;
            return supportRichText ? Regex.Replace(s, @"</?(b|i|size|color|material|quad)(=[^>]*)?>", string.Empty) : s;
        }

        float LineWidth(string line)
        {
            float w = 0;
            foreach (char c in line) w += c >= 0x2E80 ? fontSize : fontSize * 0.5f;
            return w;
        }
    }
}
