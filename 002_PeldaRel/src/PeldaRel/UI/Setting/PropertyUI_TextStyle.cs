using System;
using PeldaRel.Datas;
using UnityEngine;
using PeldaRel.Properties.Core;

namespace PeldaRel.UI.Setting
{
    /// <summary>
    /// 打字属性的UI组件
    /// </summary>
    [Alias(prefabName = "EditorUI/SettingUI/Item/TextStyleItem")]
    internal class PropertyUI_TextStyle : BaseItem<Property_TextStyle>
    {
        [SerializeField] private SettingIconTextDropDown dropdown;
        /// <summary>
        /// Serialized placeholder shown at Start when no property has been bound yet; SetData
        /// (often called before Start) shows the style name instead.
        /// </summary>
        [SerializeField] private string text;//输入框传入进来的文本样式


        /// <summary>
        /// 选项的点击
        /// </summary>
        public Action<string> onDownClick;
        private bool isSettingData = false;//判断是否在被赋值来控制是否传data值
        private bool hasData = false;

        protected override void Start()
        {
            if (!hasData)
                dropdown.SetText(text);
            InitListener();
        }

        protected override void InitListener()
        {
            base.InitListener();
            dropdown.onClick = OnClick;
        }

        public override void SetData(IProperty property)
        {
            isSettingData = true;
            hasData = true;
            base.SetData(property);
            dropdown.SetText(Property.Value.Name);
            dropdown.SetIconUrl(Property.Value.Thumbnail);
            isSettingData = false;
        }

        /// <summary>
        /// 点击的时候调用这个方法
        /// </summary>
        private void OnClick()
        {
            // The click only logs here; no menu is opened by this code.
            EvravelDebug.Log("实例化文本框下拉菜单");
        }
    }
}
