/*
 * Binds an HDR colour property to a TextColorElement. SetData copies Property.Value into the
 * public Value field and into the element. Each colour reported by the element's DrawData is
 * stored in Value, then copied to the property in RefreshData before the base refresh.
 */
using UnityEngine;
using PeldaRel.Datas;
using PeldaRel.Properties;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Item/ColorHDRItem")]
    internal class PropertyUI_ColorHDR : BaseItem<Property_ColorHDR>
    {
        /// <summary>
        /// 属性值
        /// </summary>
        [HideInInspector]
        public Color Value;

        #region 控件
        [SerializeField] private TextColorElement colorElement;
        #endregion
        protected override void Start()
        {
            InitListener();
        }

        protected override void InitListener()
        {
            colorElement.DrawData = DrawData;
        }

        private void DrawData(Color color)
        {
            Value = color;
            RefreshData();
        }
        protected override void RefreshData()
        {
            // Value is the only source here, so DrawData must set it before calling this method.
            Property.Value = Value;
            base.RefreshData();
        }

        public override void SetData(Properties.Core.IProperty property)
        {
            base.SetData(property);
            Value = Property.Value;
            colorElement.SetText(Property.PropertyName);
            colorElement.SetColor(Value);

        }
    }
}
