/*
 * The parent canvas is looked up once in Start and reused for every drag event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 拖动时按指针的移动量移动自身的 anchoredPosition (换算到所在画布的缩放), 移动后调用 OnMouseDrag
/// </summary>
public class DragMoveGraphicAnchorPosition : RectMonoBehaviour, IDragHandler
{
    private Canvas canvas;

    protected override void Start()
    {
        base.Start();
        canvas = GetComponentInParent<Canvas>();
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        // The screen delta divided by scaleFactor gives canvas units; for example, delta (10, 0)
        // at scale 2 moves 5 units. Without a parent canvas the scale is 1.
        float scale = canvas ? canvas.scaleFactor : 1f;
        Rect.anchoredPosition += eventData.delta / scale;
        OnMouseDrag(eventData);
    }

    protected virtual void OnMouseDrag(PointerEventData eventData)
    {
    }
}
