/*
 * Shows and edits the glow settings of one subtitle panel. SetData copies a Glow into cached
 * fields and into the five elements. Each Draw callback, wired in Start, writes one field into
 * both the inherited Value and its cached copy. It then invokes the inherited RefreshData delegate
 * when one is set, and sends the whole Glow to the editor's subtitles under panelId. Glow is the
 * plain serializable record, defaulting to white with all numbers 0.
 */
using UnityEngine;
using UnityGUIFramework.Core;
using Color = UnityEngine.Color;

namespace PeldaRel.UI.Setting
{
    public class GlowSetting : SubtitlesBaseSetting<Glow>
    {
        [SerializeField] TextColorAlphaElement colorElement;
        [SerializeField] TextSliderInputElement skewElement;
        [SerializeField] TextSliderInputElement innerGlowElement;
        [SerializeField] TextSliderInputElement outerGlowElement;
        [SerializeField] TextSliderInputElement intensityElement;

        string panelId;

        [SerializeField] Color color;
        [SerializeField] float skew;
        [SerializeField] float innerGlow;
        [SerializeField] float outerGlow;
        [SerializeField] float intensity;
        // Start is called before the first frame update
        void Start()
        {
            // The panel id is the name of the object two levels up, read once in Start. This
            // setting must therefore sit at that depth under an object named after its panel.
            panelId = transform.parent.parent.name;
            onOff.DrawData = DrawOnOff;
            colorElement.DrawData = DrawColor;
            skewElement.DrawData = DrawSkew;
            innerGlowElement.DrawData = DrawInnerGlow;
            outerGlowElement.DrawData = DrawOuterGlow;
            intensityElement.DrawData = DrawIntensity;
        }
        public override void SetData(Glow value)
        {
            base.SetData(value);
            color = value.color;
            // The RGB goes to the color button with alpha dropped, and the alpha goes to its own
            // box. For example, (1, 0.5, 0, 0.8) shows (1, 0.5, 0) and 0.8.
            colorElement.SetColor(new Color(color.r, color.g, color.b));
            colorElement.SetAlpha(color.a);

            skew = value.skew;
            skewElement.SetValue(skew);

            innerGlow = value.innerGlow;
            innerGlowElement.SetValue(innerGlow);

            outerGlow = value.outerGlow;
            outerGlowElement.SetValue(outerGlow);

            intensity = value.intensity;
            intensityElement.SetValue(intensity);
        }

        public override void SetVisible(bool value)
        {
            onOff.SetSelect(value);
            // The switch is set to match before the base handles visibility. The five value
            // elements are then shown or hidden together, and Refresh runs last.
            base.SetVisible(value);
            colorElement.gameObject.SetActive(value);
            skewElement.gameObject.SetActive(value);
            innerGlowElement.gameObject.SetActive(value);
            outerGlowElement.gameObject.SetActive(value);
            intensityElement.gameObject.SetActive(value);
            Refresh();
        }

        void DrawColor(Color color)
        {
            Value.color = this.color = color;
            RefreshData?.Invoke(Value);
            // The update is sent after the local delegate runs, with the same Glow object that was
            // just changed in place.
            PeldaRelEditor.Editor.Subtitles.SetGlowSetting(panelId, Value);
        }
        void DrawSkew(float skew)
        {
            Value.skew = this.skew = skew;
            RefreshData?.Invoke(Value);
            PeldaRelEditor.Editor.Subtitles.SetGlowSetting(panelId, Value);
        }
        void DrawInnerGlow(float innerGlow)
        {
            Value.innerGlow = this.innerGlow = innerGlow;
            RefreshData?.Invoke(Value);
            PeldaRelEditor.Editor.Subtitles.SetGlowSetting(panelId, Value);
        }
        void DrawOuterGlow(float outerGlow)
        {
            Value.outerGlow = this.outerGlow = outerGlow;
            RefreshData?.Invoke(Value);
            PeldaRelEditor.Editor.Subtitles.SetGlowSetting(panelId, Value);
        }
        void DrawIntensity(float intensity)
        {
            Value.intensity = this.intensity = intensity;
            RefreshData?.Invoke(Value);
            PeldaRelEditor.Editor.Subtitles.SetGlowSetting(panelId, Value);
        }
    }

    [System.Serializable]
    public class Glow
    {
        public Color color=Color.white;
        public float skew;
        public float innerGlow;
        public float outerGlow;
        public float intensity;

        public Glow() { }
        public Glow(Color color, float skew, float innerGlow, float outerGlow, float intensity)
        {
            this.color = color;
            this.skew = skew;
            this.innerGlow = innerGlow;
            this.outerGlow = outerGlow;
            this.intensity = intensity;
        }
    }
}
