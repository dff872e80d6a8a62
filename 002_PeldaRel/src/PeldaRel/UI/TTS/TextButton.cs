/*
 * A text button element whose block is loaded under the parent's rect on the first checkMe run,
 * given its label, text color and background colors, and wired to report clicks. The label also
 * serves as the element's name. While the button is deactivated, clicks are ignored and the state
 * is passed on to the block. SetText still records the label before the block exists, but SetColor
 * and DrawSize change nothing until then.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.TTS
{
    public class TextButton : UGUIElement
    {
        private string label;
        private Color[] color;
        private Color textColor;
        private Action<TextButton> callback;

        /// <summary>
        /// Kept separately so an activation state set before the block exists can be applied when
        /// checkMe creates it.
        /// </summary>
        protected bool isActivate = true;

        public TextButton(string label, Color[] color, Action<TextButton> callback)
        {
            name = label;
            this.label = label;
            this.color = color;
            this.callback = callback;
        }

        public TextButton(string label, Color[] color, Color textColor, Action<TextButton> callback)
        {
            name = label;
            this.label = label;
            this.color = color;
            this.textColor = textColor;
            this.callback = callback;
        }


        public void DrawSize()
        {
            // Fits the width to the text plus 20 units of padding and keeps the height; e.g. text
            // 80 wide gives 100.
            if (Element && Element.Rect) Element.Rect.sizeDelta = new Vector2((Element as TextButtonBlock).textWidth + 20, Element.Rect.sizeDelta.y);
        }

        protected override IEnumerator checkMe()
        {
            if (Element == null)
            {
                var block = UIMgr.Load<TextButtonBlock>(Parent.Rect);
                UGUILayoutOptions.MarkAsAutoLayoutElement(block);
                Element = block;

                block.name = name;
                // A text color left at default falls back to white.
                if (textColor != default) block.SetText(label, textColor);
                else block.SetText(label, Color.white);

                int len = color.Length;
                // One color serves normal, hover and pressed; with two, hover and pressed share
                // the second; three set each state. Any other length sets no background colors.
                switch (len)
                {
                    case 1:
                        block.SetBgColor(color[0], color[0], color[0]);
                        break;
                    case 2:
                        block.SetBgColor(color[0], color[1], color[1]);
                        break;
                    case 3:
                        block.SetBgColor(color[0], color[1], color[2]);
                        break;
                }

                // Pushes the stored activation state into the new block through the property
                // setter.
                IsActivate = isActivate;
                block.onClick.AddListener(onClick);

                // Options given to AddGUI, such as a fixed size, are applied only after the block
                // exists, since they act on it.
                if (customOptions != null)
                    foreach (var option in customOptions)
                        option.Apply(this);
            }

            yield return null;
        }

        public void SetText(string label)
        {
            name = label;
            this.label = label;
            if (Element != null) (Element as TextButtonBlock).SetText(label);
        }

        public void SetColor(Color bgColor, Color bgOverColor, Color bgDownColor, Color textColor)
        {
            if (Element)
            {
                (Element as TextButtonBlock).SetBgColor(bgColor, bgOverColor, bgDownColor);
                (Element as TextButtonBlock).SetText(label, textColor);
            }
        }

        private UGUILayoutOption[] customOptions;

        public void AddGUI(params UGUILayoutOption[] opts)
        {
            customOptions = opts;
        }

        private void onClick()
        {
            // Clicks on a deactivated button stop here, in addition to the state being set on the
            // block.
            if (isActivate) callback?.Invoke(this);
        }

        /// <summary>
        /// Write-only: the setter updates the flag and, once it exists, the block.
        /// </summary>
        public bool IsActivate
        {
            set
            {
                isActivate = value;
                if (Element != null) (Element as TextButtonBlock).IsActivate = value;
            }
        }
    }
}
