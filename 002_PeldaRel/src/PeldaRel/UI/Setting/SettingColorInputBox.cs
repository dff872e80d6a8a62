/*
 * Edits a color as a six-digit hex RGB string, mirrors it on a SettingColorIcon and reports
 * committed colors. Every text change passes through DrawColorText, which cleans the text and
 * rebuilds m_color with the stored alpha. Ending the edit runs DrawEnd, which pads the text and
 * commits m_color through SetIconColor to the onDrawColor listener. The border shows hover from
 * the base class and turns to the select color while the field has focus.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;
using InputField = UnityEngine.UI.InputField;
namespace PeldaRel.UI.Setting
{
    public class SettingColorInputBox : Interactable
    {
        [SerializeField]
        SettingColorIcon icon;
        [SerializeField]
        Image border;
        [SerializeField]
        InputField input;
        [SerializeField]
        Color m_color;
        /// <summary>
        /// Alpha carried across hex edits, since the text holds only RGB.
        /// </summary>
        [SerializeField]
        float alpha;
        string text;

        [SerializeField]
        Color borderNoneColor;
        [SerializeField]
        Color borderHoverColor;
        [SerializeField]
        Color borderSelectColor;

        public Color color
        {
            get
            {
                return m_color;
            }
        }
        Action<Color> m_OnClickIcon;
        /// <summary>
        /// Handed straight to the icon, so clicking the swatch reports the color the icon currently
        /// shows.
        /// </summary>
        public Action<Color> onClickIcon
        {
            set
            {
                m_OnClickIcon = value;
                icon.onClick = m_OnClickIcon;
            }
        }
        Action<Color> m_DrawColor;
        public Action<Color> onDrawColor
        {
            set
            {
                m_DrawColor = value;
            }
        }
        protected override void Start()
        {
            onGraphicStateChanged.AddListener(DrawState);
            input.onEndEdit.AddListener(DrawEnd);
            input.onValueChanged.AddListener(DrawColorText);
            icon.SetColor(color);
        }
        /// <summary>
        /// DrawState has no press case, so focus is what paints the select border, reapplied every
        /// frame while focused.
        /// </summary>
        protected void Update()
        {
            if (input.isFocused)
            {
                border.color = borderSelectColor;
            }
        }
        private void DrawState(GraphicState state)
        {
            switch (state)
            {
                case GraphicState.none:
                    border.color = borderNoneColor;
                    break;
                case GraphicState.hover:
                    border.color = borderHoverColor;
                    break;
                default:
                    break;
            }
        }
        private void DrawEnd(string text)
        {
            // Short entries are padded on screen with zeros, e.g. "AB" becomes "AB0000", which
            // matches what DrawColorText already parsed.
            if (text.Length < 6)
            {
                for (int i = text.Length; i < 6; i++)
                {
                    text += "0";
                }
                input.text = text;
            }

            border.color = borderNoneColor;
            SetIconColor(m_color);
        }
        private void DrawColorText(string text)
        {
            string regular = "[^0-9a-fA-F]";
            // Truncation comes before stripping, so "1g2345678" is cut to "1g2345", cleaned to
            // "12345" and parsed as "#123450".
            if (text.Length > 6)
            {
                text = text.Substring(0, 6);
            }
            string v = System.Text.RegularExpressions.Regex.Replace(text, regular, "");
            v = v.ToUpper();
            input.text = v;
            for (int i = v.Length; i < 6; i++)
            {
                v += "0";
            }
            Color color;
            // An unparsable string leaves m_color unchanged.
            if (ColorUtility.TryParseHtmlString("#" + v, out color))
            {
                m_color = new Color(color.r, color.g, color.b, alpha);
            }
        }
        public void SetColor(Color color)
        {
            m_color = color;
            // Alpha is stored before the text is assigned, because assigning a different
            // input.text raises onValueChanged and DrawColorText rebuilds m_color from the hex
            // with this alpha.
            alpha = color.a;
            icon.SetColor(color);
            input.text = ColorUtility.ToHtmlStringRGB(color);
        }

        public void SetIconColor(Color color)
        {
            m_color = color;
            icon.SetColor(color);
            m_DrawColor?.Invoke(color);
        }

    }
}
