/*
 * Draws one navigation tab whose label colour shows whether it is selected. In Start it joins the
 * ExportNaviToggleGroup on its parent, which turns the other tabs off when one is selected. It
 * then styles the label from a text preset and reads both colours from the settings.
 * SetToggleActive is the only place isON changes, and it both recolours the label and notifies the
 * group.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityGUIFramework.Core;
using UnityEngine.EventSystems;
using QualaDex.Serializable;
using QualaDex.Events;

namespace PeldaRel.UI.EvravelEditor
{
    [Alias(prefabName = "EditorUI/ExportUI/ExportNaviToggleBlock")]
    public class ExportNaviToggleBlock : UIElement, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        [SerializeField] UnityEngine.UI.Text label;
        private bool isON;
        private bool isHovered;
        private ExportNaviToggleGroup group;

        public UnityEvent<bool> onValueChanged = new UnityBoolEvent();

        public bool IsOn { get => isON;  }
        /// <summary>
        /// Fallback colours, kept when the text preset or the colour profile is not found.
        /// </summary>
        private Color activedColor = Color.white;
        private Color deactiveColor = Color.grey;
        protected override void Start() {

            group = EvravelHelper.RawComponent<ExportNaviToggleGroup>(this.transform.parent);
            group.Add(this);
            var preset = AM3D.program.App.Setting.Get<UGUITextPreset>("NormalTextStyle");
            if (preset != null)
            {
                preset.fontSize = 15;
                preset.align = TextAnchor.UpperLeft;
                preset.ApplyTo(label);
                activedColor = preset.color;
            }
            var NormalTextColor = AM3D.program.App.Setting.Get<ColorProfile>();
            if (NormalTextColor != null) {
                deactiveColor = NormalTextColor["HomeNavDeactivedText"];
            }
            // Applies the colour for the initial state, since SetToggleActive only recolours when
            // the value changes.
            onGraphicStateChanged();
        }

        internal void SetArgs(string label) {
            this.label.text = label;
        }
        void onGraphicStateChanged() {
            if (isON)
                label.color = activedColor;
            else
                label.color = deactiveColor;
        }
        public void SetToggleActive(bool value) {
            if (isON == value)
                return;
            isON = value;
            onGraphicStateChanged();
            onValueChanged?.Invoke(value);
        }

        /// <summary>
        /// Unlike the export check toggle, a press always selects the tab, with no limit check.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData) {
            SetToggleActive(true);
        }
        public void OnPointerEnter(PointerEventData eventData) {
            isHovered = true;
            // The colour depends only on isON, so entering or leaving keeps the current colour.
            onGraphicStateChanged();
        }
        public void OnPointerExit(PointerEventData eventData) {
            isHovered = false;
            onGraphicStateChanged();
        }
    }

}
