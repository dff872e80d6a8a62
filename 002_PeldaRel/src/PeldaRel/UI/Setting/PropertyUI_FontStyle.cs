/*
 * Binds a typing property to a font element and an input area, and copies each change from either
 * control into Property.Value. Size, colour and content changes then raise
 * Property.OnValueChanged, while new fonts and style changes are passed to Property.SelectNewFont
 * and Property.ChangeFontStyle. SetData raises isSettingData while it fills the controls, and
 * every handler returns early while it is set, so filling the controls never writes back.
 */
using UnityEngine;
using PeldaRel.Datas;
using PeldaRel.Properties;

namespace PeldaRel.UI.Setting
{
    /// <summary>
    /// 打字属性的UI组件
    /// </summary>
    [Alias(prefabName = "EditorUI/SettingUI/Item/FontStyleItem")]
    internal class PropertyUI_FontStyle : BaseItem<Property_FontStyle>
    {
        /// <summary>
        /// 子控件
        /// </summary>
        [SerializeField] TextFontElement font;
        [SerializeField] SettingInputArea area;
        /// <summary>
        /// 判断为赋值状态,防止影响属性赋值
        /// </summary>
        private bool isSettingData = false;


        /// <summary>
        /// Calls the base first, then assigns each callback, replacing whatever the controls held.
        /// </summary>
        protected override void InitListener()
        {
            base.InitListener();
            font.DrawData = DrawTextStyle;
            font.OnSelectNewFont = OnSelectNewFont;
            font.OnFontColorChanged=OnChangeFontColor; 
            font.OnSizeChanged= OnChangeFontSize;
            font.OnFontStyleChanged= OnChangeFontStyle;
            area.RefreshValue=DrawTextContent;
        }

        public override void SetData(Properties.Core.IProperty property)
        {
            isSettingData = true;
            base.SetData(property);
            font.SetStyle(Property.Value.style);
            font.SetFont(Property.Value.Font);
            font.SetSize(Property.Value.fontSize);
            font.SetColor(Property.Value.fontColor);
            area.SetText(Property.Value.Content);
            isSettingData= false;
        }

        /// <summary>
        /// Copies all four stats at once without raising OnValueChanged; the separate size, colour
        /// and style handlers are the ones that notify.
        /// </summary>
        private void DrawTextStyle(FontStats stats)
        {
            if (isSettingData) return;
            Property.Value.Font = stats.font;
            Property.Value.fontColor = stats.color;
            Property.Value.fontSize = stats.size;
            Property.Value.style = stats.fontStyle; 
        }
        /// <summary>
        /// 切换新字体
        /// </summary>
        private void OnSelectNewFont(UnityFontInfo info)
        {
            if (isSettingData) return;
            // Unlike size and colour, font and style changes are handed to the property rather
            // than written to Value.Font or Value.style here.
            Property.SelectNewFont(info);
        }

        /// <summary>
        /// 设置新的字体大小
        /// </summary>
        /// <param name="size"></param>
        private void OnChangeFontSize(float size)
        {
            if (isSettingData) return;
            Property.Value.fontSize = size;
            Property.OnValueChanged();
        }
        /// <summary>
        /// 颜色的变化通知
        /// </summary>
        private void OnChangeFontColor(Color color)
        {
            if (isSettingData) return;
            Property.Value.fontColor = color;
            Property.OnValueChanged();
        }

        /// <summary>
        /// 友字体样式的变化
        /// </summary>
        /// <param name="style"></param>
        private void OnChangeFontStyle(Datas.FontStyle style)
        {
            if (isSettingData) return;
            Property.ChangeFontStyle(style);
        }
        /// <summary>
        /// 设置打字内容
        /// </summary>
        /// <param name="content"></param>
        private void DrawTextContent(string content)
        {
            if (isSettingData) return;
            // Stores the text exactly as typed and notifies on each refresh from the area.
            Property.Value.Content = content;
            Property.OnValueChanged();
        }
    }
}
