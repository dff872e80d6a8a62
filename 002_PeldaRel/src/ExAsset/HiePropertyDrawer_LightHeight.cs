/*
 * Edits a light height from 0 to 180 with a slider and a number field kept in step through the
 * property. Both controls route to FieldValueChanged, which writes the property and then syncs any
 * control that differs.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ExAsset
{
    public class HiePropertyDrawer_LightHeight : CalraRio.PropertyDrawer<HieProperty_LightHeight>
    {
        [SerializeField] HiePropertyDrawer_NumberField field;
        [SerializeField] Slider slider;

        private void FieldValueChanged(float height)
        {
            // A change that arrives before SetProperty has assigned reference is ignored.
            if (reference != null)
                reference.Value = height;
            UpdateValues();
        }

        private void SliderValueChanged(float height)
        {
            FieldValueChanged(height);
        }

        public override void Refresh()
        {
            UpdateValues();
        }

        void UpdateValues()
        {
            if (reference == null)
                return;

            // These inequality checks stop the loop in which a control write fires a handler that
            // writes the same value back again.
            if (slider.value != reference.Value)
                slider.value = reference.Value;
            
            if (field.Value != reference.Value)
                field.Value = reference.Value;
        }
        
        public override void SetProperty(HieProperty_LightHeight property)
        {
            // Listeners are detached before the initial values are written, so filling the
            // controls does not reach any property.
            slider.onValueChanged.RemoveListener(SliderValueChanged);
            field.OnValueChanged.RemoveListener(FieldValueChanged);
            slider.minValue = 0;
            slider.maxValue = 180;
            slider.value = property.Value;
            field.Value = property.Value;
            slider.onValueChanged.AddListener(SliderValueChanged);
            field.OnValueChanged.AddListener(FieldValueChanged);
            reference = property;
        }
    }
}
