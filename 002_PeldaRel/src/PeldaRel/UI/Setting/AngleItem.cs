/*
 * Edits a Vector3 property as three whole-degree values, with one slider-and-box element per axis.
 * SetData caches each axis as a truncated int and configures the elements. Each Draw callback
 * replaces one cached int, and RefreshData rebuilds the whole vector from all three, so the
 * property receives only integers.
 */
using System;
using UnityGUIFramework.Core;
using UnityEngine;
using PeldaRel.Properties.Core;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Item/AngleItem")]
    public class AngleItem : BaseItem
    {
        [SerializeField] TextSliderInputElement x;
        [SerializeField] TextSliderInputElement y;
        [SerializeField] TextSliderInputElement z;
        IProperty<Vector3> property;
        int xNumber;
        int yNumber;
        int zNumber;
        protected override void Start()
        {
            InitListener();
        }

        /// <summary>
        /// 按钮被点击之后，根据property添加设置项目
        /// </summary>
        public override void SetData(IProperty property)
        {
            base.SetData(property);
            this.property = property as IProperty<Vector3>;
            // The int cast truncates toward zero, so a stored 45.7 is cached as 45 and -0.5 as 0.
            xNumber = (int)this.property.Value.x;
            yNumber = (int)this.property.Value.y;
            zNumber = (int)this.property.Value.z;
            // Degree makes each axis range 0..360 in whole degrees.
            x.Type = NumberFieldType.Degree;
            y.Type = NumberFieldType.Degree;
            z.Type = NumberFieldType.Degree;

            // Values are placed after the Type so the slider position uses that range: 90 becomes
            // progress 0.25. SetValue does not call RefreshData, so loading does not write back.
            x.SetValue(this.property.Value.x);
            y.SetValue(this.property.Value.y);
            z.SetValue(this.property.Value.z);
        }
        protected override void InitListener()
        {
            x.DrawData = DrawX;
            y.DrawData = DrawY;
            z.DrawData = DrawZ;
        }
        private void DrawX(float value)
        {
            xNumber = (int)value;
            RefreshData();
        }
        private void DrawY(float value)
        {
            yNumber = (int)value;
            RefreshData();
        }
        private void DrawZ(float value)
        {
            zNumber = (int)value;
            RefreshData();
        }
        protected override void RefreshData()
        {
            // Built from the three cached ints; an axis not edited since SetData keeps the loaded
            // value as a whole number.
            var value = new Vector3(xNumber, yNumber, zNumber);
            property.Value = value;
            base.RefreshData();
            property.Set(property.Value);
        }
    }
}
