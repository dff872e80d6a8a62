/*
 * Builds a clickable button that shows an optional text label and an optional icon, placed left to
 * right. The constructors only store the text, sprite path and callback; CreateElements makes the
 * uButtonUI component and routes its click to the callback. checkMe then builds the icon and label
 * once and adds their graphics to the component. After that, AfterCheckUI sets the button width
 * from GetPreferredWidth, but only for buttons made without layout options.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using UnityGUIFramework.Core;

using UnityGUIFramework.Essential;

using Image = UnityGUIFramework.Essential.Image;

namespace PeldaRel.UI.Common
{
    internal class uButton : UGUILayout
    {
        private uButtonUI component;
        private string spriteUrl;
        private Action callback;
        /// <summary>
        /// Set to false when layout options are given, so those options decide the size; otherwise
        /// AfterCheckUI sizes the button to its content.
        /// </summary>
        private bool autoSize;

        private UnityGUIFramework.Essential.Label label;
        private Image icon;

        /// <summary>
        /// Used as the inner margin on both the left and the right.
        /// </summary>
        public float padding_left = 10f;
        public float spacing = 5f;

        /// <summary>
        /// An empty text gives the base the name "button" rather than an empty name.
        /// </summary>
        public uButton(string text = "", string icon = null, Action onClick = null, params UGUILayoutOption[] opts) : base(string.IsNullOrEmpty(text) ? "button" : text, opts)
        {
            name = text;
            spriteUrl = icon;
            callback = onClick;
            autoSize = false;

            if (!string.IsNullOrEmpty(text))
            {
                label = new UnityGUIFramework.Essential.Label(text, 13, FontStyle.Normal, 1, false, TextAnchor.MiddleCenter, HorizontalWrapMode.Overflow, VerticalWrapMode.Truncate);
            }
            if (!string.IsNullOrEmpty(spriteUrl))
            {
                this.icon = new Image(spriteUrl, "button icon");
            }
        }

        public uButton(string text = "", string icon = null, Action onClick = null)
        {
            name = text;
            spriteUrl = icon;
            callback = onClick;
            autoSize = true;

            if (!string.IsNullOrEmpty(text))
            {
                label = new UnityGUIFramework.Essential.Label(text, 13, FontStyle.Normal, 1, false, TextAnchor.MiddleCenter, HorizontalWrapMode.Overflow, VerticalWrapMode.Truncate);
            }
            if (!string.IsNullOrEmpty(spriteUrl))
            {
                this.icon = new Image(spriteUrl, "button icon");
            }
        }

        protected override IEnumerator CreateElements()
        {
            Element = component = CreateBlankInstance<uButtonUI>();
            UpdateGUIOptions();

            component.Init();
            // Clicks go through onButtonClicked, so a button with no callback does nothing on
            // click.
            component.onPointerClicked.AddListener(onButtonClicked);

            yield return null;
        }

        private void onButtonClicked()
        {
            callback?.Invoke();
        }

        protected override IEnumerator checkMe()
        {
            yield return base.checkMe();
            // The Element check means the icon is created and added to the component only the
            // first time.
            if (icon != null && icon.Element == null)
            {
                yield return icon?.CheckUI();
                // Native size is set first so that GetPreferredWidth reads the sprite's real
                // width.
                icon.SetNativeSize();
                component.AddInnerGraphic(icon.Rect.GetComponent<Graphic>());
            }
            if (label != null && label.Element == null)
            {
                yield return label?.CheckUI();
                label.Parent = this;
                component.AddInnerGraphic(label.Text);
            }
        }

        protected override IEnumerator AfterCheckUI()
        {
            if (!autoSize) yield break;

            AutoSize();

            yield return null;
        }

        /// <summary>
        /// Also places the icon and label inside the button as it measures them. With padding 10, a
        /// 16-wide icon, spacing 5 and a 40-wide label, the label sits at x 31 and the result is
        /// 10+10+16+5+40 = 81.
        /// </summary>
        public float GetPreferredWidth()
        {
            float pRight = padding_left + padding_left;

            if (icon != null)
            {
                pRight += icon.Rect.rect.width;
                icon.Rect.pivot = icon.Rect.anchorMax = icon.Rect.anchorMin = new Vector2(0, 0.5f);
                icon.Rect.anchoredPosition = new Vector2(padding_left, 0);
            }

            if (label != null)
            {
                var pos1 = padding_left;
                var rt1 = label.Rect;

                // Spacing is added only when both an icon and a label are present.
                if (icon != null)
                {
                    pos1 += icon.Rect.rect.width;
                    pos1 += spacing;
                    pRight += spacing;
                }

                rt1.pivot = rt1.anchorMax = rt1.anchorMin = new Vector2(0, 0.5f);
                rt1.anchoredPosition = new Vector2(pos1, 0);

                pRight += label.preferredWidth;
            }

            return pRight;
        }

        public void AutoSize()
        {
            // Keeps the current height and replaces only the width.
            var size = this.Rect.rect.size;
            size.x = GetPreferredWidth();
            this.Rect.sizeDelta = size;
        }
    }
}
