/*
 * Header bar with a text label and a close button. A click on the button raises OnClose, and when
 * the header is disabled the close button is set back to unselected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Setting.Subtitles
{
    [Alias(prefabName = "EditorUI/SubtitlesUI/HeadElement")]
    public class HeadElement : UIElement
    {
        public Action OnClose;

        [SerializeField]
        private Text label;

        [SerializeField]
        private SettingIconButton close;

        protected override void Start()
        {
            base.Start();
            // The handler is wired in Start, after the base Start runs.
            close.OnClick = OnClickClose;
        }

        public void SetLabel(string text)
        {
            label.text = text;
        }

        private void OnClickClose()
        {
            print("点击");
            OnClose?.Invoke();
        }

        protected override void OnDisable()
        {
            close.SetSelected(false);
        }
    }
}
