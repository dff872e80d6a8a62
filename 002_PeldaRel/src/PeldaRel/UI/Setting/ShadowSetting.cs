/*
 * Panel section that edits a Shadow's color, angle, distance, size and blur for one subtitles
 * panel. SetData copies a value into local mirrors and the controls without notifying anyone. Each
 * control's change handler writes its field into Value, calls the RefreshData callback and then
 * sends the whole shadow to the editor under panelId. SetVisible ties together the on/off switch,
 * the five controls' visibility and the collapsed or full height.
 */
using UnityEngine;
using UnityGUIFramework.Core;
using static PeldaRelEditor;

namespace PeldaRel.UI.Setting
{

    public class ShadowSetting : SubtitlesBaseSetting<Shadow>
    {
        [SerializeField]
        private TextColorAlphaElement colorElement;
        [SerializeField]
        private TextSliderInputElement angleElement;
        [SerializeField]
        private TextSliderInputElement distanceElement;
        [SerializeField]
        private TextSliderInputElement sizeElement;
        [SerializeField]
        private TextSliderInputElement blurElement;

        private string panelId;

        [SerializeField]
        private Color color;
        [SerializeField]
        private float angle;
        [SerializeField]
        private float distance;
        [SerializeField]
        private float size;
        [SerializeField]
        private float blur;

        private void Start()
        {
            // The panel id comes from the grandparent object's name, so the section's place in the
            // hierarchy decides which panel it edits.
            panelId = transform.parent.parent.name;
            onOff.DrawData = DrawOnOff;
            colorElement.DrawData = DrawColor;
            angleElement.DrawData = DrawAngle;
            distanceElement.DrawData = DrawDistance;
            sizeElement.DrawData = DrawSize;
            blurElement.DrawData = DrawBlur;
        }

        public override void SetData(Shadow value)
        {
            base.SetData(value);
            color = value.color;
            // The three-argument Color constructor sets alpha to 1, so the picker gets an opaque
            // color; the alpha is passed separately on the next line.
            colorElement.SetColor(new Color(color.r, color.g, color.b));
            colorElement.SetAlpha(color.a);
            angle = value.angle;
            distance = value.distance;
            size = value.size;
            blur = value.blur;
            angleElement.SetValue(angle);
            distanceElement.SetValue(distance);
            sizeElement.SetValue(size);
            blurElement.SetValue(blur);
        }

        public override void SetVisible(bool value)
        {
            // The switch is set before base stores isOn. Refresh runs last because it reads isOn
            // to choose the height.
            onOff.SetSelect(value);
            base.SetVisible(value);
            colorElement.gameObject.SetActive(value);
            angleElement.gameObject.SetActive(value);
            distanceElement.gameObject.SetActive(value);
            sizeElement.gameObject.SetActive(value);
            blurElement.gameObject.SetActive(value);
            Refresh();
        }

        private void DrawColor(Color color)
        {
            // Value and the local mirror are updated together, and the RefreshData callback sees
            // the change before the editor receives it.
            Value.color = this.color = color;
            RefreshData?.Invoke(Value);
            Editor.Subtitles.SetShadowSetting(panelId, Value);
        }

        private void DrawAngle(float value)
        {
            Value.angle = angle = value;
            RefreshData?.Invoke(Value);
            Editor.Subtitles.SetShadowSetting(panelId, Value);
        }

        private void DrawDistance(float value)
        {
            Value.distance = distance = value;
            RefreshData?.Invoke(Value);
            Editor.Subtitles.SetShadowSetting(panelId, Value);
        }

        private void DrawSize(float value)
        {
            Value.size = size = value;
            RefreshData?.Invoke(Value);
            Editor.Subtitles.SetShadowSetting(panelId, Value);
        }

        private void DrawBlur(float value)
        {
            Value.blur = blur = value;
            RefreshData?.Invoke(Value);
            Editor.Subtitles.SetShadowSetting(panelId, Value);
        }
    }

}
