/*
 * Binds a boolean property to a switch element. SetData shows the name and the value. Each switch
 * change is copied to isOn and Property.Value before Property.onValueChanged is invoked with the
 * new state.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.Datas;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Item/ToggleItem")]
    internal class PropertyUI_Toggle : BaseItem<Property_Toggle>
    {
        [SerializeField] private TextSwitchElement toggle;
        [SerializeField] private bool isOn;
        protected override void Start()
        {
            InitListener();
        }

          protected override void InitListener()
        {
            toggle.DrawData= OnSwitchToggle;
        }

        public override void SetData(Properties.Core.IProperty property)
        {
            base.SetData(property);
            isOn = Property.Value;
            toggle.SetText(Property.PropertyName);
            toggle.SetSelect(isOn);
        }
        private void OnSwitchToggle(bool isOn)
        {
            this.isOn = isOn;
            Property.Value = isOn;
            // Invoked directly with no null check, so onValueChanged must exist on the property.
            Property.onValueChanged.Invoke(isOn);
        }

    }
}
