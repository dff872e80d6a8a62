/*
 * Tints the swatch and remembers the colour in one call, so a press reports exactly the colour
 * that is shown; the report comes on pointer down, not on release.
 */
using System;
using UnityEngine;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.ColorUI
{
    /// <summary>
    /// A colour swatch; pressing it hands its colour to onClick.
    /// </summary>
    public class ColorButton : Interactable
    {
        [SerializeField]
        private Image swatch;

        private Color color;

        public Action<Color> onClick;

        public void SetColor(Color color)
        {
            this.color = color;
            swatch.color = color;
        }

        protected override void onPointerDown()
        {
            base.onPointerDown();
            onClick?.Invoke(color);
        }
    }
}
