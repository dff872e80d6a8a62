/*
 * Binds a bool property to a Toggle on the same GameObject, looked up when SetProperty runs;
 * toggling writes the new state and raises OnValueChanged only when it differs from the stored
 * value.
 */
using ExAsset;
using UnityEngine;
using UnityEngine.UI;

namespace ExAsset
{
    public class HiePropertyDrawer_bool : CalraRio.PropertyDrawer<HieProperty_bool>
    {
        Toggle toggle;
        void toggleValueChanged(bool isOn)
        {
            if (reference.Value != isOn)
            {
                reference.Value = isOn;
                reference.OnValueChanged.Invoke();
            }
        }

        public override void SetProperty(HieProperty_bool property)
        {
            this.reference = property;
            FieldText.text = reference.FieldName;
            toggle = GetComponent<Toggle>();
            toggle.interactable = true;
            toggle.graphic.color = Color.blue;
            // Setting isOn before the listener is added keeps this load from calling
            // toggleValueChanged through this call's listener.
            toggle.isOn = reference.Value;
            toggle.onValueChanged.AddListener(toggleValueChanged);
        }
    }
}
