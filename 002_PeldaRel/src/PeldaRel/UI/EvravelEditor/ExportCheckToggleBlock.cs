/*
 * Draws one option of a radio-style export choice and keeps its on/off state in isON rather than
 * in the Unity Toggle. In Start it joins the ExportCheckToggleGroup on its parent, which turns the
 * other members off when this one switches on. A press asks CheckLevel whether the option's limit
 * allows it. SetLimit and SetLabel show and place a marker icon and a tip next to the label text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityGUIFramework.Core;
using UnityEngine.EventSystems;
using QualaDex.Serializable;
using System;
using QualaDex.Events;

namespace PeldaRel.UI.EvravelEditor
{
    [Alias(prefabName = "EditorUI/ExportUI/ExportCheckToggleBlock")]
    public class ExportCheckToggleBlock : UIElement, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        [SerializeField] UnityEngine.UI.Text label;
        [SerializeField] Image icon;
        [SerializeField] Text tip;
        [SerializeField] Toggle toggle;
        private bool isON;
        private bool isHovered;
        private ColorProfile colors;
        private ExportCheckToggleGroup group;

        private Export.Limit limit = Export.Limit.free;
        public UnityEvent<bool> onValueChanged = new UnityBoolEvent();
        public Func<Export.Limit, bool> CheckLevel;
        public bool IsOn { get => isON;  }

        /// <summary>
        /// Runs after the wrapper has already set the label, limit and state, so joining the group
        /// here sees the initial isON. If no member is on yet, the group switches the first one on.
        /// </summary>
        protected override void Start() {
            colors = AM3D.program.App.Setting.Get<ColorProfile>();
            group = EvravelHelper.RawComponent<ExportCheckToggleGroup>(this.transform.parent);
            group.Add(this);
            drawColors();
            var tempColor  = toggle.graphic.color;
            tempColor = colors["Toggle激活"];
            toggle.graphic.color = tempColor;
        }
        internal void SetLimit(Export.Limit limit) {
            this.limit = limit;
            // free hides both the icon and the tip, particularly shows only the tip, and vip shows
            // only the icon. Any other value leaves both as they were.
            switch (limit) {
                case Export.Limit.free:
                    this.icon.enabled = false;
                    this.tip.enabled = false;
                    break;
                case Export.Limit.particularly:
                    this.icon.enabled = false;
                    this.tip.enabled = true;
                    break;
                case Export.Limit.vip:
                    this.icon.enabled = true;
                    this.tip.enabled = false;
                    break;
            }
        }

        internal void SetLabel(string label) {
            this.label.text = label;
            var bias = new Vector2();
            // preferredWidth is the width the text needs. The icon therefore sits 4 units past the
            // end of the text at its own height, and the tip starts right at the text end at the
            // label's height.
            bias.x = this.label.transform.position.x + this.label.preferredWidth + 4f;
            bias.y = this.icon.transform.position.y;
            icon.transform.position = bias;
            bias = new Vector2();
            bias.x = this.label.transform.position.x + this.label.preferredWidth;
            bias.y = this.label.transform.position.y;
            tip.transform.position = bias;

        }
        void onGraphicStateChanged() {
        }
        protected void Update()
        {
            // Rewritten every frame so the Unity Toggle always shows isON, whatever its own click
            // handling did.
            toggle.isOn = isON;
        }

        public void SetToggleActive(bool value) {
            if (isON == value) {
                return;
            }
            isON = value;
            drawColors();
            onGraphicStateChanged();
            onValueChanged?.Invoke(value);
        }
        void drawColors() {
            // Normal, highlighted and selected all get the same profile colour, so hovering does
            // not change the look. ColorBlock is a struct, so it is copied, edited and assigned
            // back.
            if (isON) {
                var tempcolors = toggle.colors;
                tempcolors.normalColor = colors["Toggle激活"];
                tempcolors.highlightedColor = colors["Toggle激活"];
                tempcolors.selectedColor = colors["Toggle激活"];
                toggle.colors = tempcolors;
            }
            else {
                var tempcolors = toggle.colors;
                tempcolors.normalColor = colors["Toggle待机"];
                tempcolors.highlightedColor = colors["Toggle待机"];
                tempcolors.selectedColor = colors["Toggle待机"];
                toggle.colors = tempcolors;
            }
        }

        public void OnPointerDown(PointerEventData eventData) {
            // When CheckLevel refuses the limit, the state stays unchanged and a warning tip is
            // shown instead.
            if (this.CheckLevel(limit))
            {
                SetToggleActive(true);
                return;
            }
            EvravelDebug.TipsWarning("修改封面");
        }
        public void OnPointerEnter(PointerEventData eventData) {
            isHovered = true;
        }
        public void OnPointerExit(PointerEventData eventData) {
            isHovered = false;
        }
    }
}
