/*
 * Captures the settings of a Unity Light into a plain object that does not depend on the
 * component. TakeShot reads each property from the light in one object initializer and returns the
 * filled snapshot. Nothing in this class writes values back to a light.
 */
using UnityEngine;

public class LightSnapshot{
    public LightShadowCasterMode lightShadowCasterMode { get; set; }
    public float shadowRadius { get; set; }
    public float shadowAngle { get; set; }
    public LightShadows shadows { get; set; }
    public float shadowStrength { get; set; }
    public float[] layerShadowCullDistances { get; set; }
    public float cookieSize { get; set; }
    public Texture cookie { get; set; }
    public Vector2 areaSize { get; set; }
    public LightmapBakeType lightmapBakeType { get; set; }
    public int cullingMask { get; set; }
    public LightBakingOutput bakingOutput { get; set; }
    public float range { get; set; } 
    public Flare flare { get; set; }
    public LightType type { get; set; }
    public float spotAngle { get; set; }
    public Color color { get; set; }
    public float colorTemperature { get; set; }
    public float bounceIntensity { get; set; }
    public int shadowCustomResolution { get; set; }
    public float shadowBias { get; set; }
    public float shadowNormalBias { get; set; }
    public float shadowNearPlane { get; set; }
    public float intensity { get; set; }

    /// <summary>
    /// Four properties are never read here: shadowRadius, shadowAngle, areaSize and
    /// lightmapBakeType. They keep their type defaults, so a snapshot reports zero radius, zero
    /// angle and a zero area size whatever the light's actual values are.
    /// </summary>
    public static LightSnapshot TakeShot(Light light)
    {
        var st= new LightSnapshot
        {
            spotAngle=          light.spotAngle,
            shadowBias =        light.shadowBias,
            flare =             light.flare,
            range =             light.range,
            intensity =         light.intensity,
            cookie =            light.cookie,
            cookieSize =        light.cookieSize,
            cullingMask =       light.cullingMask,
            layerShadowCullDistances=light.layerShadowCullDistances,
            bakingOutput=       light.bakingOutput,
            bounceIntensity=    light.bounceIntensity,
            color=              light.color,
            colorTemperature=   light.colorTemperature,
            lightShadowCasterMode=light.lightShadowCasterMode,
            shadowCustomResolution=light.shadowCustomResolution,
            shadowNearPlane=      light.shadowNearPlane,
            shadowNormalBias=     light.shadowNormalBias,
            shadows=              light.shadows,
            shadowStrength=       light.shadowStrength,
            type=                 light.type,

        };
        return st;
    }
}
