/*
 * SetTargetMaterial must run before any edit: it attaches the material, decides whether the
 * texture drawer is shown, recomputes the height and loads the drawers, and only after that do the
 * drawer handlers have a material to write to. GetFields reports only the drawers currently shown.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Outline panel: colour, texture (shown only when the material has _OutlineTex) and width of the
/// TMP outline. Each drawer change is written into Material, then onValueChanged is raised.
/// </summary>
public class MaterialSDF_OutlineModule : MaterialSDF_Module
{
    [SerializeField] private HiePropertyDrawer_ColorField Color;
    [SerializeField] private HiePropertyDrawer_TextureField Tex;
    [SerializeField] private HiePropertyDrawer_RangeField Thickness;

    private const string outlineColor = "_OutlineColor";
    private const string outlineTex = "_OutlineTex";
    private const string outlineWidth = "_OutlineWidth";

    protected override void Start()
    {
        base.Start();
        Color.onColorChanged.AddListener(colorChanged);
        Tex.onTextureChanged.AddListener(texChanged);
        Thickness.onValueChanged.AddListener(thicknessChanged);
    }

    private void ReadMaterialBaseDetails()
    {
        Color.SetValue(Material.GetColor(outlineColor));
        Thickness.SetValue(Material.GetFloat(outlineWidth), 0, 1);
        // activeInHierarchy is also false while the panel itself is hidden, so in that case the
        // texture is not loaded even if the shader has one.
        if (Tex.gameObject.activeInHierarchy)
        {
            Tex.SetValue(Material.GetTexture(outlineTex));
        }
    }

    private void colorChanged(Color color)
    {
        Material.SetColor(outlineColor, color);
        onValueChanged?.Invoke();
    }

    private void texChanged(Texture texture)
    {
        Material.SetTexture(outlineTex, texture);
        onValueChanged?.Invoke();
    }

    private void thicknessChanged(float thickness)
    {
        Material.SetFloat(outlineWidth, thickness);
        onValueChanged?.Invoke();
    }

    protected override HiePropertyDrawer_MAT_MODULE_FIELD[] GetFields()
    {
        List<HiePropertyDrawer_MAT_MODULE_FIELD> list = new List<HiePropertyDrawer_MAT_MODULE_FIELD>();
        list.Add(Color);
        // This is the same visibility test as in ReadMaterialBaseDetails, so a hidden texture
        // drawer is left out and the list then holds two drawers instead of three.
        if (Tex && Tex.gameObject.activeInHierarchy)
        {
            list.Add(Tex);
        }
        list.Add(Thickness);
        return list.ToArray();
    }

    internal void SetTargetMaterial(Material material)
    {
        Material = material;
        // Visibility is set before the values are read, because ReadMaterialBaseDetails loads the
        // texture only when its drawer is active.
        Tex.gameObject.SetActive(material.HasProperty(outlineTex));
        ReComputeItemHeight();
        ReadMaterialBaseDetails();
    }
}
