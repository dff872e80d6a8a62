/*
 * Edits a TextInfoProperty with a font element for face, size, color and style, plus an input area
 * for the text content. SetData copies the current values in through the font element's plain
 * setters, which fire none of its change callbacks. Single-field changes reported by the font
 * element go straight to the matching property Set overload or to SelectNewFont. The element's
 * DrawData and the area's RefreshValue handlers write to the property and then call RefreshData.
 */
using UnityGUIFramework.Core;
using UnityEngine;
using PeldaRel.Datas;
using PeldaRel.Properties.Core;
using PeldaRel.Properties;
using Color = UnityEngine.Color;
using FontStyle = PeldaRel.Datas.FontStyle;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Item/FontItem")]
    public class FontItem : BaseItem
    {
        [SerializeField] TextFontElement font;
        [SerializeField] SettingInputArea area;
        protected TextInfoProperty property;

        protected override void InitListener()
        {
            base.InitListener();
            font.DrawData = DrawTextFont;
            font.OnSelectNewFont = onSelectNewFont;
            font.OnFontColorChanged = onChangeFontColor;
            font.OnSizeChanged = onChangeFontSize;
            font.OnFontStyleChanged = onChangeFontStyle;

            area.RefreshValue = DrawTextContent;
        }

        private void onChangeFontStyle(FontStyle style)
        {
            property.Set(style);
        }

        private void onChangeFontSize(float obj)
        {
            property.Set(obj);
        }

        private void onChangeFontColor(Color color)
        {
            property.Set(color);
        }

        private void onSelectNewFont(UnityFontInfo info)
        {
            property.SelectNewFont(info);
        }

        private void DrawTextFont(FontStats stats)
        {
            // All four fields are overwritten at once from the element's FontStats, so that
            // snapshot must be current for every field, not just the one edited.
            property.Value.Font = stats.font;
            property.Value.fontColor = stats.color;
            property.Value.fontSize = stats.size;
            property.Value.style = stats.fontStyle;
            RefreshData();
        }
        private void DrawTextContent(string content)
        {
            property.Set(content);
            RefreshData();
        }

        public override void SetData(IProperty property)
        {
            base.SetData(property);
            this.property = property as TextInfoProperty;
            var item = this.property.Value;
            font.SetStyle(item.style);
            font.SetFont(item.Font);
            font.SetSize(item.fontSize);
            font.SetColor(item.fontColor);
            area.SetText(item.Content);
        }

    }
}
