/*
 * Edits a TMP underlay through five drawers that are always shown. SetTargetMaterial attaches the
 * material and copies its five values into the drawers. Handlers are attached in Start, and each
 * one writes to Material, so a drawer edit only has somewhere to go once a material has been set.
 */
using UnityEngine;

/// <summary>
/// Shadow panel: colour, offset, dilate and softness of the TMP underlay. Each drawer change is
/// written into Material, then onValueChanged is raised.
/// </summary>
public class MaterialSDF_ShadowModule : MaterialSDF_Module
{
    [SerializeField] private HiePropertyDrawer_ColorField Color;
    [SerializeField] private HiePropertyDrawer_RangeField OffsetX;
    [SerializeField] private HiePropertyDrawer_RangeField OffsetY;
    [SerializeField] private HiePropertyDrawer_RangeField Dilate;
    [SerializeField] private HiePropertyDrawer_RangeField Softness;

    /// <summary>
    /// Each constant is used both for reading and for writing, so it must match the shader's
    /// property name.
    /// </summary>
    private const string underlayColor = "_UnderlayColor";
    private const string underlayOffsetX = "_UnderlayOffsetX";
    private const string underlayOffsetY = "_UnderlayOffsetY";
    private const string underlayDilate = "_UnderlayDilate";
    private const string underlaySoftness = "_UnderlaySoftness";

    protected override HiePropertyDrawer_MAT_MODULE_FIELD[] GetFields()
    {
        // Unlike the outline panel, no drawer is ever hidden here, so all five are returned every
        // time, in this order.
        return new HiePropertyDrawer_MAT_MODULE_FIELD[]
        {
            Color,
            OffsetX,
            OffsetY,
            Dilate,
            Softness
        };
    }

    protected override void Start()
    {
        base.Start();
        Color.onColorChanged.AddListener(colorChanged);
        OffsetX.onValueChanged.AddListener(offsetXChanged);
        OffsetY.onValueChanged.AddListener(offsetYChanged);
        Dilate.onValueChanged.AddListener(dilateChanged);
        Softness.onValueChanged.AddListener(softnessChanged);
    }

    private void colorChanged(Color newColor)
    {
        Material.SetColor(underlayColor, newColor);
        onValueChanged?.Invoke();
    }

    private void offsetXChanged(float offsetX)
    {
        Material.SetFloat(underlayOffsetX, offsetX);
        onValueChanged?.Invoke();
    }

    private void offsetYChanged(float offsetY)
    {
        Material.SetFloat(underlayOffsetY, offsetY);
        onValueChanged?.Invoke();
    }

    private void dilateChanged(float dilate)
    {
        Material.SetFloat(underlayDilate, dilate);
        onValueChanged?.Invoke();
    }

    private void softnessChanged(float softness)
    {
        Material.SetFloat(underlaySoftness, softness);
        onValueChanged?.Invoke();
    }

    /// <summary>
    /// Nothing is shown or hidden here, so unlike the outline panel no height recomputation
    /// follows.
    /// </summary>
    internal void SetTargetMaterial(Material material)
    {
        Material = material;
        ReadMaterialBaseDetails();
    }

    /// <summary>
    /// This method reads Material, so it only works after SetTargetMaterial has assigned one.
    /// </summary>
    private void ReadMaterialBaseDetails()
    {
        Color.SetValue(Material.GetColor(underlayColor));
        OffsetX.SetValue(Material.GetFloat(underlayOffsetX), -1, 1);
        OffsetY.SetValue(Material.GetFloat(underlayOffsetY), -1, 1);
        Dilate.SetValue(Material.GetFloat(underlayDilate), -1, 1);
        Softness.SetValue(Material.GetFloat(underlaySoftness), 0, 1);
    }
}
