/*
 * Shows a function property as a button. onSetProperty gives both the GameObject and the label the
 * property's ButtonText. A click runs Property.ButtonEvent through Program.SafeRun with an error
 * message, and a click with no bound property only logs.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.Datas;
using PeldaRel.Properties.Core;
using PeldaRel.Properties;

namespace PeldaRel.UI.Setting
{
    /// <summary>
    /// 功能属性的UI组件
    /// </summary>
    [Alias(prefabName = "EditorUI/SettingUI/Item/FunctionButton")]
    public class PropertyUI_Function : BaseItem<Property_Function>
    {
        [SerializeField] private Button btn;
        [SerializeField] private Text label;

        protected override void Start()
        {
            base.Start();
            btn.onClick.AddListener(tryInvokeCustomFunction);
        }
        private void tryInvokeCustomFunction()
        {
            if (Property == null)
            {
                EvravelDebug.LogError("功能:'" + label?.text + "'为空,不能触发");
            }
            else
            {
                Program.SafeRun(Property.ButtonEvent, "安全运行的时候发生了错误");
            }
        }
        protected override void onSetProperty()
        {
            // Unity's bool conversion makes a missing or destroyed label fail this check, as well
            // as a null property.
            if (label && Property!=null)
            {
                base.name = Property.ButtonText;
                label.text =base.name;


            }
            else
            {
                EvravelDebug.LogError("不能为按钮设置为本");
            }
        }
    }
}
