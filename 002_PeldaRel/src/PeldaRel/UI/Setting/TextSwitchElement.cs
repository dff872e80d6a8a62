/*
 * Mirrors a boolean into a switch. SetSelect loads a value into Value and the switch without
 * calling RefreshData. A user toggle, bound in Start, updates the same state and then calls
 * RefreshData.
 */
using UnityGUIFramework.Core;
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Element/SwitchSetting")]
    public class TextSwitchElement : TextElement<bool>
    {
        [SerializeField] protected bool select;
        [SerializeField] protected SettingSwitch onOff;

        protected override void Start()
        {
            base.Start();
            onOff.onDrawSelect = DrawSelect;
        }

        public void SetSelect(bool value)
        {
            this.Value = select = value;
            onOff.SetSelect(select);
        }
        protected void DrawSelect(bool select)
        {
            this.Value = this.select = select;
            RefreshData();
        }
    }
}
