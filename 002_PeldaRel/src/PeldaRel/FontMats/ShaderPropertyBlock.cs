/*
 * Groups shader keyword names with property values for text materials, serialized with LitJson.
 * UNDERLAY and GLOW are factory properties that LitJson skips. Each read builds a new block with
 * its keyword-style name and five properties: one color and four floats set to 0.1. Callers can
 * therefore change the result without affecting later reads.
 */
using System;
using PeldaRel.Common;
using static PeldaRel.Common.AssetDatabase;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
#pragma warning disable CS0109

namespace PeldaRel.FontMats
{
    [Serializable]
    public class ShaderPropertyBlock
    {
        /// <summary>
        /// Starts empty; the presets set it to UNDERLAY_ON or GLOW_ON.
        /// </summary>
        public string BlockName = "";
        public ShaderProperty[] Fields;

        [LitJson.IgnoreAttribute]
        public static ShaderPropertyBlock UNDERLAY
        {
            get
            {
                var cc = new ShaderPropertyBlock();
                cc.BlockName = "UNDERLAY_ON";
                cc.Fields = new ShaderProperty[]
                {
                        new ShaderProperty("_UnderlayColor",Color.blue),
                        new ShaderProperty("_UnderlayOffsetX",0.1f),
                        new ShaderProperty("_UnderlayOffsetY",0.1f),
                        new ShaderProperty("_UnderlayDilate",0.1f),
                        new ShaderProperty("_UnderlaySoftness",0.1f),
                };
                return cc;
            }
        }

        [LitJson.IgnoreAttribute]
        public static ShaderPropertyBlock GLOW
        {
            get
            {
                var cc = new ShaderPropertyBlock();
                cc.BlockName = "GLOW_ON";
                cc.Fields = new ShaderProperty[]
                {
                        new ShaderProperty("_GlowColor",Color.cyan),
                        new ShaderProperty("_GlowOffset",0.1f),
                        new ShaderProperty("_GlowInner",0.1f),
                        new ShaderProperty("_GlowOuter",0.1f),
                        new ShaderProperty("_GlowPower",0.1f),
                };
                return cc;
            }
        }

        /// <summary>
        /// Forwards to ShaderProperty.OdinUI and returns its result unchanged.
        /// </summary>
        internal static ShaderProperty ShaderProperty_OdinUI(ShaderProperty input)
        {
            return ShaderProperty.OdinUI(input);
        }
    }

#pragma warning restore CS0109

}
