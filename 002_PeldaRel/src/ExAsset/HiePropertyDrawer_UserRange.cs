/*
 * Edits a float that can span 0.001 to 1000 with one slider by splitting that span into six decade
 * buckets, chosen with toggles. The chosen bucket sets the slider's limits and the min and max
 * labels, and the property is clamped into that range. Typing a number picks the bucket that fits
 * it. Moving the slider keeps the current bucket. Choosing a toggle moves the value into that
 * bucket's range.
 */
namespace ExAsset
{
    using CalraRio;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class HiePropertyDrawer_userrange : PropertyDrawer<HieProperty_UserRange>
    {
        [SerializeField]
        List<Toggle> enums = new List<Toggle>();
        [SerializeField]
        Slider slider;
        [SerializeField]
        HiePropertyDrawer_NumberField field;
        [SerializeField]
        Text field_min;
        [SerializeField]
        Text field_max;

        void Start()
        {
            slider.onValueChanged.AddListener(sliderValueChanged);
            field.OnValueChanged.AddListener(fieldValueChanged);
            for (int i = 0; i < enums.Count; i++)
            {
                // Copied on each pass so every listener keeps its own index; capturing i directly
                // would leave every listener with the loop's final value.
                int curIndex = i;
                enums[i].onValueChanged.AddListener((bool val) =>
                {
                    if (val)
                    {
                        this.setActiveEnumIndex(curIndex);
                    }
                });
            }
        }

        /// <summary>
        /// Turning the toggle on raises its event, which calls back into this method. The toggle is
        /// already on at that point, so the nested call just sets the limits and refreshes, and the
        /// outer call then does the same again.
        /// </summary>
        void setActiveEnumIndex(int curIndex)
        {
            if (!enums[curIndex].isOn)
            {
                enums[curIndex].isOn = true;
            }

            float min = 0;
            float max = 0;

            switch (curIndex)
            {
                case 0:
                    field_min.text = "0.001";
                    field_max.text = "0.01";
                    min = 0.001f;
                    max = 0.01f;
                    break;
                case 1:
                    field_min.text = "0.01";
                    field_max.text = "0.1";
                    // Each lower limit sits just above the previous bucket's top, so any value
                    // this slider can produce maps back to the same bucket in ResetEnumsValue; for
                    // example, 0.01 itself belongs to bucket 0, not bucket 1.
                    min = 0.010001f;
                    max = 0.1f;
                    break;
                case 2:
                    field_min.text = "0.1";
                    field_max.text = "1";
                    min = 0.10001f;
                    max = 1f;
                    break;
                case 3:
                    field_min.text = "1";
                    field_max.text = "10";
                    min = 1.001f;
                    max = 10f;
                    break;
                case 4:
                    field_min.text = "10";
                    field_max.text = "100";
                    min = 10.001f;
                    max = 100;
                    break;
                case 5:
                    field_min.text = "100";
                    field_max.text = "1000";
                    min = 100.001f;
                    max = 1000;
                    break;
                // An index above 5 leaves both limits at 0, so Refresh then clamps the value to 0.
                default:
                    break;
            }
            this.slider.minValue = min;
            this.slider.maxValue = max;
            Refresh();
        }

        /// <summary>
        /// A typed value selects its bucket, and Refresh clamps it along the way.
        /// </summary>
        private void fieldValueChanged(float newValue)
        {
            reference.Value = newValue;
            ResetEnumsValue();
        }

        private void sliderValueChanged(float newValue)
        {
            reference.Value = newValue;
            Refresh();
        }

        public override void SetProperty(HieProperty_UserRange property)
        {
            this.reference = property;
            FieldText.text = property.FieldName;
            ResetEnumsValue();
        }

        /// <summary>
        /// Compares from the top down with strict greater-than. For example, 0.5 and exactly 1 both
        /// pick bucket 2 (0.10001 to 1), while 0 or any negative value picks bucket 0 and is then
        /// clamped up to 0.001.
        /// </summary>
        void ResetEnumsValue()
        {
            float val = this.reference.Value;
            if (val > 100)
            {
                this.setActiveEnumIndex(5);
                return;
            }
            if (val > 10)
            {
                this.setActiveEnumIndex(4);
                return;
            }
            if (val > 1)
            {
                this.setActiveEnumIndex(3);
                return;
            }
            if (val > 0.1f)
            {
                this.setActiveEnumIndex(2);
                return;
            }
            if (val > 0.01f)
            {
                this.setActiveEnumIndex(1);
                return;
            }
            this.setActiveEnumIndex(0);
        }

        public override void Refresh()
        {
            RefreshValue();
        }

        private void RefreshValue()
        {
            // The clamped value is written back to the property, so a value outside the bucket is
            // changed; for example, 5000 in bucket 5 becomes 1000.
            float val = this.reference.Value = Mathf.Clamp(this.reference.Value, this.slider.minValue, this.slider.maxValue);
            if (this.field.Value != val)
            {
                this.field.Value = val;
            }
            if (this.slider.value != val)
            {
                this.slider.value = val;
            }
        }
    }

    public class HieProperty_UserRange : Property<float>
    {
        public override string PropertyType => "userrange";

        public HieProperty_UserRange(Func<float> gets, Action<float> sets)
        {
            Get = gets;
            Set = sets;
        }
    }
}
