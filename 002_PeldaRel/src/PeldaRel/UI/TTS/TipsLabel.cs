/*
 * Layout holding one rich-text label that shows a tip followed by one number, or by two numbers
 * separated by a slash, chosen by TipsType. The constructors store the tip, the values and the
 * layout options. checkMe builds the backing GameObject and applies the options. AfterCheckUI
 * waits one frame and then writes the first text through SetValue, which callers can call again
 * later to refresh the numbers.
 */
using System.Collections;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using UnityEngine;

namespace PeldaRel.UI.TTS
{
    public class TipsLabel : UGUILayout
    {
        /// <summary>
        /// Filled by AddGUI in each constructor and read only in checkMe.
        /// </summary>
        private UnityGUIFramework.Core.UGUILayoutOption[] customOptions;
        protected Label label;
        protected string tip;
        protected int value;
        protected int value2;
        private TipsType type;
        public TipsLabel(string text, int value, Vector2 size, Color color,TipsType type=TipsType.label_value)
        {
            tip = text;
            this.type = type;
            this.value = value;
            label = new Label(text, color, fontSize: 13, horizontalWrap: HorizontalWrapMode.Overflow, opts: new UGUILayoutOption[]
            {
                UGUILayoutOptions.Padding(0),
                UGUILayoutOptions.AutoLayoutElement()
            });
            AddElements(label);
            AddGUI(
            UGUILayoutOptions.Size(width: (int)size.x, height: (int)size.y),
            UGUILayoutOptions.AutoLayoutHorizon(padding: 0f),
            UGUILayoutOptions.AutoLayoutElement()
        );
        }

        /// <summary>
        /// Also shifts the layout by setoffX and defaults to the two-number form.
        /// </summary>
        public TipsLabel(string text, int value,int value2, Vector2 size, Color color, int setoffX, TipsType type = TipsType.label_value_value)
        {
            tip = text;
            this.value = value;
            this.value2 = value2;
            this.type = type;
            label = new Label(text, color, fontSize: 13, horizontalWrap: HorizontalWrapMode.Overflow, opts: new UGUILayoutOption[]
            {
                UGUILayoutOptions.Padding(0),
                UGUILayoutOptions.AutoLayoutElement()
            });
            AddElements(label);
            AddGUI(
            UGUILayoutOptions.Size(width: (int)size.x, height: (int)size.y,offsetX:setoffX),
            UGUILayoutOptions.AutoLayoutHorizon(padding: 0f),
            UGUILayoutOptions.AutoLayoutElement()
        );
        }
        protected override IEnumerator BeforeCheckUI()
        {
            return base.BeforeCheckUI();
        }

        protected override IEnumerator AfterCheckUI()
        {
            yield return null;
            // The type only chooses which SetValue runs; a label_value instance never shows
            // value2.
            switch (type)
            {
                case TipsType.label_value:
                    SetValue(value);
                    break;
                case TipsType.label_value_value:
                    SetValue(value, value2);
                    break;
            }
        }

        public void SetValue(int value)
        {
            this.value = value;
            // The tip is written unchanged and the number is wrapped in a white colour tag, so tip
            // "Total: " and 12 give "Total: <color=white>12</color>".
            label.Text.text = tip + "<color=white>"+ getNumberString(value)+ "</color>";
        }
        public void SetValue(int value, int value2)
        {
            this.value = value;
            this.value2 = value2;
            // Only the first number is white; the second keeps the label colour, so 3 and 0 give
            // "...<color=white>3</color> / ----".
            string tipss= tip + "<color=white>" + getNumberString(value) + "</color>" + " / " + getNumberString(value2);
            // Skips the write while the label has no Text, but the values are still stored.
            if (label?.Text!=null)
            {
                label.Text.text = tipss;
            }           
        }
        private string getNumberString(int value)
        {
            // Zero is shown as "----" instead of "0".
            if (value == 0) return "----";
            return value.ToString();
        }

        protected override IEnumerator checkMe()
        {
            yield return new UnityEngine.WaitForEndOfFrame();
            // Builds the object only once, and parenting is skipped when there is no parent
            // element.
            if (Element == null)
            {
                var rect = new UnityEngine.GameObject(name).AddComponent<UnityEngine.RectTransform>();
                var parent = Parent?.Element?.transform;
                if (parent) rect.SetParent(parent);
                Element = rect.gameObject.AddComponent<UnityGUIFramework.Core.UILayout>();
                if (customOptions != null)
                {
                    foreach (var option in customOptions)
                    {
                        option.Apply(this);
                    }
                }
            }
        }
        private void AddGUI(params UGUILayoutOption[] opts)
        {
            customOptions = opts;
        }

    
    }
}
