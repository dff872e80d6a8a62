using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base of the SDF material panels (face, outline, shadow, glow). A panel edits Material through its
/// field drawers, raises onValueChanged after each write, and RectSizeChanged when its height changes.
/// </summary>
public abstract class MaterialSDF_Module : RectMonoBehaviour
{
    protected Material Material;

    public UnityEvent onValueChanged = new UnityEvent();

    public UnityFloatEvent RectSizeChanged = new UnityFloatEvent();

    /// <summary>
    /// Height of the panel without its fields, taken from the layout at Start.
    /// </summary>
    private float headerHeight;

    public int Height => (int)Rect.rect.size.y;

    /// <summary>
    /// The fields shown, in display order.
    /// </summary>
    protected abstract HiePropertyDrawer_MAT_MODULE_FIELD[] GetFields();

    protected override void Start()
    {
        base.Start();
        headerHeight = Rect.rect.size.y - SumFieldHeights();
    }

    /// <summary>
    /// The panel height becomes the header plus the fields that GetFields returns now.
    /// </summary>
    protected void ReComputeItemHeight()
    {
        Vector2 size = Rect.sizeDelta;
        size.y = headerHeight + SumFieldHeights();
        Rect.sizeDelta = size;
        RectSizeChanged?.Invoke(size.y);
    }

    private float SumFieldHeights()
    {
        float sum = 0;
        foreach (var field in GetFields())
        {
            if (field && field.gameObject.activeSelf)
            {
                sum += field.Height;
            }
        }
        return sum;
    }
}
