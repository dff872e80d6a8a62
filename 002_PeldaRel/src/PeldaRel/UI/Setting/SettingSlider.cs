/*
 * Wraps a Unity Slider, coloring its handle block by pointer state and forwarding value changes to
 * RefreshValue. SetMinMax, SetNumber and SetColor configure it from code.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/SettingSlider")]
    public class SettingSlider : Interactable
    {

        [SerializeField]
        protected Slider slider;
        [SerializeField]
        protected Image block;
        [SerializeField]
        private Color blockNoneColor;
        [SerializeField]
        private Color blockHoverColor;
        [SerializeField]
        private Color blockDownColor;
        public Action<float> RefreshValue;

        protected override void Start()
        {
            onGraphicStateChanged.AddListener(DrawState);
            // Because this listens to the slider itself, values set through SetNumber are reported
            // too whenever they change the slider.
            slider.onValueChanged.AddListener(DrawValue);
        }
        private void DrawState(GraphicState state)
        {
            switch (state)
            {
                case GraphicState.none:
                    block.color = blockNoneColor;
                    break;
                case GraphicState.hover:
                    block.color = blockHoverColor;
                    break;
                case GraphicState.press:
                    block.color = blockDownColor;
                    break;
                default:
                    break;
            }
        }
        private void DrawValue(float value)
        {
            RefreshValue?.Invoke(value);
        }
        /// <summary>
        /// New colors apply at the next pointer state change; the block is not repainted here.
        /// </summary>
        internal void SetColor(Color noneColor, Color hoverColor, Color downColor)
        {
            this.blockNoneColor = noneColor;
            this.blockHoverColor = hoverColor;
            this.blockDownColor = downColor;
        }
        internal void SetMinMax(float min, float max)
        {
            slider.minValue = min;
            slider.maxValue = max;
        }
        /// <summary>
        /// The Slider clamps the value to its current range, so a value outside the old range is
        /// cut unless SetMinMax runs first.
        /// </summary>
        internal void SetNumber(float value)
        {
            slider.value = value;
        }
    }
}
