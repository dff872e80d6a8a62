/*
 * Numeric text field that clamps, scales and suffixes a value, reporting the unscaled number
 * through RefreshValue. The shown text is the value times scale plus symbol, while curreentNum and
 * RefreshValue hold the unscaled value clamped to MinNumber..MaxNumber. Edits commit in DrawEnd,
 * SettingDragProperty adds drag offsets through DragSetNumber, and SetNumber sets the value from
 * code without notifying. Pressing strips the symbol so the user edits bare digits.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;
using InputField = UnityEngine.UI.InputField;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/SettingInputBox")]
    public class SettingInputBox : Interactable
    {

        [SerializeField]
        private string symbol = "";
        [SerializeField]
        private float scale = 1;
        [SerializeField]
        private Image border;
        [SerializeField]
        private InputField input;

        [SerializeField]
        private float MaxNumber;
        [SerializeField]
        private float MinNumber;
        [SerializeField]
        private int round;
        /// <summary>
        /// Last text this control wrote, used by DrawEnd to skip unchanged commits.
        /// </summary>
        private string text = "";
        private float curreentNum;

        [SerializeField]
        private Color borderNoneColor;
        [SerializeField]
        private Color borderHoverColor;
        [SerializeField]
        private Color borderSelectColor;

        public float CurrentNum
        {
            get
            {
                return curreentNum;
            }
        }
        public Action<float> RefreshValue;

        protected override void Start()
        {
            if (symbol == null)
            {
                symbol = "";
            }
            onGraphicStateChanged.AddListener(DrawState);
            input.onEndEdit.AddListener(DrawEnd);
        }
        protected void Update()
        {
            if (input.isFocused)
            {
                border.color = borderSelectColor;
            }
        }
        private void DrawState(GraphicState state)
        {
            switch (state)
            {
                case GraphicState.none:
                    border.color = borderNoneColor;
                    break;
                case GraphicState.hover:
                    border.color = borderHoverColor;
                    break;
                case GraphicState.press:
                    if (symbol != "")
                    {
                        // Strips the symbol from the last committed text, e.g. "100%" becomes
                        // "100" for editing.
                        input.text = text.Replace(symbol, "");
                    }
                    break;
                default:
                    break;
            }
        }
        internal void DragSetNumber(float value)
        {
            // Builds the displayed form so that DrawEnd's division by scale restores it: current
            // 0.5 with scale 100 and a drag of 0.2 gives "70", which becomes 0.7.
            string v = ((curreentNum + value) * scale).ToString();
            DrawEnd(v);
        }
        private void DrawEnd(string value)
        {
            border.color = borderNoneColor;

            if (value.Length == 0)
                value = "0";

            // An entry equal to the last committed text is ignored unless the field was cleared;
            // with a symbol set, typed digits without it differ from that text and go through.
            if (text == value && input.text.Length != 0)
                return;

            // The content type is relaxed to Standard while text is assigned so the suffix is not
            // filtered by numeric validation, then restricted again according to round.
            input.contentType = InputField.ContentType.Standard;

            float parsed;
            if (!float.TryParse(value, out parsed))
                parsed = 0;
            float valueRef = parsed / scale;
            // With scale 100 and range 0..1, the entry "150" gives 1.5, clamps to 1 and shows
            // "100" plus the symbol; unparsable text counts as 0 before clamping.
            valueRef = valueRef < MinNumber ? MinNumber : valueRef > MaxNumber ? MaxNumber : valueRef;
            input.text = (valueRef * scale) + symbol;
            text = input.text;

            if (round == 0)
            {
                input.contentType = InputField.ContentType.IntegerNumber;
            }
            else
            {
                input.contentType = InputField.ContentType.DecimalNumber;
            }

            curreentNum = valueRef;
            RefreshValue?.Invoke(valueRef);
        }
        internal void SetColor(Color noneColor, Color hoverColor, Color downColor)
        {
            this.borderNoneColor = noneColor;
            this.borderHoverColor = hoverColor;
            this.borderSelectColor = downColor;
        }
        /// <summary>
        /// Unlike DrawEnd, this neither clamps nor raises RefreshValue, and it formats with round
        /// decimals, e.g. 0.256 at scale 100 and round 1 shows "25.6".
        /// </summary>
        internal void SetNumber(float value)
        {
            curreentNum = value;
            string v = (value * scale).ToString("f" + round);

            input.contentType = InputField.ContentType.Standard;
            input.text = v + symbol;
            text = input.text;

            if (round == 0)
            {
                input.contentType = InputField.ContentType.IntegerNumber;
            }
            else
            {
                input.contentType = InputField.ContentType.DecimalNumber;
            }
        }
        internal void SetSymbol(string symbol)
        {
            this.symbol = symbol;
        }
        internal void SetRound(int value)
        {
            this.round = value;
            SetNumber(curreentNum);
        }
        internal void SetMinMax(float min, float max)
        {
            MinNumber = min;
            MaxNumber = max;
        }
        /// <summary>
        /// Does not redraw the text; the new scale shows on the next SetNumber or commit.
        /// </summary>
        internal void SetScale(float scale)
        {
            this.scale = scale;
        }
    }
}
