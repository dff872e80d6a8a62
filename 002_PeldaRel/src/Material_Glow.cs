/*
 * Edits the glow section of a material through a color drawer and four range drawers, following
 * the same flow as the face module. SetTargetMaterial stores the material and loads its current
 * glow values into the drawers. The handlers hooked up in Start write each drawer change back to
 * its shader property and raise onValueChanged. SDF_GlowModule holds the same five values as plain
 * fields.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MaterialSDF_GlowModule : MaterialSDF_Module
{

    [SerializeField] private HiePropertyDrawer_ColorField Color;
    [SerializeField] private HiePropertyDrawer_RangeField Offset;
    [SerializeField] private HiePropertyDrawer_RangeField Inner;
    [SerializeField] private HiePropertyDrawer_RangeField Outer;
    [SerializeField] private HiePropertyDrawer_RangeField Power;

    private const string glowColor = "_GlowColor";
    private const string glowOffset = "_GlowOffset";
    private const string glowInner = "_GlowInner";
    private const string glowOuter = "_GlowOuter";
    private const string glowPower = "_GlowPower";

    /// <summary>
    /// All five fields are returned every time, in this order. None of them depends on the shader,
    /// unlike the face texture.
    /// </summary>
    protected override HiePropertyDrawer_MAT_MODULE_FIELD[] GetFields()
    {
        return new HiePropertyDrawer_MAT_MODULE_FIELD[]
        {
            Color,
            Offset,
            Inner,
            Outer,
            Power
        };
    }

    protected override void Start()
    {
        base.Start();
        Color.onColorChanged.AddListener(GlowColorChanged);
        Offset.onValueChanged.AddListener(GlowOffsetChanged);
        Inner.onValueChanged.AddListener(GlowInnerChanged);
        Outer.onValueChanged.AddListener(GlowOuterChanged);
        Power.onValueChanged.AddListener(GlowPowerChanged);
    }

    private void GlowPowerChanged(float power)
    {
        Material.SetFloat(glowPower, power);
        onValueChanged?.Invoke();
    }

    private void GlowOuterChanged(float outer)
    {
        Material.SetFloat(glowOuter, outer);
        onValueChanged?.Invoke();
    }

    private void GlowInnerChanged(float inner)
    {
        Material.SetFloat(glowInner, inner);
        onValueChanged?.Invoke();
    }

    private void GlowOffsetChanged(float offset)
    {
        Material.SetFloat(glowOffset, offset);
        onValueChanged?.Invoke();
    }

    private void GlowColorChanged(Color color)
    {
        Material.SetColor(glowColor, color);
        onValueChanged?.Invoke();
    }

    internal void SetTargetMaterial(Material material)
    {
        // The drawer set is fixed, so unlike the face module there is no visibility toggle or
        // height recompute before the values are read.
        Material = material;
        ReadMaterialBaseDetails();
    }

    private void ReadMaterialBaseDetails()
    {

        Color.SetValue(Material.GetColor(glowColor));
        // Offset is the only glow value given a signed range, -1 to 1; inner, outer and power use
        // 0 to 1.
        Offset.SetValue(Material.GetFloat(glowOffset), -1, 1);
        Inner.SetValue(Material.GetFloat(glowInner), 0, 1);
        Outer.SetValue(Material.GetFloat(glowOuter), 0, 1);
        Power.SetValue(Material.GetFloat(glowPower), 0, 1);

    }
}



public class SDF_GlowModule
{
    public Color Color;
    public float Offset;
    public float Inner;
    public float Outer;
    public float Power;

}
