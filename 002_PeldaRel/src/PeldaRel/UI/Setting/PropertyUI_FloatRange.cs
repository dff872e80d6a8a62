/*
 * Binds a ranged float property to a slider-with-input element. SetData copies the value, range
 * and number type into the element. Each value the element reports through DrawData is kept in
 * Value and copied to Property.Value in RefreshData. The title element's link and reset buttons
 * are hidden in SetData, and their clicks are forwarded to the private onLinkClick and
 * onResetClick delegates.
 */
using System;
using UnityEngine;
using PeldaRel.Datas;
using PeldaRel.Properties;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Item/FloatRange")]
    internal class PropertyUI_FloatRange : BaseItem<Property_FloatRange>
    {
        [HideInInspector]
        public float Value;

        [SerializeField] private TextSliderInputElement x;
        [SerializeField] private TextResetElement titleItem;

        private Action<bool> onLinkClick;

        private Action onResetClick;

        #region 初始化

        protected override void Start()
        {
            InitListener();
            x.SetText(Property.PropertyName);
        }
        protected override void InitListener()
        {
            x.DrawData = DrawX;
            titleItem.onLinkClick = OnClickMethodCall;
            titleItem.onResetClick = OnResetMethodCall;
        }
        #endregion

        #region 数据刷新
        private void DrawX(float value)
        {
            Value = value;
            RefreshData();
        }

        protected override void RefreshData()
        {
            Property.Value = Value;
            base.RefreshData();
        }

        private void OnClickMethodCall(bool obj)
        {
             // Null-conditional, so nothing happens while no handler is set.
             onLinkClick?.Invoke(obj);
        }

        private void OnResetMethodCall()
        {
            onResetClick?.Invoke();
        }



        #endregion
        public override void SetData(Properties.Core.IProperty property)
        {       
            base.SetData(property);
            titleItem.SetShowlink(false);
            titleItem.SetShowReset(false);
            Value = Property.Value;
            x.SetText(Property.PropertyName);
            x.Type = Property.ValueType;
            // Integer and Decimal both get the property's Min, Max and Center, and Decimal also
            // rounds to 2 places. Other number types get neither before SetValue.
            if (Property.ValueType == NumberFieldType.Integer)
            {
                x.SetMinMax(Property.Min, Property.Max, true, Property.Center);
            }
            else if (Property.ValueType == NumberFieldType.Decimal)
            {
                x.SetRound(2);
                x.SetMinMax(Property.Min, Property.Max, true, Property.Center);
            }
            x.SetValue(Value);
        }

    }
}
