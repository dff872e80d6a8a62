/*
 * Boolean property whose setter only stores the flag; listeners are notified when OnValueChanged
 * is called.
 */
using QualaDex.Events;
using PeldaRel.Properties.Core;

namespace PeldaRel.Datas
{
    class Property_Toggle : Property<bool>
    {
        public override string PropertyName { get; }
        public override bool Value
        {
            // Setting the value raises no event; call OnValueChanged afterwards to notify
            // listeners.
            get => isOn; set
            {
                this.isOn = value;
            }
        }

        bool isOn;
        public UnityBoolEvent onValueChanged = new UnityBoolEvent();

        public Property_Toggle(string name,bool isOn)
        {
            PropertyName = name;
            this.Value = isOn;
        }

        public override void OnValueChanged()
        {
            onValueChanged.Invoke(isOn);
        }
    }
}
