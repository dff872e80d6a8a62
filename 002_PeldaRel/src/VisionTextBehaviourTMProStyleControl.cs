using PeldaRel;
using TMPro;
using UnityEngine;

/// <summary>
/// Keeps the SDF style (outline, shadow, glow) of a TextMesh Pro text on its font material. The
/// last style given is applied again by Refresh, e.g. after the font changed.
/// </summary>
public class VisionTextBehaviourTMProStyleControl : MonoBehaviour
{
    public TMP_Text txtComponent;

    private VisionTextStyleData current;

    private TMP_Text Text
    {
        get
        {
            if (!txtComponent)
                txtComponent = GetComponentInChildren<TMP_Text>(true);
            return txtComponent;
        }
    }

    public void AsignNew(VisionTextStyleData style)
    {
        current = style;
        var mat = Text.fontMaterial;
        if (!string.IsNullOrEmpty(style.Shader))
            mat.shader = Shader.Find(style.Shader);
        if (style.Fields == null) return;
        foreach (var field in style.Fields)
        {
            mat.UpdateProperty(field);
        }
    }

    /// <summary>
    /// Takes the look of a preset material; the font's own atlas stays.
    /// </summary>
    public void SetPreset(ResourceContentFontPreset preset)
    {
        var mat = Text.fontMaterial;
        var atlas = mat.mainTexture;
        mat.shader = preset.originMaterial.shader;
        mat.CopyPropertiesFromMaterial(preset.originMaterial);
        mat.shaderKeywords = preset.originMaterial.shaderKeywords;
        mat.mainTexture = atlas;
        current = new VisionTextStyleData(mat);
    }

    public void Refresh()
    {
        if (current != null)
            AsignNew(current);
    }
}
