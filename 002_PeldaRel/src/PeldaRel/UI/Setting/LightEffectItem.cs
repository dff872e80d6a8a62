/*
 * Binds a global lighting property to four editor controls: a color with alpha, intensity and size
 * as percentages, and an angle in degrees. SetData reads the property's current value into the
 * controls. InitListener routes each control's DrawData to a handler. Each handler writes its one
 * field into the same value object, then pushes the whole value back into the property and raises
 * its change notification.
 */
using PeldaRel.Datas;
using PeldaRel.Properties.Core;
using static PeldaRelEditor;
using UnityEngine;
using PeldaRel.Timelines.Data;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Item/LightEffectItem")]
    public class LightEffectItem : BaseItem
    {
        [SerializeField]
        private TextColorAlphaElement color;
        [SerializeField]
        private TextSliderInputElement intensity;
        [SerializeField]
        private TextSliderInputElement size;
        [SerializeField]
        private TextSliderInputElement angle;

        protected GlobalLightingProperty property;

        public override void SetData(IProperty property)
        {
            base.SetData(property);
            // Expects a GlobalLightingProperty; with any other type the as-cast gives null and the
            // Value read on the next line throws.
            this.property = property as GlobalLightingProperty;
            var data = this.property.Value;

            color.SetColor(data.mainLight);
            color.SetAlpha(data.mainLight.a);

            intensity.Type = NumberFieldType.Percentage;
            intensity.SetScale(100);
            intensity.SetValue(data.intensity);

            size.Type = NumberFieldType.Percentage;
            size.SetScale(100);
            size.SetValue(data.size);

            angle.Type = NumberFieldType.Degree;
            angle.SetMinMax(0, 180, false, 0);
            angle.SetValue(data.angle);
        }

        protected override void InitListener()
        {
            color.DrawData = DrawColor;
            intensity.DrawData = DrawIntensity;
            size.DrawData = DrawSize;
            angle.DrawData = DrawAngle;
        }

        private void DrawColor(Color color)
        {
            property.Value.mainLight = color;
            RefreshData();
        }

        private void DrawIntensity(float intensity)
        {
            property.Value.intensity = intensity;
            RefreshData();
        }

        private void DrawSize(float size)
        {
            property.Value.size = size;
            RefreshData();
        }

        private void DrawAngle(float angle)
        {
            property.Value.angle = angle;
            RefreshData();
        }

        protected override void RefreshData()
        {
            base.RefreshData();
            property.Set(property.Value);
            property.OnValueChanged();
        }
    }
}
