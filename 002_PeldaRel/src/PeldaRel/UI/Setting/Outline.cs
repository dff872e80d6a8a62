/*
 * Plain data holder for a subtitle outline: thickness defaults to 0 and color defaults to white.
 */
using UnityEngine;

namespace PeldaRel.UI.Setting
{
    public class Outline
    {
        public float thickness;
        public Color color = Color.white;

        public Outline()
        {
        }

        public Outline(Color color, float thickness)
        {
            this.color = color;
            this.thickness = thickness;
        }
    }
}
