/*
 * One item of a TextBoxToggle: a background-less text button of fixed size whose click reports the
 * item's name. Its text is white when selected and the profile's "mainTexColor" otherwise. checkMe
 * creates the block once, after one frame.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.TTS {
    public class Toggle : UGUILayout {
        private Vector2 size;
        private Action<string> callback;
        /// <summary>
        /// Read from the app settings when the toggle is constructed; SetToggleActive takes its
        /// unselected color from it.
        /// </summary>
        private QualaDex.Serializable.ColorProfile colors = AM3D.program.App.Setting.Get<QualaDex.Serializable.ColorProfile>();

        public Toggle(string name, Vector2 size, Action<string> callback) {
            this.name = name;
            this.size = size;
            this.callback = callback;
        }

        protected override IEnumerator checkMe() {
            yield return null;
            if (Element == null) {
                var block = UIMgr.Load<TextNotBgButtonBlock>(Parent.Rect);
                UGUILayoutOptions.MarkAsAutoLayoutElement(block);
                block.SetSize(size);
                block.SetText(name);
                block.onClick.AddListener(OnClick);
                Element = block;
            }
        }

        /// <summary>
        /// Expects the block to exist already. The new name also becomes what OnClick reports.
        /// </summary>
        public void SetName(string name) {
            this.name = name;
            (Element as TextNotBgButtonBlock).SetText(name);
        }

        private void OnClick() {
            // Reports the current name, so after SetName a click reports the new label.
            callback.Invoke(name);
        }

        public void SetToggleActive(bool value) {
            if (value)
                (Element as TextNotBgButtonBlock).SetColor(Color.white);
            else
                (Element as TextNotBgButtonBlock).SetColor(colors["mainTexColor"]);
        }
    }
}
