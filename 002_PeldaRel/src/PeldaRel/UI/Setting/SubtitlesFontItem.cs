/*
 * Forwards subtitle font edits to the editor for the panel named after the global subtitles panel.
 * Start wires each font element callback to a handler that calls the matching Editor.Subtitles
 * setter with panelId. A click on the style element opens the subtitle style panel. SetData only
 * pushes font stats into the font element.
 */
using UnityEngine;
using UnityGUIFramework.Core;
using static PeldaRelEditor;
using PeldaRel.Datas;
using FontStyle = PeldaRel.Datas.FontStyle;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Item/SubtitlesFontItem")]
    public class SubtitlesFontItem : UIElement
    {
        [SerializeField]
        private TextFontElement font;
        [SerializeField]
        private StyleElement style;

        private string panelId;

        protected override void Start()
        {
            // Every handler sends this id, and it is read once here in Start.
            panelId = GlobalCanvas.Singleton.SubtitlesPanel.name;
            font.DrawData = DrawTextStyle;
            font.OnSelectNewFont = OnSelectNewFont;
            font.OnFontColorChanged = OnChangeFontColor;
            font.OnSizeChanged = OnChangeFontSize;
            font.OnFontStyleChanged = OnChangeFontStyle;
            style.onDownClick = OnClickFontStyle;
        }

        public void SetData(FontStats fontStats)
        {
            font.SetFont(fontStats.font);
            font.SetSize(fontStats.size);
            font.SetColor(fontStats.color);
            font.SetStyle(fontStats.fontStyle);
        }

        internal void SetStyleName(string name)
        {
            style.SetName(name);
        }

        //更改字幕Font字体
        private void DrawTextStyle(FontStats stats)
        {
            Editor.Subtitles.SetFontStats(panelId, stats);
        }

        //更改字幕Font Type
        private void OnSelectNewFont(UnityFontInfo info)
        {
            Editor.Subtitles.SetFontType(panelId, info);
            // Picking a new font also turns on style interaction in the parent panel. The direct
            // parent must carry a SubtitlesSettingPanel; otherwise GetComponent returns null and
            // this call throws.
            transform.parent.GetComponent<SubtitlesSettingPanel>().SetStyleInteraction(true);
        }

        //更改字幕Font Size
        private void OnChangeFontSize(float size)
        {
            Editor.Subtitles.SetFontSize(panelId, size);
        }

        //更改字幕Font Color
        private void OnChangeFontColor(Color color)
        {
            Editor.Subtitles.SetFontColor(panelId, color);
        }

        //更改字幕Font Style
        private void OnChangeFontStyle(FontStyle style)
        {
            Editor.Subtitles.SetFontStyle(panelId, style);
        }

        //调出字幕样式面板
        private void OnClickFontStyle(string iconName)
        {
            // The icon name is not used; every click opens the same style panel.
            GlobalCanvas.Singleton.SubtitlesPanel.subtitleExterior.OpenSubtitleStylePanel();
        }
    }
}
