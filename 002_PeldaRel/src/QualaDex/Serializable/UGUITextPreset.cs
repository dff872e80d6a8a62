using UnityEngine;
using UnityEngine.UI;

namespace QualaDex.Serializable
{
    /// <summary>
    /// A text style: font, size, style, colour and alignment, applied to a uGUI Text. A preset
    /// without a font leaves the text's font as it is.
    /// </summary>
    [CreateAssetMenu(fileName = "TextPreset", menuName = "Evravel/UGUI Text Preset")]
    public class UGUITextPreset : ScriptableObject
    {
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle = FontStyle.Normal;
        public Color color = Color.black;
        public TextAnchor align = TextAnchor.MiddleLeft;

        public void ApplyTo(Text text)
        {
            if (font != null) text.font = font;
            text.fontSize = fontSize;
            text.fontStyle = fontStyle;
            text.color = color;
            text.alignment = align;
        }
    }
}
