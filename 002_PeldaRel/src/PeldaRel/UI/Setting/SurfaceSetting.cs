/*
 * Panel section that edits a Surface's color, distance and blur for one subtitles panel. SetData
 * copies a value into local mirrors and controls without notifying anyone. Each change handler
 * writes its field into Value, calls RefreshData and sends the whole surface to the editor under
 * panelId. SetVisible syncs the switch, shows or hides the three controls and resizes the section.
 */
using UnityEngine;
using UnityGUIFramework.Core;
using static PeldaRelEditor;

namespace PeldaRel.UI.Setting
{

    public class SurfaceSetting : SubtitlesBaseSetting<Surface>
    {
        [SerializeField]
        private TextColorAlphaElement colorElement;
        [SerializeField]
        private TextSliderInputElement distance;
        [SerializeField]
        private TextSliderInputElement blur;

        private string panelId;

        [SerializeField]
        private Color color;
        [SerializeField]
        private float distanceNum;
        [SerializeField]
        private float blurNum;

        private void Start()
        {
            // Read from the grandparent object's name. onOff goes to the generic DrawOnOff, which
            // runs this section's SetVisible and then RefreshData and the switch event.
            panelId = transform.parent.parent.name;
            onOff.DrawData = DrawOnOff;
            colorElement.DrawData = OnColorChanged;
            distance.DrawData = OnDistanceChanged;
            blur.DrawData = OnBlurChanged;
        }

        public override void SetData(Surface value)
        {
            base.SetData(value);
            color = value.color;
            // Unlike the shadow section, this passes the full color including alpha to SetColor,
            // and also sets the alpha separately.
            colorElement.SetColor(color);
            colorElement.SetAlpha(color.a);
            distanceNum = value.distance;
            distance.SetValue(distanceNum);
            blurNum = value.blur;
            blur.SetValue(blurNum);
        }

        public override void SetVisible(bool value)
        {
            onOff.SetSelect(value);
            base.SetVisible(value);
            colorElement.gameObject.SetActive(value);
            distance.gameObject.SetActive(value);
            blur.gameObject.SetActive(value);
            Refresh();
        }

        private void OnColorChanged(Color color)
        {
            Value.color = this.color = color;
            RefreshData?.Invoke(Value);
            Editor.Subtitles.SetSurfaceSetting(panelId, Value);
        }

        private void OnDistanceChanged(float value)
        {
            Value.distance = distanceNum = value;
            RefreshData?.Invoke(Value);
            Editor.Subtitles.SetSurfaceSetting(panelId, Value);
        }

        private void OnBlurChanged(float value)
        {
            Value.blur = blurNum = value;
            RefreshData?.Invoke(Value);
            Editor.Subtitles.SetSurfaceSetting(panelId, Value);
        }

    }
}
