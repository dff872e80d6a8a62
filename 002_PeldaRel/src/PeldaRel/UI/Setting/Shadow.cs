/*
 * Plain data holder for a subtitle shadow: angle, distance, size and blur default to 0 and color
 * to white; the second constructor sets all five.
 */
using UnityEngine;

namespace PeldaRel.UI.Setting
{
    public class Shadow
    {
        public float angle;
        public float distance;
        public float size;
        public float blur;
        public Color color = Color.white;

        public Shadow()
        {
        }

        public Shadow(Color color, float angle, float distance, float size, float blur)
        {
            this.color = color;
            this.angle = angle;
            this.distance = distance;
            this.size = size;
            this.blur = blur;
        }
    }
}
