/*
 * Panel section that edits an Outline's color and thickness for one subtitles panel. SetData
 * copies a value into the local mirrors and controls without notifying anyone. Each control change
 * writes into Value, calls the RefreshData callback and sends the whole outline to the editor
 * under panelId. SetVisible ties together the on/off switch, the controls' visibility and the
 * collapsed or full height.
 */
using UnityEngine;
using UnityGUIFramework.Core;
using static PeldaRelEditor;

namespace PeldaRel.UI.Setting
{

    public class OutlineSetting : SubtitlesBaseSetting<Outline>
    {
        [SerializeField]
        private TextColorAlphaElement colorElement;
        [SerializeField]
        private TextSliderInputElement thicknessElement;

        private string panelId;

        [SerializeField]
        private Color color;
        [SerializeField]
        private float thicknessNum;

        private void Start()
        {
            // The panel id is the name of the grandparent object, so this section's place in the
            // hierarchy decides which panel it edits.
            panelId = transform.parent.parent.name;
            onOff.DrawData = DrawOnOff;
            colorElement.DrawData = DrawColor;
            thicknessElement.DrawData = DrawThickness;
        }

        public override void SetData(Outline value)
        {
            base.SetData(value);
            color = value.color;
            colorElement.SetColor(color);
            colorElement.SetAlpha(color.a);
            thicknessNum = value.thickness;
            thicknessElement.SetValue(thicknessNum);
        }

        public override void SetVisible(bool value)
        {
            onOff.SetSelect(value);
            base.SetVisible(value);
            colorElement.gameObject.SetActive(value);
            thicknessElement.gameObject.SetActive(value);
            Refresh();
        }

        private void DrawColor(Color color)
        {
            Value.color = this.color = color;
            RefreshData?.Invoke(Value);
            Editor.Subtitles.SetOutlineSetting(panelId, Value);
        }

        private void DrawThickness(float value)
        {
            Value.thickness = thicknessNum = value;
            RefreshData?.Invoke(Value);
            Editor.Subtitles.SetOutlineSetting(panelId, Value);
        }
    }

}
