/*
 * A UI Graphic that gets its look from a shader material instead of its own mesh colors. Start
 * loads the "TimelineMarker" shader through ResMgr and builds a material from it; if that fails it
 * logs an error. Redraw pushes the rect width, mark width, offset, line count and colors into the
 * material. SetCount and SetOffset change one value and push everything again, so later rect
 * resizes only reach the shader on the next setter call.
 */
using UnityEngine;
using UnityEngine.UI;

using PeldaRel;
public class DividingRule : Graphic
{
    [SerializeField] private float  count  = 1;
    [SerializeField] private float  width  = 1;
    [SerializeField] private float  offset = 0;
    /// <summary>
    /// The default fill is white with zero alpha, so nothing is filled unless this is changed.
    /// </summary>
    [SerializeField] private Color  m_FillColor   = new Color(1, 1, 1, 0);
    /// <summary>
    /// Redraw writes properties only when the loaded shader's name equals this string.
    /// </summary>
    const string shaderName="Custom/TimelineMarker";

    protected override void Start()
    {
        if (TestMaterial())
        {
            Redraw();
        }
        else
        {
            EvravelDebug.LogError("无法实例化时间轴标尺");
        }
    }

    private bool TestMaterial()
    {
        var shader = ResMgr.Load<Shader>("TimelineMarker");
        if (shader == null)
        {
            return false;
        }
        // Assigns the new material to the Graphic's material property and reports whether it
        // exists.
        return (material = new Material(shader)) != null;
    }

    private void Redraw()
    {
        if (!material)
        {
            return;
        }
        // The null-conditional keeps a material with no shader from throwing; the name comparison
        // then fails and nothing is set.
        if (string.Equals(shaderName, material.shader?.name))
        {
            // Rect width in local units at the time of this call.
            var pixel = rectTransform.rect.width;
            //依据di尺寸的不同，保证线条的比例是一致的。
            material.SetFloat("_ImagePixel", pixel);
            material.SetFloat("_MarkWidth", width);
            material.SetFloat("_OffsetX", offset);
            material.SetFloat("_lineCount", count);
            material.SetColor("_Color", color);
            material.SetColor("_Fill", m_FillColor);
        }
    }

    internal void SetCount(float time)
    {
        count = time;
        Redraw();
    }

    internal void SetOffset(float offset)
    {
        this.offset = offset;
        Redraw();
    }
}
