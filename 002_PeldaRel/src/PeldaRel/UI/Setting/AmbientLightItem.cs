/*
 * Edits an AmbientLightingProperty through three color elements for the sky, equator and ground
 * ambient colors. SetData loads the property's current colors into the elements without writing
 * back. Each Draw callback, wired in InitListener, writes one color straight into the shared
 * property value. RefreshData then pushes that value back through Set and raises OnValueChanged.
 */
using UnityGUIFramework.Core;
using UnityEngine;
using PeldaRel.Properties.Core;
using PeldaRel.Datas;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Item/AmbientLightItem")]
    public class AmbientLightItem : BaseItem
    {
        [SerializeField] TextColorElement sky;
        [SerializeField] TextColorElement equator;
        [SerializeField] TextColorElement ground;

        AmbientLightingProperty property;
        protected override void Start()
        {
            InitListener();
            // Placeholder property so callbacks have a target when SetData has not run yet (it
            // usually runs before Start); SetData replaces it.
            if (property == null)
                property = new AmbientLightingProperty(new AmbientLighting());
        }

        public override void SetData(IProperty property)
        {
            base.SetData(property);
            // The cast yields null for any other property type, and the next line then throws.
            this.property = property as AmbientLightingProperty;
            var item = this.property.Value;
            sky.SetColor(item.ambientSkyColor);
            equator.SetColor(item.ambientEquatorColor);
            ground.SetColor(item.ambientGroundColor);
        }
        protected override void InitListener()
        {
            sky.DrawData = DrawSky;
            equator.DrawData = DrawEquator;
            ground.DrawData = DrawGround;
        }
        private void DrawSky(Color color)
        {
            property.Value.ambientSkyColor = color;
            RefreshData();
        }
        private void DrawEquator(Color color)
        {
            property.Value.ambientEquatorColor = color;
            RefreshData();
        }
        private void DrawGround(Color color)
        {
            property.Value.ambientGroundColor = color;
            RefreshData();
        }
        protected override void RefreshData()
        {
            base.RefreshData();
            // A Draw callback has already changed the value object in place. It is passed back
            // through Set before OnValueChanged is raised.
            property.Set(property.Value);
            property.OnValueChanged();
        }
    }
}
