/*
 * Lets the user drag horizontally to change Player.CaptureMaxLength. The drag start records the
 * length, and each drag event sets the length from that base plus the total pointer offset
 * converted to time. Ending the drag posts a message and calls Touch on the timeline system. A
 * click asks the system to AdjustDuration. Pointer down turns off the drag threshold so dragging
 * starts at once.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using PeldaRel.UI;
using static PeldaRelEditor;
/// <summary>
/// 动画时间节点的调整
/// </summary>
public class TimelineTimeAdjustBlock : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
{
    private int beginLength;

    public void OnBeginDrag(PointerEventData eventData)
    {
        beginLength = Player.CaptureMaxLength;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Uses the offset from the press point, not the per-frame delta, so changes do not
        // accumulate between drag events.
        float screenMovement = (eventData.position - eventData.pressPosition).x;
        // Pixel2Time converts pixels to time units, scaled by 1.5; for example, 100 px with
        // Pixel2Time 2 adds 300.
        float timeMovement   = Editor.TimelineSystem.Pixel2Time * screenMovement * 1.5f;
        // The cast truncates toward zero.
        Player.CaptureMaxLength = (int)(beginLength + timeMovement);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        GlobalCanvas.Message("时间适配已经调整", MessageType.Log);
        Editor.TimelineSystem.Touch();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        bool dragged = eventData.pressPosition != eventData.position;

        Editor.TimelineSystem.AdjustDuration();

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        eventData.useDragThreshold = false;
    }

}
