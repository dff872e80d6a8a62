/*
 * Keeps a slider in the 0–1 range and a numeric input box in the 0–255 range showing the same
 * value, which is stored in the inherited Value. A change on either side converts the number and
 * writes it to the other side. SetValue writes both sides from code, and SetColor only tints the
 * material's "_Color" property.
 */
using PeldaRel.UI.Setting;
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRel.UI.ColorUI
{
    public class TextColorSliderInput : TextElement<float>
    {
        [SerializeField] Slider sliderColor;
        [SerializeField] Material material;
        [SerializeField] SettingInputBox inputBox;

        private Color color;

        protected override void Start()
        {
            base.Start();
            sliderColor.onValueChanged.AddListener(RefreshSlider);
            // The box reports numbers in the 0–255 range, so RefreshBox divides by 255 before
            // storing.
            inputBox.RefreshValue = RefreshBox;
            inputBox.SetSymbol("");
            inputBox.SetMinMax(0, 255);
        }

        public void SetColor(Color color)
        {
            this.color = color;
            material.SetColor("_Color", color);
        }

        public void SetValue(float value)
        {
            Value = value;
            // The cast truncates: a value of 0.5 gives (int)127.5, which is 127.
            inputBox.SetNumber((int)(Value * 255));
            sliderColor.value = Value;
        }

        public float GetValue()
        {
            return Value;
        }



        private void RefreshSlider(float value)
        {
            this.Value = value;
            inputBox.SetNumber((int)(Value * 255f));
        }

        private void RefreshBox(float value)
        {
            // An input of 255 gives 1.0, the slider's maximum, and 0 gives 0.
            this.Value = value / 255f;
            sliderColor.value = Value;
        }
    }
}
