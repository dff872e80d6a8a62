/*
 * Edits a light direction angle from 0 to 360 using a slider and a number field. Either control
 * writes the new value to the property, and UpdateValues then copies the property back into
 * whichever control differs from it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ExAsset
{
    public class HiePropertyDrawer_LightDirection : CalraRio.PropertyDrawer<HieProperty_LightDirection>
    {
        [SerializeField] HiePropertyDrawer_NumberField field;
        [SerializeField] Slider slider;

        private void FieldValueChanged(float newValue)
        {
            if (reference != null)
                reference.Value = newValue;
            UpdateValues();
        }

        private void SliderValueChanged(float sliderValue)
        {
            FieldValueChanged(sliderValue);
        }

        public override void SetProperty(HieProperty_LightDirection property)
        {
            // Removing the listeners first lets SetProperty run again on the same drawer without
            // attaching duplicate handlers.
            slider.onValueChanged.RemoveListener(SliderValueChanged);
            field.OnValueChanged.RemoveListener(FieldValueChanged);
            slider.minValue = 0;
            slider.maxValue = 360;
            slider.value = property.Value;
            field.Value = property.Value;
            // Listeners are added after the initial values, so those writes do not reach any
            // property.
            slider.onValueChanged.AddListener(SliderValueChanged);
            field.OnValueChanged.AddListener(FieldValueChanged);
            // reference is assigned last, so change events fired before this point find it null
            // and do not write.
            reference = property;
        }

        public override void Refresh()
        {
            UpdateValues();
        }

        void UpdateValues()
        {
            if (reference == null)
                return;
            
            // Because controls are updated only when they differ, a handler triggered by these
            // writes finds both controls already matching, and the update stops there.
            if (slider.value != reference.Value)
                slider.value = reference.Value;

            if (field.Value != reference.Value)
                field.Value = reference.Value;
        }
    }
}
