/*
 * Plain data holder for a subtitle surface: distance and blur default to 0 and color to white; the
 * second constructor sets all three.
 */
using UnityEngine;

namespace PeldaRel.UI.Setting
{
    public class Surface
    {
        public float distance;
        public float blur;
        public Color color = Color.white;

        public Surface()
        {
        }

        public Surface(Color color, float distance, float blur)
        {
            this.color = color;
            this.distance = distance;
            this.blur = blur;
        }
    }
}
