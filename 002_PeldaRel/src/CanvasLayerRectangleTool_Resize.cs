/*
 * Resizes the frame by moving its pivot to the side opposite the dragged handle, so only the
 * dragged edges move. On End it restores the original pivot.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CanvasLayerRectangleTool_Resize : CanvasLayerRectangleTools
{
    /// <summary>
    /// 开始拉伸时的元素尺寸
    /// </summary>
    private Vector2 baseSize;
    /// <summary>
    /// 开始拉伸时的元素的缺省锚点
    /// </summary>
    private Vector2 recordAnchor;

    public CanvasLayerRectangleTool_Resize(RectMonoBehaviour target) : base(target)
    {
    }

    public override void Begin(PointerEventData eventData)
    {
        canvas = target.GetComponentInParent<Canvas>();
        baseSize = target.Rect.sizeDelta;
        recordAnchor = this.target.Rect.pivot;
        // Example: a corner handle with RepresentPivot (1, 1) sets the pivot to (0, 0), keeping
        // the opposite corner fixed.
        VisionRectTransformTool.ResetPivot(target.Rect, Vector2.one - current.RepresentPivot);
    }

    public override void Draging(PointerEventData eventData)
    {
        // The offset is measured from the press point, not the last frame, so the size is always
        // baseSize plus the total drag and nothing accumulates.
        Vector2 distance = eventData.position - eventData.pressPosition;
        distance = VisionHelper.ZoomFromScreenResolution(canvas, distance);

        var anchorSelf = this.target.Rect.pivot;
        // Example: a side handle (1, 0.5) with pivot (0, 0.5) gives (1, 0). Width then changes by
        // the drag projected on the rect's right axis, and the zero y component blocks height
        // changes. There is no lower bound on the result.
        var anchorPivot = current.RepresentPivot - anchorSelf;
        var dragX = Vector2.Dot(distance, target.Rect.right) * (anchorPivot.x > 0 ? 1 : -1);
        var dragY = Vector2.Dot(distance, target.Rect.up) * (anchorPivot.y > 0 ? 1 : -1);
        var finallyRectDrag = new Vector2(dragX, dragY);
        if (anchorPivot.x == 0)
        {
            finallyRectDrag.x = 0;
        }
        if (anchorPivot.y == 0)
        {
            finallyRectDrag.y = 0;
        }
        target.Rect.sizeDelta = baseSize + finallyRectDrag;
    }

    public override void End(PointerEventData eventData)
    {
        VisionRectTransformTool.ResetPivot(target.Rect, recordAnchor);
    }
}
