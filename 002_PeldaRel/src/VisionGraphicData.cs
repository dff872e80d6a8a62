/*
 * Copies a RectTransform's layout into plain fields and back again. AsignWith, the rect
 * constructor and CreateFrom read from a rect, and AsignTo writes the saved values onto one. Only
 * the z rotation is kept.
 */
using UnityEngine;

public sealed class VisionGraphicData
{
    public UnityEngine.Vector2 Position;
    public float               Angle;
    public string              Name;
    /// <summary>
    /// By default the size is 100 by 100, with the pivot and anchors centred.
    /// </summary>
    public UnityEngine.Vector2 Size      = new(100, 100);
    public UnityEngine.Vector2 Pivot     = new(0.5f, 0.5f);
    public UnityEngine.Vector2 AnchorMax = new(0.5f, 0.5f);
    public UnityEngine.Vector2 AnchorMin = new(0.5f, 0.5f);
    public UnityEngine.Vector2 OffsetMax = new(0.5f, 0.5f);
    public UnityEngine.Vector2 OffsetMin = new(0.5f, 0.5f);

    public VisionGraphicData() { }

    public VisionGraphicData(RectTransform rect) { this.AsignWith(rect); }

    public void AsignWith(RectTransform rect) {
        this.Pivot                     = rect.pivot;
        this.Angle                     = rect.localEulerAngles.z;
        this.Position       = rect.anchoredPosition;
        this.Size           = rect.sizeDelta;
        this.AnchorMax      = rect.anchorMax;
        this.AnchorMin      = rect.anchorMin;
        this.OffsetMax      = rect.offsetMax;
        this.OffsetMin      = rect.offsetMin;
    }

    public void AsignTo(RectTransform rect) {
        rect.pivot                     = this.Pivot;
        // X and y rotation are reset to 0, since only z was saved.
        rect.localEulerAngles          = new Vector3(0, 0, this.Angle);
        rect.anchorMax                 = this.AnchorMax;
        rect.anchorMin                 = this.AnchorMin;
        rect.offsetMax                 = this.OffsetMax;
        rect.offsetMin                 = this.OffsetMin;
        // Size and position are set after the anchors and offsets, so their saved values win over
        // any change the offset setters made to them.
        rect.sizeDelta                 = this.Size;
        rect.anchoredPosition = this.Position;
    }

    internal static VisionGraphicData CreateFrom(RectTransform rect)
    {
        VisionGraphicData visionGraphicData = new VisionGraphicData();
        visionGraphicData.AsignWith(rect);
        return visionGraphicData;
    }
}
