/*
 * A prefab-backed text toggle that switches on when pressed. Its label style follows its state:
 * the check preset when on, the over preset when isOver, and the uncheck preset otherwise, with
 * both rects resized after each restyle. At Start it loads the three presets and registers with
 * the HeadToggleGroup on its parent, which switches the other blocks off. SetToggleActive acts
 * only on a real change and raises onValueChanged after restyling.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityGUIFramework.Core;
using QualaDex.Events;

namespace PeldaRel.UI.EvravelEditor.Export
{
    [Alias(prefabName = "EditorUI/ExportUI/TextToggleBlock")]
    public class TextToggleBlock : UIElement, IPointerDownHandler
    {
        [SerializeField] private Text label;
        private bool isON;
        public bool IsOn => isON;
        public UnityEvent<bool> onValueChanged = new UnityBoolEvent();
        private bool isOver;
        HeadToggleGroup group;
        private QualaDex.Serializable.UGUITextPreset unCheckPreset;
        private QualaDex.Serializable.UGUITextPreset checkPreset;
        private QualaDex.Serializable.UGUITextPreset overPreset;
        protected override void Start()
        {
            unCheckPreset = AM3D.program.App.Setting.Get<QualaDex.Serializable.UGUITextPreset>("UnCheckToggleTextStyle");
            checkPreset = AM3D.program.App.Setting.Get<QualaDex.Serializable.UGUITextPreset>("CheckToggleTextStyle");
            overPreset = AM3D.program.App.Setting.Get<QualaDex.Serializable.UGUITextPreset>("OverToggleTextStyle");
            onGraphicStateChanged();
            // Registration needs the HeadToggleGroup that HeadToggleGroupTab.checkMe adds to the
            // parent object.
            group = this.transform.parent.RawComponent<HeadToggleGroup>();
            group.Add(this);
        }

        internal void SetArgs(string label)
        {
            this.label.text = label;
            DrawSize();
            // If this runs before Start, the presets are still unset, so onGraphicStateChanged
            // only resizes.
            onGraphicStateChanged();
        }

        void DrawSize()
        {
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


        public void SetToggleActive(bool value)
        {
            // The early return keeps the group's SetActiveToggle loop from raising events for
            // blocks already in the requested state.
            if (isON == value) return;
            isON = value;
            onGraphicStateChanged();
            onValueChanged?.Invoke(value);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Pressing can only turn the block on, and it is turned off only through the group.
            SetToggleActive(true);
        }

        void onGraphicStateChanged()
        {
            if (isON)
            {
                // Each branch skips styling when its preset has not been loaded.
                if (checkPreset) checkPreset.ApplyTo(label);
            }
            else if (isOver)
            {
                if (overPreset) overPreset.ApplyTo(label);
            }
            else
            {
                if (unCheckPreset) unCheckPreset.ApplyTo(label);
            }
            DrawSize();
        }
    }

}
