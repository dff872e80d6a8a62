/*
 * Extension methods pairing Light with LightData: CreateData builds one through
 * LightData.FromLight, and FromData writes one onto the light through SaveToLight.
 */
using YamlDotNet.Serialization;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
namespace internal_ld
{
    public static class VisionHelper
    {
        public static LightData CreateData(this Light light)
        {
            return LightData.FromLight(light);
        }
        public static void FromData(this Light light, LightData data)
        {
            data.SaveToLight(light);
        }
    }

}
