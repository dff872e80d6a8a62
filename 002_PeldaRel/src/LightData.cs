/*
 * Copies seven Light properties into plain serializable fields and back: FromLight builds a new
 * copy, ReadFromLight refills an existing one, and SaveToLight writes them onto a light, leaving
 * every other light setting, such as range, as it was.
 */
using System;
using UnityEngine;

/// <summary>
/// The saved settings of a light: kind, colour, intensity and shadow.
/// </summary>
[Serializable]
public class LightData
{
    public LightType type;
    public Color color;
    public float intensity;
    public float shadowStrength;
    public float shadowBias;
    public float shadowNormalBias;
    public float shadowNearPlane;

    /// <summary>
    /// A null light throws as soon as ReadFromLight reads its type.
    /// </summary>
    public static LightData FromLight(Light light)
    {
        var data = new LightData();
        data.ReadFromLight(light);
        return data;
    }

    public void ReadFromLight(Light light)
    {
        type = light.type;
        color = light.color;
        intensity = light.intensity;
        shadowStrength = light.shadowStrength;
        shadowBias = light.shadowBias;
        shadowNormalBias = light.shadowNormalBias;
        shadowNearPlane = light.shadowNearPlane;
    }

    public void SaveToLight(Light light)
    {
        light.type = type;
        light.color = color;
        light.intensity = intensity;
        light.shadowStrength = shadowStrength;
        light.shadowBias = shadowBias;
        light.shadowNormalBias = shadowNormalBias;
        light.shadowNearPlane = shadowNearPlane;
    }
}
