using UnityEngine;

namespace PeldaRel.Datas
{
    /// <summary>
    /// 全局光照设定
    /// </summary>
    public class GlobalLightingSettingData
    {
        /// <summary>
        /// 主光源颜色
        /// </summary>
        public Color mainLight { get; set; }

        /// <summary>
        /// 光照强度
        /// </summary>
        public float intensity { get; set; }

        /// <summary>
        /// 光照范围
        /// </summary>
        public float size { get; set; }

        /// <summary>
        /// 阴影角度
        /// </summary>
        public float angle { get; set; }

        /// <summary>
        /// Defaults are a warm near-white main light at full intensity, range 0.85 and a 50 degree
        /// shadow angle; each new instance gets its own copy.
        /// </summary>
        public GlobalLightingSettingData()
        {
            // Channels are written as 0-255 bytes divided by 255, so 252/255 is about 0.988 in
            // Unity's 0-1 colour range.
            mainLight = new Color(255f / 255f, 252f / 255f, 246f / 255f);
            intensity = 1;
            size = 0.85f;
            angle = 50;
        }
    }
}
