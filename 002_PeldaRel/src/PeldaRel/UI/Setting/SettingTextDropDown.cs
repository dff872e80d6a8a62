/*
 * Shows a text value and opens a font picker popup when it is pressed. The first press creates the
 * popup under the parent canvas and connects its selection back to this control. After that,
 * Update moves the popup every frame so it sits 20 units below this control in canvas space.
 * Picking a font shows its display name here and passes the full font info on through
 * onFontSelected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/SettingDropDown")]
    public class SettingTextDropDown : Interactable
    {
        [SerializeField]
        private string text;

        [SerializeField]
        private ScrollTextBlock textBlock;

        public Action<UnityFontInfo> onFontSelected;

        public Action onClick;

        private FontSelectorPopup fontSelectionPanel;
        private Canvas canvas;

        private void Update()
        {
            UpdateFontPanelLocation();
        }

        protected override void onPointerDown()
        {
            // The popup is created once and reused, so later presses only show it again.
            if (fontSelectionPanel == null)
            {
                LoadFontDropDownPanel();
            }

            EvravelDebug.Tips("点击文本下拉框");
            onClick?.Invoke();
            fontSelectionPanel.gameObject.SetActive(true);
        }

        private void LoadFontDropDownPanel()
        {
            FontSelectorPopup prefab = ResMgr.GlobalUI.Load<FontSelectorPopup>("FontSelectionPanel");
            // The popup is placed under the nearest parent canvas rather than under this control.
            Transform parent = GetComponentInParent<Canvas>().transform;

            fontSelectionPanel = Instantiate(prefab, parent);
            fontSelectionPanel.name = "字体选择器";
            // A top-left pivot makes anchoredPosition place the popup's top-left corner.
            fontSelectionPanel.Rect.pivot = new Vector2(0, 1);
            fontSelectionPanel.onFontSelected = onFontWasSelected;
        }

        private void UpdateFontPanelLocation()
        {
            if (fontSelectionPanel == null)
            {
                return;
            }

            // Unity's boolean check on an object also treats a destroyed canvas as missing, so the
            // canvas is looked up again in that case.
            if (!canvas)
            {
                canvas = GetComponentInParent<Canvas>();
            }

            var selfPos = transform.position;
            var root = canvas.transform.position;
            // The position is this control's world position relative to the canvas, with z
            // dropped. For a control at (500, 300) and a canvas at (400, 200), this gives (100,
            // 100), and the popup goes to (100, 80).
            Vector2 pos = selfPos - root;

            fontSelectionPanel.Rect.anchoredPosition = pos + 20 * Vector2.down;
        }

        private void onFontWasSelected(UnityFontInfo info)
        {
            // Only the display name is shown, but the full font info is passed on to the listener.
            SetText(info.DisplayName);
            onFontSelected?.Invoke(info);
        }

        public void SetText(string text)
        {
            this.text = text;
            textBlock.SetText(text);
        }
    }
}
