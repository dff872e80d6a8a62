/*
 * Grab point on the selection frame. In Start it registers with its parent CanvasLayerRectangle,
 * and it forwards every UGUI pointer and drag event there with itself attached, so the parent
 * knows which handle is in use. Handle decides which tool the editor activates, and RepresentPivot
 * is read by the resize tool.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CanvasLayerRectanglePivot : RectMonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Must be assigned in the inspector; Start and every event dereference it.
    /// </summary>
    [SerializeField] private CanvasLayerRectangle parent;
    /// <summary>
    /// 该点旋转中心
    /// </summary>
    public EdgeHandleType Handle;
    /// <summary>
    /// 在自己标识的拖拽点处往外延伸
    /// </summary>
    public Vector2 RepresentPivot;

    /// <summary>
    /// Registration happens in Start, which Unity does not call on inactive objects, so a pivot
    /// that is never activated is never found by SetHandle.
    /// </summary>
    protected override void Start()
    {
        parent.Register(this);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        parent.OnBeginDrag(this, eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        parent.OnDrag(this, eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        parent.OnEndDrag(this, eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        parent.OnPointerDown(this, eventData);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        parent.OnPointerEnter(this, eventData);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        parent.OnPointerExit(this, eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        parent.OnPointerUp(this, eventData);
    }
}
