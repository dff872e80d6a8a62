/*
 * Edits the face section of a material through a color drawer, an optional texture drawer and two
 * range drawers. SetTargetMaterial stores the material, shows the texture drawer only when the
 * shader has _FaceTex, recomputes the item height and then copies the material's current values
 * into the drawers. Handlers hooked up in Start write each drawer change back to its shader
 * property and then raise onValueChanged. SDF_FaceModule holds the same four values as plain
 * fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class MaterialSDF_FaceModule : MaterialSDF_Module
{

    [SerializeField] private HiePropertyDrawer_ColorField Color;
    [SerializeField] private HiePropertyDrawer_TextureField Tex;
    [SerializeField] private HiePropertyDrawer_RangeField Dilate;
    [SerializeField] private HiePropertyDrawer_RangeField Softness;


    private const string faceSoftness = "_OutlineSoftness";
    private const string faceColor = "_FaceColor";
    private const string faceDilate = "_FaceDilate";
    private const string mainTex = "_FaceTex";

    /// <summary>
    /// Listeners are attached here, so drawer changes reach the material only after Start has run
    /// and Material has been assigned.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        Color.onColorChanged.AddListener(colorChanged);
        Tex.onTextureChanged.AddListener(texChanged);
        Dilate.onValueChanged.AddListener(dilateValueChanged);
        Softness.onValueChanged.AddListener(softnessValueChanged);

    }



    private void ReadMaterialBaseDetails() {

        Color.SetValue(Material.GetColor(faceColor));
        // Both range drawers get fixed bounds of 0 to 1.
        Dilate.SetValue(Material.GetFloat(faceDilate), 0, 1);
        Softness.SetValue(Material.GetFloat(faceSoftness), 0, 1);
        // This is skipped when SetTargetMaterial hid the drawer because the shader has no _FaceTex
        // property.
        if (Tex.gameObject.activeInHierarchy)
        {
            Tex.SetValue(Material.GetTexture(mainTex));
        }
    }

    private void softnessValueChanged(float softness)
    {
        Material.SetFloat(faceSoftness, softness);
        onValueChanged?.Invoke();

    }

    private void dilateValueChanged(float dilate)
    {
        Material.SetFloat(faceDilate, dilate);
        onValueChanged?.Invoke();
    }

    private void texChanged(Texture texture)
    {
        Material.SetTexture(mainTex, texture);
        onValueChanged?.Invoke();
    }
    private void colorChanged(Color color)
    {
        Material.SetColor(faceColor, color);
        onValueChanged?.Invoke();
    }
    protected override HiePropertyDrawer_MAT_MODULE_FIELD[] GetFields()
    {
        List<HiePropertyDrawer_MAT_MODULE_FIELD> list = new List<HiePropertyDrawer_MAT_MODULE_FIELD>();
        list.Add(Color);
        // The texture drawer is listed only if it exists and is visible, so the array holds three
        // or four fields in drawer order.
        if (Tex && Tex.gameObject.activeInHierarchy)
        {
            list.Add(Tex);
        }
        list.Add(Dilate);
        list.Add(Softness);

        return list.ToArray();
    }

    internal void SetTargetMaterial(Material material)
    {
        Material = material;
        // Visibility is set before ReComputeItemHeight so the height accounts for the texture row.
        // It is also set before the values are read, so the texture check in
        // ReadMaterialBaseDetails sees the new state.
        var toggle = material.HasProperty(mainTex);
        Tex.gameObject.SetActive(toggle);
        ReComputeItemHeight();
        ReadMaterialBaseDetails();
    }
}


public class SDF_FaceModule
{
    public Color Color;
    public string TextureID;
    public float Dilate;
    public float Softness;

}
