// Stand-in for Unity's Post Processing Stack v2 (com.unity.postprocessing,
// UnityEngine.Rendering.PostProcessing): volumes, profiles holding effect settings, typed
// parameter overrides and the camera layer. Profiles and parameters keep their values; no effect
// is rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Rendering.PostProcessing
{
    public abstract class ParameterOverride
    {
        public bool overrideState;

        protected abstract object BoxedValue { get; }

        public T GetValue<T>() => (T)BoxedValue;
    }

    [Serializable]
    public class ParameterOverride<T> : ParameterOverride
    {
        public T value;

        public ParameterOverride() { }
        public ParameterOverride(T value) { this.value = value; }

        protected override object BoxedValue => value;

        public static implicit operator T(ParameterOverride<T> prop) => prop.value;
    }

    /// <summary>A curve given by its key values; the program only stores and passes it on.</summary>
    [Serializable]
    public sealed class Spline
    {
    }

    [Serializable] public sealed class FloatParameter : ParameterOverride<float> { }
    [Serializable] public sealed class IntParameter : ParameterOverride<int> { }
    [Serializable] public sealed class BoolParameter : ParameterOverride<bool> { }
    [Serializable] public sealed class ColorParameter : ParameterOverride<Color> { }
    [Serializable] public sealed class Vector2Parameter : ParameterOverride<Vector2> { }
    [Serializable] public sealed class Vector3Parameter : ParameterOverride<Vector3> { }
    [Serializable] public sealed class Vector4Parameter : ParameterOverride<Vector4> { }
    [Serializable] public sealed class SplineParameter : ParameterOverride<Spline> { }
    [Serializable] public sealed class TextureParameter : ParameterOverride<Texture> { }

    public enum AmbientOcclusionMode { ScalableAmbientObscurance, MultiScaleVolumetricObscurance }
    public enum AmbientOcclusionQuality { Lowest, Low, Medium, High, Ultra }
    public enum EyeAdaptation { Progressive, Fixed }
    public enum GradingMode { LowDefinitionRange, HighDefinitionRange, External }
    public enum Tonemapper { None, Neutral, ACES, Custom }
    public enum KernelSize { Small, Medium, Large, VeryLarge }
    public enum ScreenSpaceReflectionPreset { Lower, Low, Medium, High, Higher, Ultra, Overkill, Custom }
    public enum ScreenSpaceReflectionResolution { Downsampled, FullSize, Supersampled }
    public enum VignetteMode { Classic, Masked }

    [Serializable] public sealed class AmbientOcclusionModeParameter : ParameterOverride<AmbientOcclusionMode> { }
    [Serializable] public sealed class AmbientOcclusionQualityParameter : ParameterOverride<AmbientOcclusionQuality> { }
    [Serializable] public sealed class EyeAdaptationParameter : ParameterOverride<EyeAdaptation> { }
    [Serializable] public sealed class GradingModeParameter : ParameterOverride<GradingMode> { }
    [Serializable] public sealed class TonemapperParameter : ParameterOverride<Tonemapper> { }
    [Serializable] public sealed class KernelSizeParameter : ParameterOverride<KernelSize> { }
    [Serializable] public sealed class ScreenSpaceReflectionPresetParameter : ParameterOverride<ScreenSpaceReflectionPreset> { }
    [Serializable] public sealed class ScreenSpaceReflectionResolutionParameter : ParameterOverride<ScreenSpaceReflectionResolution> { }
    [Serializable] public sealed class VignetteModeParameter : ParameterOverride<VignetteMode> { }

    /// <summary>The base of every effect's settings held by a profile.</summary>
    public abstract class PostProcessEffectSettings : ScriptableObject
    {
    }

    /// <summary>
    /// These effect classes hold no parameters in this stub, whereas the package's effect settings
    /// carry an enabled flag and their own overrides, such as Bloom's intensity.
    /// </summary>
    public sealed class AmbientOcclusion : PostProcessEffectSettings { }
    public sealed class AutoExposure : PostProcessEffectSettings { }
    public sealed class Bloom : PostProcessEffectSettings { }
    public sealed class ChromaticAberration : PostProcessEffectSettings { }
    public sealed class ColorGrading : PostProcessEffectSettings { }
    public sealed class DepthOfField : PostProcessEffectSettings { }
    public sealed class Grain : PostProcessEffectSettings { }
    public sealed class LensDistortion : PostProcessEffectSettings { }
    public sealed class MotionBlur : PostProcessEffectSettings { }
    public sealed class ScreenSpaceReflections : PostProcessEffectSettings { }
    public sealed class Vignette : PostProcessEffectSettings { }

    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public bool HasSettings<T>() where T : PostProcessEffectSettings => settings.Any(s => s is T);
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        /// <summary>
        /// Here profile is a plain property that stays null until assigned; in the package, reading
        /// profile gives the volume its own copy of sharedProfile.
        /// </summary>
        public PostProcessProfile profile { get; set; }
        public bool isGlobal;
        public float weight = 1f;
        public float priority;
    }

    /// <summary>The shaders and textures the layer renders with; loaded as an asset.</summary>
    public sealed class PostProcessResources : ScriptableObject
    {
    }

    [Serializable]
    public sealed class TemporalAntialiasing
    {
        public float jitterSpread = 0.75f;
        public float sharpness = 0.25f;
        public float stationaryBlending = 0.95f;
        public float motionBlending = 0.85f;
    }

    public sealed partial class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing { None, FastApproximateAntialiasing, SubpixelMorphologicalAntialiasing, TemporalAntialiasing }

        public Transform volumeTrigger;
        public Antialiasing antialiasingMode;
        public TemporalAntialiasing temporalAntialiasing;
        public bool stopNaNPropagation = true;
        PostProcessResources m_Resources;

        /// <summary>
        /// This stub only stores resources, null included; the package's Init ignores a null
        /// argument and also creates missing settings such as temporalAntialiasing and builds its
        /// effect bundles.
        /// </summary>
        public void Init(PostProcessResources resources)
        {
            m_Resources = resources;
        }
    }
}
