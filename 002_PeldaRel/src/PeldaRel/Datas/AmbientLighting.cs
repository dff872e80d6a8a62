/*
 * Holds the three gradient colours of scene ambient light (sky, equator and ground), each starting
 * from a fixed default.
 */
using LitJson;
using UnityEngine;
using Vision.MovieDirector;

namespace PeldaRel.Datas
{
    #region Old and Some Less using
    public class AmbientLighting
    {
        public Color ambientSkyColor;
        public Color ambientEquatorColor;
        public Color ambientGroundColor;
        /// <summary>
        /// Defaults are 0–255 channel values scaled to Unity's 0–1 range, e.g. 211/255 ≈ 0.83 sky
        /// red.
        /// </summary>
        public AmbientLighting()
        {
            ambientSkyColor = new Color(211f / 255, 226f / 255, 1, 1);
            ambientEquatorColor = new Color(238f / 255, 238f / 255, 238f / 255, 1);
            ambientGroundColor = new Color(22f / 255, 24f / 255, 28f / 255,1);
        }
    }
    #endregion

}
