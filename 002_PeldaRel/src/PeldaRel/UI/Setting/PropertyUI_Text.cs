/*
 * Shows a read-only text property in a Text label, taking the text and font style at Start.
 * FixedUpdate polls Property.isSystemInput, so text set from code is shown once and the flag is
 * cleared; the font style is not refreshed there.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.Datas;
using PeldaRel.Properties;

namespace PeldaRel.UI.Setting
{
    /// <summary>
    /// 打字属性的UI组件
    /// </summary>
    [Alias(prefabName = "EditorUI/SettingUI/Item/Text")]
    internal class PropertyUI_Text : BaseItem<Property_Text>
    {
        [SerializeField] private Text text;

        protected override void Start()
        {
            text.text = Property.Value;
            text.fontStyle=Property.FontStyle;
        }
        /// <summary>
        /// 系统驱动
        /// </summary>
        private void FixedUpdate()
        {
            if (Property.isSystemInput)
            {
                text.text = Property.Value;
                Property.isSystemInput = false;
            }
        }
    }
}
