// Stand-in for TextMesh Pro (com.unity.textmeshpro, namespace TMPro): the text components, the
// font asset and the input field, with only the members the program calls. Nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Style flags; the program's own FontStyle shares the single-flag values.</summary>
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

    /// <summary>
    /// A horizontal flag (left 1, center 2, right 4, justified 8, flush 16, geometry-aligned 32)
    /// plus a vertical flag (top 256, middle 512, bottom 1024, midline 4096), as the program's
    /// conversions to and from TextAnchor read them (e.g. Center = 2 + 512 = 514).
    /// </summary>
    public enum TextAlignmentOptions
    {
        TopLeft = 1 | 256, Top = 2 | 256, TopRight = 4 | 256,
        TopJustified = 8 | 256, TopFlush = 16 | 256, TopGeoAligned = 32 | 256,
        Left = 1 | 512, Center = 2 | 512, Right = 4 | 512,
        BottomLeft = 1 | 1024, Bottom = 2 | 1024, BottomRight = 4 | 1024, BottomJustified = 8 | 1024,
        MidlineLeft = 1 | 4096, Midline = 2 | 4096, MidlineRight = 4 | 4096, MidlineJustified = 8 | 4096,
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
