/*
 * A number setting whose slider and input box are kept in step. The slider works in 0..1 progress
 * while the box holds the real number within min..max. In linear mode progress is the plain
 * fraction of the range. In center mode each half of the slider maps to one side of the origin
 * through a square root, which gives finer control near the origin. SetValue loads a number
 * without calling RefreshData, while slider and box edits convert to the other control and then
 * call RefreshData.
 */
using System;
using UnityGUIFramework.Core;
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Element/SliderSetting")]
    public class TextSliderInputElement : TextElement<float>
    {
        [SerializeField] SettingSlider slider;
        [SerializeField] float scale = 1f;
        [SerializeField] SettingInputBox inputBox;
        [SerializeField] int leftOffset = 66;

        [SerializeField] float value;
        [SerializeField] float minNumber;
        [SerializeField] float maxNumber;
        [SerializeField] float centerNumber;

        [SerializeField] string symbol;
        [SerializeField] bool isCenter;

        private NumberFieldType m_Type;
        public NumberFieldType Type
        {
            set
            {
                m_Type = value;
                // m_Type is stored first. Only Integer, Decimal, Degree and Percentage change the
                // controls; Degree and Percentage also reset the range to linear 0..360 and 0..1.
                switch (value)
                {
                    default:
                        return;
                    case NumberFieldType.Integer:
                        SetSymbol("");
                        inputBox.SetRound(0);
                        break;
                    case NumberFieldType.Decimal:
                        SetSymbol("");
                        inputBox.SetRound(1);
                        break;
                    case NumberFieldType.Degree:
                        SetSymbol("°");
                        inputBox.SetRound(0);
                        SetMinMax(0, 360);
                        break;
                    case NumberFieldType.Percentage:
                        SetSymbol("%");
                        inputBox.SetRound(0);
                        SetMinMax(0, 1f);
                        break;
                    case NumberFieldType.Radian:
                        break;
                }
            }
            get
            {
                return m_Type;
            }
        }
        public float InputBoxValue => inputBox.CurrentNum;
        protected override void Start()
        {
            base.Start();
            slider.RefreshValue = OnRefreshSlider;
            inputBox.RefreshValue = OnRefreshBox;
            inputBox.SetScale(scale);
        }
        public void SetRound(int round)
        {
            inputBox.SetRound(round);
            // Re-applies the current value so the box shows it at the new rounding.
            SetValue(Value);
        }

        /// <summary>
        /// 设置数值最大最小值，以及是否为居中模式
        /// </summary>
        /// <param name="min">最小值</param>
        /// <param name="max">最大值</param>
        /// <param name="isCenter">是否为居中模式</param>
        /// <param name="center">首先原点，默认为中心，自定义原点在min-max中间</param>
        public void SetMinMax(float min, float max, bool isCenter = false, float center = 0)
        {
            minNumber = min;
            maxNumber = max;
            this.isCenter = isCenter;
            if (isCenter)
            {
                // An origin on or outside either bound falls back to the midpoint. For example,
                // 0.1..20 with center 0 gives 10.05, while center 1 is kept.
                if (center <= min || center >= max) center = (min + max) * 0.5f;
                centerNumber = center;
            }
            onKeyPropertiesChanged();
        }
        private void onKeyPropertiesChanged()
        {
            slider.SetMinMax(0, 1f);
            inputBox.SetMinMax(minNumber, maxNumber);
            // In linear mode centerNumber is overwritten with half the span; the linear
            // conversions do not read it.
            if (!isCenter)
            {
                centerNumber = (maxNumber - minNumber) / 2f;
            }
        }

        /// <summary>
        /// 设置输入框后置符号
        /// </summary>
        /// <param name="symbol"></param>
        public void SetSymbol(string symbol)
        {
            inputBox.SetSymbol(symbol);
        }
        public void SetScale(float scale)
        {
            this.scale = scale;
            inputBox.SetScale(scale);
        }

        private void SetLeftOffset(float value)
        {
            var Rect = slider.Rect;
            Rect.anchorMax = Vector2.one;
            Rect.anchorMin = Vector2.zero;
            Rect.pivot = Vector2.zero;
            Rect.offsetMin = new Vector2() { x = value, y = 0 };
            // Stretches the slider across its parent, inset by the given amount on the left and by
            // 54 on the right.
            Rect.offsetMax = -new Vector2() { x = 54, y = 0 };
        }
        public void SetValue(float value)
        {
            Value = value;
            // 外部num值 (thisNum |特殊值 centerNumber) ---> 滑动条进度 [0 - 1]
            float progress;
            if (isCenter)
            {
                // With 0.1..20 and origin 1, a value of 0.1 gives progress 0 and 1 gives 0.5. A
                // value of 5.75 gives 0.5 + sqrt(4.75)/sqrt(19) * 0.5 = 0.75.
                if (value < centerNumber)
                {
                    //计算out in 最大值的平方根
                    float sqrt1 = Mathf.Sqrt(centerNumber - minNumber);
                    float sqrt2 = Mathf.Sqrt(centerNumber - value);

                    //progress:0 ---> 0.5
                    progress = (1 - sqrt2 / sqrt1) * 0.5f;
                }
                else
                {
                    //计算in out 最小值的平方根
                    float sqrt1 = Mathf.Sqrt(maxNumber - centerNumber);
                    float sqrt2 = Mathf.Sqrt(value - centerNumber);

                    //progress: 0.5 ---> 1
                    progress = sqrt2 / sqrt1 * 0.5f + 0.5f;
                }
            }
            else
            {
                // Linear example: 90 in 0..360 gives progress 0.25.
                progress = (value - minNumber) / (maxNumber - minNumber);
            }
            slider.SetNumber(progress);
            inputBox.SetNumber(value);
        }

        private void OnRefreshSlider(float value)
        {
            // Inverse of SetValue's mapping. Progress 0.75 with 0.1..20 and origin 1 gives 1 +
            // (0.25 * 2 * sqrt(19))^2 = 1 + 4.75 = 5.75, and progress 0.5 returns the origin.
            if (isCenter)
            {
                if (value < 0.5f)
                {
                    float sqrt1 = Mathf.Sqrt(centerNumber - minNumber);
                    Value = centerNumber - Mathf.Pow((0.5f - value) * 2 * sqrt1, 2);
                }
                else
                {
                    float sqrt2 = Mathf.Sqrt(maxNumber - centerNumber);
                    Value = centerNumber + Mathf.Pow((value - 0.5f) * sqrt2 * 2, 2);
                }
            }
            else
            {
                Value = value * (maxNumber - minNumber) + minNumber;
            }
            // A slider drag updates the box here, whereas a box edit only moves the slider.
            inputBox.SetNumber(Value);
            RefreshData();
        }
        private void OnRefreshBox(float value)
        {
            // Uses the same mapping as SetValue, but the box already shows the typed number and
            // RefreshData reports the edit.
            Value = value;
            // 外部num值 (thisNum |特殊值 centerNumber) ---> 滑动条进度 [0 - 1]
            float progress;
            if (isCenter)
            {
                if (value < centerNumber)
                {
                    //计算out in 最大值的平方根
                    float sqrt1 = Mathf.Sqrt(centerNumber - minNumber);
                    float sqrt2 = Mathf.Sqrt(centerNumber - value);

                    //progress:0 ---> 0.5
                    progress = (1 - sqrt2 / sqrt1) * 0.5f;
                }
                else
                {
                    //计算in out 最小值的平方根
                    float sqrt1 = Mathf.Sqrt(maxNumber - centerNumber);
                    float sqrt2 = Mathf.Sqrt(value - centerNumber);

                    //progress: 0.5 ---> 1
                    progress = sqrt2 / sqrt1 * 0.5f + 0.5f;
                }
            }
            else
            {
                progress = (value - minNumber) / (maxNumber - minNumber);
            }
            slider.SetNumber(progress);
            RefreshData();
        }
        public override string ToString()
        {
            return $"{minNumber} -> {maxNumber} .. Cent ?: {isCenter} , = {centerNumber}";
        }

    }
}
