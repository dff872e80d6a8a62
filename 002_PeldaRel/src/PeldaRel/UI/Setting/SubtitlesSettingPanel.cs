/*
 * Panel that holds the subtitle font, style and position items, stacks them vertically every frame
 * and resizes itself to fit. The internal setters push single values into the items, while
 * RefreshPanel reloads all of them from PeldaRelEditor.Editor.Subtitles. Three mask images block
 * interaction with the style controls until SetStyleInteraction(true). It also owns a style panel
 * that DownloadSubtitleStyle fills through a coroutine, that OpenSubtitleStylePanel shows and that
 * OnDisable hides.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Part/Panel/SubtitlesSettingPanel")]
    public class SubtitlesSettingPanel : UIElement
    {
        [SerializeField]
        private RectTransform rect;

        [SerializeField]
        private SubtitlesFontItem font;

        [SerializeField]
        private SubtitlesStyleItem style;

        [SerializeField]
        private SubtitlesPositionItem position;

        [SerializeField]
        private SubtitleStylePanelUI stylePanelUI;

        [SerializeField]
        private Image styleMask;

        [SerializeField]
        private Image settingTabMask;

        [SerializeField]
        private Image settingSwitchMask;

        float padding = 10;

        /// <summary>
        /// Reads the size set by the last Update, so it reflects the layout from the most recent
        /// frame.
        /// </summary>
        public float Height
        {
            get
            {
                return rect.rect.height;
            }
        }

        protected override void Start()
        {
            // Starts with the masks active, which blocks the style controls until interaction is
            // turned on.
            SetStyleInteraction(false);
        }

        private void Update()
        {
            float ypos = 0;

            // Each item is placed below the previous one with a 10-unit gap. The style item uses
            // its own Height property instead of its rect height. With a font height of 40, a
            // style Height of 100 and a position height of 30, the items sit at 0, -50 and -160,
            // and ypos ends at -200.
            font.Rect.anchoredPosition = new Vector2(0, ypos);

            ypos = font.Rect.anchoredPosition.y - (font.Rect.rect.height + padding);
            style.Rect.anchoredPosition = new Vector2(0, ypos);

            ypos = style.Rect.anchoredPosition.y - (style.Height + padding);
            position.Rect.anchoredPosition = new Vector2(0, ypos);

            ypos = position.Rect.anchoredPosition.y - (position.Rect.rect.height + padding);

            // Negating ypos gives the total height including the trailing padding, so the example
            // above sizes the panel to 200.
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, -ypos);
        }

        protected override void OnDisable()
        {
            stylePanelUI.gameObject.SetActive(false);
        }

        internal void DownloadSubtitleStyle()
        {
            // The loading coroutine is started through CoroutineProcessor under a label, not on
            // this component.
            CoroutineProcessor.Begin(stylePanelUI.LoadAssetInfo(), "加载资源信息");
        }

        internal void OpenSubtitleStylePanel()
        {
            stylePanelUI.gameObject.SetActive(true);
        }

        internal void SetSubtitleFontStats(FontStats fontStats)
        {
            font.SetData(fontStats);
        }

        internal void SetSubtitleStyle(string name, FontStyleData fontStyleData)
        {
            font.SetStyleName(name);
            style.SetData(fontStyleData);
        }

        internal void SetStyleInteraction(bool value)
        {
            // Masks are shown when value is false, so true removes the masks and allows
            // interaction.
            styleMask.gameObject.SetActive(!value);
            settingTabMask.gameObject.SetActive(!value);
            settingSwitchMask.gameObject.SetActive(!value);
        }

        internal void SetSubtitlePosition(Position2DType type, float x, float y)
        {
            position.SetData(type, x, y);
        }

        public void RefreshPanel()
        {
            var module = PeldaRelEditor.Editor.Subtitles;

            // Overwrites all three items from the subtitles module. The style name comes from the
            // style data's Name, while SetSubtitleStyle takes the name as a separate argument.
            font.SetData(module.GlobalSubtitleFontData);
            font.SetStyleName(module.GlobalSubtitleStyleData.Name);
            style.SetData(module.GlobalSubtitleStyleData);
            position.SetData(module.SubtitlePositionType, module.GlobalSubtitlePositionX, module.GlobalSubtitlePositionY);
        }
    }
}
