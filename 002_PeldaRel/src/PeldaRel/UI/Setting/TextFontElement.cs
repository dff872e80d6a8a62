/*
 * Edits a FontStats value through a font dropdown, a size box, a color button and a
 * bold/italic/underline toggle group. Serialized fields mirror the last values and are pushed into
 * the controls in Start. The public Set methods load values into Value, the mirrors and the
 * controls without notifying anyone. The handlers for user input update the same state and report
 * it through RefreshData, a per-field callback that the owning item assigns, or both. FontStats is
 * the serializable snapshot held in Value.
 */
using System;
using UnityGUIFramework.Core;
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.UI.ColorUI;
using UnityEngine.Events;
using PeldaRel.Datas;
using PeldaRel.Properties.Core;
using Color = UnityEngine.Color;
using FontStyle = PeldaRel.Datas.FontStyle;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Element/TextFontSetting")]
    public class TextFontElement : BaseElement<FontStats>
    {
        private FontStats m_stats;
        protected override FontStats Value
        {
            get
            {
                // Created lazily on first read, so the getter never returns null, even after Value
                // was set to null.
                if (m_stats != null) return m_stats;
                return m_stats = new FontStats();
            }
            set => m_stats = value;
        }

        [SerializeField] FontInfo font = FontInfo.Default;
        [SerializeField] float fontSize;
        [SerializeField] Color fontColor;
        [SerializeField] bool fontBold;
        [SerializeField] bool fontItalics;
        [SerializeField] bool fontUnderline;
        [SerializeField] SettingTextDropDown fontCon;
        [SerializeField] SettingInputBox sizeCon;
        [SerializeField] SettingColorButton colorCon;
        [SerializeField] SettingTextStyleMultiple styleCon;

        public Action<UnityFontInfo> OnSelectNewFont;
        public Action<Color> OnFontColorChanged;
        public Action<float> OnSizeChanged;
        public Action<Datas.FontStyle> OnFontStyleChanged;

        protected override void Start()
        {
            // Start does not read Value. It pushes the serialized mirrors into the controls and
            // then binds the handlers.
            fontCon.SetText(font.FontName);
            fontCon.onClick = PopFontPanel;
            fontCon.onFontSelected = FontWasSelected;

            sizeCon.SetNumber(fontSize);
            sizeCon.SetSymbol("");
            sizeCon.RefreshValue = RefreshFontSize;

            colorCon.SetColor(fontColor);
            colorCon.onClick = PopColorPanel;

            styleCon.SetStyle(fontBold, fontItalics, fontUnderline);
            styleCon.onRefresh = RefreshStyle;
        }
        public void SetStyle(bool bold, bool italics, bool underline)
        {
            fontBold = bold;
            fontItalics = italics;
            fontUnderline = underline;

            styleCon.SetStyle(bold, italics, underline);
        }
        public void SetStyle(FontStyle style)
        {
            // Each combined style maps to its three flags. A value not listed leaves the flags as
            // they were but is still stored in Value.
            switch (style)
            {
                case FontStyle.Normal:
                    fontBold = false;
                    fontItalics = false;
                    fontUnderline = false;
                    break;
                case FontStyle.Bold:
                    fontBold = true;
                    fontItalics = false;
                    fontUnderline = false;
                    break;
                case FontStyle.Italic:
                    fontBold = false;
                    fontItalics = true;
                    fontUnderline = false;
                    break;
                case FontStyle.Underline:
                    fontBold = false;
                    fontItalics = false;
                    fontUnderline = true;
                    break;
                case FontStyle.BoldAndItalic:
                    fontBold = true;
                    fontItalics = true;
                    fontUnderline = false;
                    break;
                case FontStyle.BoldAndUnderline:
                    fontBold = true;
                    fontItalics = false;
                    fontUnderline = true;
                    break;
                case FontStyle.ItalicAndUnderline:
                    fontBold = false;
                    fontItalics = true;
                    fontUnderline = true;
                    break;
                case FontStyle.Bold_Italic_Underline:
                    fontBold = true;
                    fontItalics = true;
                    fontUnderline = true;
                    break;
            }
            if (this.Value != null) this.Value.fontStyle = style;
            styleCon.SetStyle(fontBold, fontItalics, fontUnderline);
        }
        public void SetColor(Color color)
        {
            this.Value.color = fontColor = color;
            colorCon.SetColor(color);
        }
        public void SetSize(float size)
        {
            this.Value.size = fontSize = size;
            sizeCon.SetNumber(size);
        }
        public void SetFont(FontInfo font)
        {
            this.Value.font = this.font = font;
            fontCon.SetText(font.FontName);
        }
        private void FontWasSelected(UnityFontInfo info)
        {
            this.Value.font = font = new FontInfo(info);
            // Invoked without a null check, so OnSelectNewFont must be assigned before a font is
            // picked. RefreshData is not called here.
            OnSelectNewFont(info);
        }
        public void PopFontPanel()
        {
            EvravelDebug.TipsWarning("弹出字体选择框");
        }
        public void PopColorPanel(Color color)
        {
            // The ARGB panel opens at the color button's Rect and starts from the clicked color;
            // its picks arrive in DrawARGB.
            ARGBPopPanel argb = GlobalCanvas.Singleton.OpenARGBPopPanel(colorCon.Rect);
            argb.SetColor(color);
            argb.onDrawColor = DrawARGB;
        }
        private void DrawARGB(Color color)
        {
            this.Value.color = fontColor = color;
            colorCon.SetColor(color);
            // Unlike size and style changes, a color pick only notifies OnFontColorChanged and
            // skips RefreshData.
            OnFontColorChanged?.Invoke(color);
        }
        public void RefreshFontName(FontInfo font)
        {
            this.Value.font = this.font = font;
            fontCon.SetText(font.FontName);
            RefreshData();
        }
        public void RefreshFontSize(float size)
        {
            this.Value.size = fontSize = size;
            RefreshData();
            // OnSizeChanged is invoked without a null check after RefreshData, so it must be
            // assigned before the size box is edited.
            OnSizeChanged.Invoke(size);
        }
        public void RefreshStyle(bool bold, bool italics, bool underline)
        {
            this.fontBold = bold;
            this.fontItalics = italics;
            this.fontUnderline = underline;
            // The flags are summed as enum numbers. The result names a combined member such as
            // BoldAndItalic only when that member's number equals the sum of its parts. All flags
            // off gives 0.
            int res = bold ? (int)FontStyle.Bold : 0;
            res += italics ? (int)FontStyle.Italic : 0;
            res += underline ? (int)FontStyle.Underline : 0;
            Value.fontStyle = (FontStyle)res;
            RefreshData();
            // Also called without a null check, so OnFontStyleChanged must be assigned before the
            // style toggles are used.
            OnFontStyleChanged(Value.fontStyle);
        }
    }

    #region 序列化
    [Serializable]
    public class FontStats
    {
        public FontInfo font;
        public Color color;
        public float size;
        public FontStyle fontStyle;

        /// <summary>
        /// A fresh snapshot uses the default font, white, size 32 and the style enum's zero value.
        /// </summary>
        public FontStats()
        {
            font = FontInfo.Default;
            color = Color.white;
            size = 32;
        }
    }
    #endregion
}
