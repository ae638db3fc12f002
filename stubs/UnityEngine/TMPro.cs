// Stand-in for TextMeshPro's UI text: text, font size and alignment as plain state.
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>How text sits in its rectangle (values as TextMeshPro's).</summary>
    public enum TextAlignmentOptions
    {
        Center = 514
    }

    /// <summary>A UI text element.</summary>
    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; }

        public float fontSize { get; set; } = 36f;

        public TextAlignmentOptions alignment { get; set; }
    }
}
