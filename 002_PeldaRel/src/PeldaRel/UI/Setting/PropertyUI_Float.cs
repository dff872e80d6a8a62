/*
 * Edits a single float property through an InputField. SetData shows the name and the current
 * value, and the text is parsed, stored and announced with Property.OnValueChanged only when
 * editing ends. Input that is blank or is not a float is rejected by putting the stored value back
 * in the field.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.Datas;
using PeldaRel.Properties.Core;
using PeldaRel.Properties;

namespace PeldaRel.UI.Setting
{
    /// <summary>
    /// 数值属性的UI组件
    /// </summary>
    [Alias(prefabName = "EditorUI/SettingUI/Item/Float")]
    internal class PropertyUI_Float : BaseItem<Property_Float>
    {
        [SerializeField] private Text propertyName;
        [SerializeField] private InputField value;

        protected override void Start()
        {
            //当结束编辑的时候设置初始值
            value.onEndEdit.AddListener(OnSetValue);
        }

     
        public override void SetData(IProperty property)
        {
            base.SetData(property);
            propertyName.text = Property.PropertyName;
            value.text = Property.Value.ToString();
        }

        /// <summary>
        /// 设置文本内容
        /// </summary>
        /// <param name="text"></param>
        private void OnSetValue(string text)
        {
            // Blank or whitespace-only input restores the previous value without notifying.
            if (string.IsNullOrWhiteSpace(text))
            {
                value.text = Property.Value.ToString();
                return;
            }
            else
            {
                // Text that isn't a number is discarded and the field reverts to the stored value.
                float parsed;
                if (!float.TryParse(text, out parsed))
                {
                    value.text = Property.Value.ToString();
                    return;
                }
                Property.Value = parsed;//直接赋值
                // Re-rendering through ToString normalises what was typed, so "1.50" is shown as
                // "1.5".
                value.text = Property.Value.ToString();
                Property.OnValueChanged();
            }                  
        }
    }
}
