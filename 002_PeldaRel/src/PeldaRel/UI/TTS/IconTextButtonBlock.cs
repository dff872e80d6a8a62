/*
 * Text button with an icon placed before its label. SetText writes the label and tints icon and
 * text with one colour. It then centres the pair horizontally inside the button with a 4-unit gap,
 * using the current sizes of the icon, the text and the button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using PeldaRel;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.TTS
{
    /// <summary>
    /// 带图标文字按钮
    /// </summary>
    [Alias(prefabName = "EditorUI/TTSUI/IconTextButton")]
    public class IconTextButtonBlock : TextButtonBlock
    {
        [SerializeField] private RectTransform iconRect;

        [SerializeField] private Image icon;


        internal void SetText(string label, Color color)
        {
            text.text = label;

            SetColor(color);

            // With a 100-wide button, a 20-wide icon and 50-wide text, the pair spans 74, so the
            // icon goes to x 13 and the text to 13 + 20 + 4 = 37.
            float sumWidght = iconRect.sizeDelta.x + text.rectTransform.sizeDelta.x+4;
            iconRect.anchoredPosition = new Vector2((Rect.sizeDelta.x - sumWidght) / 2, iconRect.anchoredPosition.y);
            text.rectTransform.anchoredPosition = new Vector2(iconRect.anchoredPosition.x + iconRect.sizeDelta.x + 4, text.rectTransform.anchoredPosition.y);

        }
        internal void SetColor(Color color)
        {
            text.color = color;
            icon.color = color;
        }
        /// <summary>
        /// Fades the text as well as the background and icon, keeping each RGB.
        /// </summary>
        protected override void SetAlpha(float value)
        {
            text.color = new Color(text.color.r, text.color.g, text.color.b, value);
            background.color = new Color(background.color.r, background.color.g, background.color.b, value);
            icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, value);
        }

        internal void setIcon(Sprite sprite)
        {
            icon.sprite = sprite;
        }
        internal void setIcon(string sprite)
        {
            icon.sprite = ResMgr.Load<Sprite>(sprite);
        }

    }
}
