/*
 * Creates one non-interactive Text element, always named Title, under the parent layout a frame
 * after its first check. The element has a fixed rect size and a text style looked up by name from
 * the app settings.
 */
using System.Collections;
using QualaDex.Serializable;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Common
{
    public class Label : UGUIElement
    {
        private readonly string text;
        private readonly string textStyleName;
        private readonly Vector2 size;

        public Label(string text, string textStyleName, Vector2 size)
        {
            this.size = size;
            this.text = text;
            this.textStyleName = textStyleName;
        }

        protected override IEnumerator checkMe()
        {
            if (Element == null)
                yield return CreateUI();
        }

        private IEnumerator CreateUI()
        {
            yield return null;

            // If no preset is found under this name the text keeps its default style, since
            // InitializeText skips a null preset.
            UGUITextPreset textPreset = AM3D.program.App.Setting.Get<UGUITextPreset>(textStyleName);

            GameObject titleGO = new GameObject("Title");
            titleGO.transform.SetParent(Parent.Rect);

            RectTransform rect = titleGO.AddComponent<RectTransform>();
            Text _Text = titleGO.AddComponent<Text>();

            UGUILayoutOptions.MarkAsAutoLayoutElement(rect);

            rect.sizeDelta = size;
            _Text.text = text;
            InitializeText(_Text, textPreset);
        }

        private void InitializeText(Text text, UGUITextPreset textPreset)
        {
            // The overflow and raycast settings come after the preset, so they override any values
            // the preset carries; raycastTarget false lets pointer events reach whatever lies
            // beneath.
            textPreset?.ApplyTo(text);
            text.horizontalOverflow = HorizontalWrapMode.Overflow;
            text.verticalOverflow = VerticalWrapMode.Overflow;
            text.raycastTarget = false;
        }
    }
}
