/*
 * A prefab-backed label that takes its style from the "UnCheckToggleTextStyle" preset at Start. It
 * sizes both its Text and its own rect to the text's preferred size, and does so again whenever
 * SetArgs changes the text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EvravelEditor.Export
{
    [Alias(prefabName = "EditorUI/ExportUI/TextLabel")]
    public class TextLabel : UIElement
    {
        [SerializeField] private Text label;
        private QualaDex.Serializable.UGUITextPreset preset;
        bool isRefresh;
        protected override void Start()
        {
            preset = AM3D.program.App.Setting.Get<QualaDex.Serializable.UGUITextPreset>("UnCheckToggleTextStyle");
            preset.ApplyTo(label);
            DrawSize();
        }

        internal void SetArgs(string label)
        {
            this.label.text = label;
            DrawSize();
        }

        void DrawSize()
        {
            // Width and Height truncate the preferred size, so a preferred width of 57.8 gives 57.
            label.rectTransform.sizeDelta = new Vector2(Width, Height);
            this.Rect.sizeDelta = new Vector2(Width, Height);
        }

        public int Width
        {
            get => (int)label.preferredWidth;
        }
        public int Height
        {
            get => (int)label.preferredHeight;
        }
    }
}
