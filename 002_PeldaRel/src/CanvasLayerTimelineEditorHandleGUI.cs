/*
 * One hoverable, draggable piece of the timeline editor handle. It passes every pointer and drag
 * event, with itself, to the serialized parent, which decides what the event means from
 * pointerTag. SetVisible highlights or dims the piece by alpha only.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CanvasLayerTimelineEditorHandleGUI : RectMonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    CanvasLayerTimelineEditorHandle parent;
    /// <summary>
    /// Defaults to Body; the parent treats Body pieces as a fallback behind any other handle under
    /// the pointer.
    /// </summary>
    public TimelineGraphicTag pointerTag = TimelineGraphicTag.Body;

    Graphic m_Graphic;

    Graphic graphic
    {
        get
        {
            // Cached on first use from the Graphic on the same object.
            if (!m_Graphic)
            {
                m_Graphic = GetComponent<Graphic>();
            }

            return m_Graphic;
        }
    }

    /// <summary>
    /// 鼠标拖动开始
    /// </summary>
    /// <param name="eventData"></param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Begin, drag and end events reach the parent in that order, which drives BeforeDrag,
        // OnPointerDrag and EndDrag on the editor.
        parent.OnBeginDrag(this, eventData);
    }

    /// <summary>
    /// 鼠标拖动中
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {
        parent.OnDrag(this, eventData);
    }

    /// <summary>
    /// 鼠标拖动结束
    /// </summary>
    /// <param name="eventData"></param>
    public void OnEndDrag(PointerEventData eventData)
    {
        parent.OnEndDrag(this, eventData);
    }

    /// <summary>
    /// 鼠标单击
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        parent.OnPointerClick(this, eventData);
    }

    /// <summary>
    /// 鼠标按下
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
        parent.OnPointerDown(this, eventData);
    }

    /// <summary>
    /// 鼠标进入
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        parent.OnPointerEnter(this, eventData);
    }

    /// <summary>
    /// 鼠标Exit
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
        parent.OnPointerExit(this, eventData);
    }

    /// <summary>
    /// 鼠标Up
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerUp(PointerEventData eventData)
    {
        parent.OnPointerUp(this, eventData);
    }

    public void SetVisible(bool visible = true)
    {
       // Only alpha changes, 0.8 when shown and 0.1 when hidden, so a dimmed piece stays faintly
       // on screen.
       var col= graphic.color ;

        if (visible)
        {
            col.a = 0.8f;
        }
        else
        {
            col.a = 0.1f;
        }

        graphic.color = col;
    }
}
