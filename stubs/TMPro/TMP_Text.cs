// Stand-in for TextMesh Pro (com.unity.textmeshpro, namespace TMPro): the text components, the
// font asset and the input field, with only the members the program calls. Nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        LowerCase = 8,
        UpperCase = 16,
        SmallCaps = 32,
        Strikethrough = 64,
        Superscript = 128,
        Subscript = 256,
        Highlight = 512,
    }

    public enum TextAlignmentOptions
    {
        TopLeft, Top, TopRight, TopJustified, TopFlush, TopGeoAligned,
        Left, Center, Right,
        MidlineLeft, Midline, MidlineRight, MidlineJustified,
        BottomLeft, Bottom, BottomRight, BottomJustified,
    }

    public abstract partial class TMP_Text : MaskableGraphic
    {
        string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36;
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public float lineSpacing { get; set; }
        public float characterSpacing { get; set; }

        /// <summary>About half the font size for a narrow character, the whole size for a wide one.</summary>
        static float Advance(char c, float size) => c > 0x2E80 ? size : size * 0.55f;

        public float preferredWidth
        {
            get
            {
                float max = 0;
                foreach (var line in text.Split('\n'))
                {
                    float w = 0;
                    foreach (var c in line) w += Advance(c, fontSize) + characterSpacing;
                    max = Math.Max(max, w);
                }
                return max;
            }
        }
        public float preferredHeight => text.Split('\n').Length * fontSize * (1.2f + lineSpacing / 100f);
    }

    public class TextMeshProUGUI : TMP_Text { }
}
