/*
 * Shows a dropdown property. Start fills the options from Property.Value and listens for picks,
 * which store the chosen index and raise Property.OnValueChanged. FixedUpdate polls
 * Property.isSystemInput, so an index set from code is shown once and the flag is cleared.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.Datas;
using PeldaRel.Properties;

namespace PeldaRel.UI.Setting
{
    /// <summary>
    /// 下拉列表属性的UI组件
    /// </summary>
    [Alias(prefabName = "EditorUI/SettingUI/Item/Dropdown")]
    internal class PropertyUI_Dropdown : BaseItem<Property_Dropdown>
    {
        [SerializeField] private Dropdown dropdown;

        protected override void Start()
        {
            //初始化添加选项
            dropdown.AddOptions(Property.Value);
            dropdown.onValueChanged.AddListener(OnValueChanged);   
        }
        /// <summary>
        /// 系统驱动
        /// </summary>
        private void FixedUpdate()
        {
            if (Property.isSystemInput)
            {
                dropdown.value = Property.index;
                Property.OnValueChanged();
                Property.isSystemInput = false;
            }
        }

        /// <summary>
        /// 选项变化的响应事件
        /// </summary>
        /// <param name="index"></param>
        private void OnValueChanged(int index)
        {
            // The index is the option's position in the list added at Start.
            Property.index = index;
            Property.OnValueChanged();
        }
    }
}
