/*
 * Base tool that also serves as the move tool. Begin caches the canvas and the starting anchored
 * position. Draging sets the anchored position to that start plus the pointer offset since press,
 * scaled into canvas units, and End does nothing. The resize and rotate tools override these
 * phases.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class CanvasLayerRectangleTools
{
    protected RectMonoBehaviour target;
    protected Vector2 anchorPosOri;
    protected Canvas canvas;

    /// <summary>
    /// The pivot that activated this tool, assigned by CanvasLayerRectangleEditor.SetActivePivot.
    /// </summary>
    public CanvasLayerRectanglePivot current;

    public CanvasLayerRectangleTools(RectMonoBehaviour target)
    {
        VisionRectTransformTool.ResetPivot(target.Rect, Vector2.one * 0.5f);
        this.target = target;
    }

    public virtual void Begin(PointerEventData eventData)
    {
        canvas = target.GetComponentInParent<Canvas>();
        anchorPosOri = target.Rect.anchoredPosition;
    }

    public virtual void Draging(PointerEventData eventData)
    {
        // Measured from the press point each frame, so the position cannot drift from accumulated
        // deltas.
        var distanceOnPanel = eventData.position - eventData.pressPosition;
        distanceOnPanel = VisionHelper.ZoomFromScreenResolution(canvas, distanceOnPanel);
        target.Rect.anchoredPosition = anchorPosOri + distanceOnPanel;
    }

    public virtual void End(PointerEventData eventData) { }
}
