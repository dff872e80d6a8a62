/*
 * Edits a DialogInfoProperty: a dialog style preset picked from a popup, a main color with a
 * separate alpha, a size, and an x/y/z position. Start calls base.Start, which wires InitListener,
 * and then sets the numeric ranges. SetData sets the same ranges again before loading values, so
 * the sliders are placed correctly whichever of the two runs first. Every Draw callback passes
 * through AllowCallback, so edits reach the property only while a property is loaded and
 * BeforeDisplay has marked the item ready. Choosing a preset updates the property, the style icon
 * and the dialog timeline.
 */
using System;
using UnityGUIFramework.Core;
using UnityEngine;
using PeldaRel.UI;
using PeldaRel.Datas;
using PeldaRel.Properties.Core;
using UnityEngine.Events;
using Color = UnityEngine.Color;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Item/DialogBoxItem")]
    public class DialogBoxItem : BaseItem
    {
        [SerializeField] StyleElement Style;
        [SerializeField] TextColorAlphaElement color;

        [SerializeField] TextSliderInputElement size;

        [SerializeField] TextSliderInputElement x;
        [SerializeField] TextSliderInputElement y;
        [SerializeField] TextSliderInputElement z;

        private Vector3 position;
        protected DialogInfoProperty property;
        private DialogContentPopup dialogSelectPanel;
        private Canvas canvas;

        protected override void Start()
        {
            base.Start();
            size.Type = NumberFieldType.Decimal;
            // Size uses center mode with origin 1 inside 0.1..20, so the slider middle means 1 and
            // finer steps lie near it. A size of 5.75 sits at progress 0.75.
            size.SetMinMax(0.1f, 20f, true, 1f);

            x.Type = NumberFieldType.Decimal;
            // Center mode without an origin keeps 0, the midpoint of -500..500, so a position of
            // 125 sits at progress 0.75.
            x.SetMinMax(-500, 500, true);
            y.Type = NumberFieldType.Decimal;
            y.SetMinMax(-500, 500, true);
            z.Type = NumberFieldType.Decimal;
            z.SetMinMax(-500, 500, true);

        }
        public override void SetData(IProperty property)
        {
            base.SetData(property);
            this.property = property as DialogInfoProperty;
            var item = this.property.Value;
            string iconURL = "_t_sp_dialog_" + item.dialog_ID;

            Style.dropdown.SetIcon(iconURL);
            color.SetColor(item.mainColor);
            color.SetAlpha(item.alpha);

            size.Type = NumberFieldType.Decimal;
            size.SetMinMax(0.1f, 20f, true, 1f);
            size.SetValue(item.size);

            x.Type = NumberFieldType.Decimal;
            x.SetMinMax(-500, 500, true);
            x.SetValue(item.position.x);
            y.Type = NumberFieldType.Decimal;
            y.SetMinMax(-500, 500, true);
            y.SetValue(item.position.y);
            z.Type = NumberFieldType.Decimal;
            z.SetMinMax(-500, 500, true);
            z.SetValue(item.position.z);

            // The cached vector seeds the per-axis Draw callbacks. Each one changes a single
            // component and writes the whole vector back, since Vector3 is a value type.
            position = item.position;
        }
        protected override void InitListener()
        {
            base.InitListener();
            Style.onDownClick = OnStyleDown;
            color.DrawData = DrawColor;
            size.DrawData = DrawSize;

            x.DrawData = DrawX;
            y.DrawData = DrawY;
            z.DrawData = DrawZ;
        }

        public override void AfterDisplay()
        {
            base.AfterDisplay();
        }

        private void OnStyleDown(string style)
        {
            // The popup is built once, parented under this item 90 units down. Its selection
            // listener is added only at creation, so later clicks reuse the popup and never add a
            // second listener.
            if (dialogSelectPanel == null)
            {
                var prefab = ResMgr.GlobalUI.Load<DialogContentPopup>("DialogContentPopup");
                dialogSelectPanel = Instantiate(prefab, transform);
                dialogSelectPanel.name = "对话框选择器";
                dialogSelectPanel.Rect.anchoredPosition = new Vector2(0, -90f);
                dialogSelectPanel.onDialogWasSelected.AddListener(selectNewDialogPreset);
            }
            dialogSelectPanel.gameObject.SetActive(true);
            dialogSelectPanel.ShowSelect(style);
        }

        private void selectNewDialogPreset(CharacterDialog preset)
        {
            property.UpdateNewPreset(preset);
            string iconURL = "_t_sp_dialog_" + preset.name;

            Style.dropdown.SetIcon(iconURL);
            Editor.RoleCenter.RefreshDialogTimeline();
        }

        private void DrawColor(Color color)
        {
            if (!AllowCallback()) return;
            // The picker's alpha is split off: mainColor keeps the RGB with alpha 1, and alpha is
            // stored separately. For example, (0.2, 0.4, 0.6, 0.5) gives mainColor (0.2, 0.4, 0.6,
            // 1) and alpha 0.5.
            Color c = new Color(color.r, color.g, color.b);
            float a = color.a;
            property.Value.mainColor = c;
            property.Value.alpha = a;
            RefreshData();
        }
        private void DrawSize(float value)
        {
            if (!AllowCallback()) return;
            property.Value.size = value;
            RefreshData();
        }
        private void DrawX(float value)
        {
            if (!AllowCallback()) return;
            position.x = value;
            property.Value.position = position;
            RefreshData();
        }
        private void DrawY(float value)
        {
            if (!AllowCallback()) return;
            position.y = value;
            property.Value.position = position;
            RefreshData();
        }
        private void DrawZ(float value)
        {
            if (!AllowCallback()) return;
            position.z = value;
            property.Value.position = position;
            RefreshData();
        }
        private bool AllowCallback()
        {
            return property != null && this.isUIReady;
        }
    }
}
