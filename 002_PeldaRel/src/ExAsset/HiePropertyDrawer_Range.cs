/*
 * Edits a float property with a slider and a number field kept in step. Either control writes the
 * property, and UpdateValues then copies the property back into both.
 */
namespace ExAsset
{
    using CalraRio;
    using System;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class HiePropertyDrawer_range : PropertyDrawer<HieProperty_Range>
    {
        [SerializeField]
        HiePropertyDrawer_NumberField field;
        [SerializeField]
        Slider slider;

        void Start()
        {
            slider.onValueChanged.AddListener(SliderValueChanged);
            field.OnValueChanged.AddListener(FieldValueChanged);
        }

        /// <summary>
        /// Slider changes are routed here as well, so both controls take the same path.
        /// </summary>
        private void FieldValueChanged(float newValue)
        {
            reference.Value = newValue;
            UpdateValues();
        }

        private void SliderValueChanged(float sliderValue)
        {
            FieldValueChanged(sliderValue);
        }

        public override void SetProperty(HieProperty_Range property)
        {
            this.reference = property;
            FieldText.text = property.FieldName;
            // These limits apply to the slider only; nothing here bounds the number field.
            slider.minValue = reference.MinValue;
            slider.maxValue = reference.MaxValue;
            UpdateValues();
        }

        public override void Refresh()
        {
            UpdateValues();
        }

        /// <summary>
        /// Each control is written only when it differs from the property. A write can raise that
        /// control's change event, which comes back through FieldValueChanged with the same value;
        /// by then both controls agree, so the loop ends.
        /// </summary>
        void UpdateValues()
        {
            if (slider.value != this.reference.Value)
            {
                slider.value = this.reference.Value;
            }
            if (field.Value != reference.Value)
            {
                field.Value = reference.Value;
            }
        }
    }

    public class HieProperty_Range : Property<float>
    {
        public override string PropertyType => "range";

        public float MinValue { get; private set; }
        public float MaxValue { get; private set; }

        /// <summary>
        /// Leaves Get and Set unassigned and both limits at 0.
        /// </summary>
        public HieProperty_Range()
        {
        }

        /// <summary>
        /// The limits default to 0 and 1.
        /// </summary>
        public HieProperty_Range(Func<float> gets, Action<float> sets, float min = 0, float max = 1)
        {
            Get = gets;
            Set = sets;
            MinValue = min;
            MaxValue = max;
        }
    }
}
