/*
 * Shows the scene's ambient light as three HDR colour editors. When a property is set, it labels
 * the panel and switches the renderer to trilight ambient mode, in which sky, equator and ground
 * colours light the scene. It then asks each editor to redraw.
 */
namespace ExAsset
{
    using CalraRio;
    using UnityEngine;
    using UnityEngine.Rendering;

    public class HiePropertyDrawer_AmbientLight : PropertyDrawer<HieProperty_AmbientTriHDR>
    {
        [SerializeField]
        HiePropertyDrawer_ColorHDR sky;
        [SerializeField]
        HiePropertyDrawer_ColorHDR ambient;
        [SerializeField]
        HiePropertyDrawer_ColorHDR ground;

        protected override void onSetProperty()
        {
            this.FieldText.text = "氛围光 (Advance.Features)";
            RenderSettings.ambientMode = AmbientMode.Trilight;
            var ambientSky = RenderSettings.ambientSkyColor;
            var ambientEquator = RenderSettings.ambientEquatorColor;
            var ambientGround = RenderSettings.ambientGroundColor;
            this.sky.UpdateDisplay();
            this.ambient.UpdateDisplay();
            this.ground.UpdateDisplay();
        }

        void markAsValueWasSet()
        {
        }
    }

    /// <summary>
    /// Carries no data of its own; only its type key ties it to the drawer.
    /// </summary>
    public class HieProperty_AmbientTriHDR:Property<int>
    {
        public override string PropertyType => "ambient hdr";
    }
}
