/*
 * Owns a global post-processing volume whose GameObject is switched on and off by a static flag.
 * Start adds the volume with the serialized profile, hides the object and registers itself as the
 * static instance. SetOutputPostProcessingSetting sets the flag and the object's state. While the
 * object is active, Update switches it off if the flag is false. The has… properties report which
 * effect settings the profile contains.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using PeldaRel.Common;

public class PostProcessingEditor : MonoBehaviour
{
    [SerializeField]
    PostProcessVolume volume;
    [SerializeField]
    PostProcessProfile globalOutputProfile;

    /// <summary>
    /// Static, so SetOutputPostProcessingSetting can set it before any instance has registered.
    /// </summary>
    static bool effectEnabled = false;
    static PostProcessingEditor editor;

    /// <summary>
    /// The cast uses UnityEngine.Object's bool conversion, so a destroyed profile counts as
    /// missing.
    /// </summary>
    public bool hasProfile { get { return (bool)(Object)globalOutputProfile; } }

    public bool hasAmbientOcclusion { get { return hasProfile && globalOutputProfile.HasSettings <AmbientOcclusion>(); } }
    public bool hasAutoExposure { get { return hasProfile && globalOutputProfile.HasSettings<AutoExposure>(); } }
    public bool hasBloom { get { return hasProfile && globalOutputProfile.HasSettings<Bloom>(); } }
    public bool hasChromaticAberration { get { return hasProfile && globalOutputProfile.HasSettings<ChromaticAberration>(); } }
    public bool hasColorGrading { get { return hasProfile && globalOutputProfile.HasSettings<ColorGrading>(); } }
    public bool hasDepthOfField { get { return hasProfile && globalOutputProfile.HasSettings<DepthOfField>(); } }
    public bool hasGrain { get { return hasProfile && globalOutputProfile.HasSettings<Grain>(); } }
    public bool hasLensDistortion { get { return hasProfile && globalOutputProfile.HasSettings<LensDistortion>(); } }
    public bool hasMotionBlur { get { return hasProfile && globalOutputProfile.HasSettings<MotionBlur>(); } }
    public bool hasScreenSpaceReflections { get { return hasProfile && globalOutputProfile.HasSettings<ScreenSpaceReflections>(); } }
    public bool hasVignette { get { return hasProfile && globalOutputProfile.HasSettings<Vignette>(); } }

    public static PostProcessingEditorBuiltInToggle AeSwitch { get; internal set; }

    void Start()
    {
        volume = gameObject.AddComponent<PostProcessVolume>();
        volume.profile = globalOutputProfile;
        volume.isGlobal = true;
        // Always starts hidden. Because Update does not run on an inactive object, a true flag set
        // earlier only takes effect on the next SetOutputPostProcessingSetting call.
        gameObject.SetActive(false);
        editor = this;
    }

    void Update()
    {
        if (!effectEnabled)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// When the plan check fails and the effect is asked for, the request is forced off, the
    /// toggle is turned off and a message is shown. The non-short-circuit &amp; evaluates
    /// AuthParticulary every call.
    /// </summary>
    internal static void SetOutputPostProcessingSetting(bool val)
    {
        if (!AccountCenter.AuthParticulary(true) & val)
        {
            val = false;
            AeSwitch.SetDisable();
            MessageBox.Show("暂无使用权限, 请获取专业版本");
        }
        effectEnabled = val;
        // Before Start has registered an instance, only the static flag changes.
        editor?.gameObject.SetActive(val);
    }
}
