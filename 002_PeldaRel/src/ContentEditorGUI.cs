/*
 * Acts as the draggable overlay laid over the selected clip. On pointer down it records the
 * pointer position, anchored position, size and the hovered handle. Each drag event measures the
 * pointer offset from that record and moves the whole overlay, its left edge or its right edge.
 * Every proposed edge goes through ContentEditor.TestHit so it stops at neighbouring clips. The
 * size and position events then let ContentEditor copy the result back. A short click on the
 * center handle starts single/double click detection.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using ContentEditorGUIHandle = ContentEditorGUIHandles.ContentEditorGUIHandle;

public class ContentEditorGUI : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler 
{
    [SerializeField]
    private GameObject handleL;
    [SerializeField]
    private GameObject handleR;

    /// <summary>
    /// The handle under the pointer right now, read from the static hover tracker. DownState is the
    /// handle captured at pointer down, and it is what drives the drag.
    /// </summary>
    public ContentEditorGUIHandles.ContentEditorGUIHandle flag
    {
        get { return ContentEditorGUIHandles.Flag; }
    }
    public ContentEditorGUIHandles.ContentEditorGUIHandle DownState
    {
        get { return downState; }
    }

    AABB.Object Object;

    public UnityEvent<Vector2> OnSizeChanged;
    public UnityEvent<Vector2> OnPositionChanged;

    private RectTransform m_Rect;
    public RectTransform Rect
    {
        get
        {
            if (!m_Rect)
            {
                m_Rect = transform as RectTransform;
            }
            return m_Rect;
        }
    }

    private bool isDown;
    private bool hasDrag;
    private ContentEditorGUIHandles.ContentEditorGUIHandle downState;
    /// <summary>
    /// Recorded in OnPointerDown. All drag maths is relative to these values, so offsets do not
    /// build up across drag events.
    /// </summary>
    private Vector2 downPosition;
    private PointerEventData.InputButton downButton;
    private Vector2 downAnchor;
    private Vector2 downSize;

    public bool isDraging
    {
        get
        {
            return hasDrag;
        }
    }
    public float Width
    {
        get { return Rect.rect.size.x; }
    }
    public float BeginPosition
    {
        get { return Rect.anchoredPosition.x; }
    }
    public float EndPosition
    {
        get { return BeginPosition + Width; }
    }

    /// <summary>
    /// Listeners that ContentEditor.Start adds attach to these instances. UnityVe2Event is a
    /// concrete subclass of UnityEvent&lt;Vector2&gt;.
    /// </summary>
    private ContentEditorGUI()
    {
        OnSizeChanged = new UnityVe2Event();
        OnPositionChanged = new UnityVe2Event();
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// The right edge target is start + downSize.x + dx. On a hit, the width becomes the hit x
    /// minus start, then it is floored at 5. Example: start 100, down width 50 and dx 30, with a
    /// neighbour stopping the edge at 160, gives a width of 60.
    /// </summary>
    private void ResizeRight(PointerEventData eventData)
    {
       Vector2 direction = GetChanges(eventData);

       var sizeDelta = Vector2.right * direction.x + downSize;
       float position;
       if (ContentEditor.TestHit(Rect.anchoredPosition.x + downSize.x, Rect.anchoredPosition.x + sizeDelta.x, out position))
       {
           sizeDelta.x = position - Rect.anchoredPosition.x;
       }
       var Min = 5;
       if (sizeDelta.x < Min)
       {
           sizeDelta.x = Min;
       }
       Rect.sizeDelta = sizeDelta;
       OnSizeChanged?.Invoke(Rect.sizeDelta);
    }

    /// <summary>
    /// Moving left tests the left edge and moving right tests the right edge (start + width). On a
    /// hit, the anchor is shifted so the tested edge lands on the hit. The result is then kept at
    /// or after time zero.
    /// </summary>
    private void DragMove(PointerEventData eventData)
    {
        var direction = GetChanges(eventData);
        var newAnchor = downAnchor + Vector2.right * direction.x;
        float position;
        if (direction.x < 0 && ContentEditor.TestHit(downAnchor.x, newAnchor.x, out position))
        {
            newAnchor.x = position;
        }
        float rposition;
        if (direction.x > 0 && ContentEditor.TestHit(downAnchor.x + downSize.x, newAnchor.x + downSize.x, out rposition))
        {
            newAnchor.x = rposition - downSize.x;
        }
        newAnchor = ClampAnchorP(newAnchor);
        Rect.anchoredPosition = newAnchor;
        OnPositionChanged?.Invoke(Rect.anchoredPosition);
    }

    /// <summary>
    /// Converts x to time minus Offset, clamps it below at 0 and converts back. Any x before time
    /// zero ends up at Offset * Time2Pixel.
    /// </summary>
    private static Vector2 ClampAnchorP(Vector2 newanchor)
    {
        var time = newanchor.x *  Player.Pixel2Time;
        time -= Player.Offset;
        time = Mathf.Clamp(time, 0, float.PositiveInfinity);
        
        newanchor.x = (time + Player.Offset) * Player.Time2Pixel;
        return newanchor;
    }

    /// <summary>
    /// dx is capped at downSize.x - 5, so the right edge stays fixed and the width cannot drop
    /// below 5. On a hit, the anchor snaps to it and the width is recomputed, again floored at 5.
    /// Example: down anchor 100, width 50 and dx 60 is capped to 45, giving anchor 145 and width 5.
    /// </summary>
    private void ResizeLeft(PointerEventData eventData)
    {
        var Min = 5;
        Vector2 direction = GetChanges(eventData);
        if (direction.x > downSize.x - Min)
        {
            direction.x =downSize.x - Min;
        }
        var anchorDelta = downAnchor + Vector2.right * direction.x;
        var sizeDelta = downSize + Vector2.left * direction.x;

        float position;
        if (ContentEditor.TestHit(downAnchor.x, anchorDelta.x, out position))
        {
            anchorDelta.x = position;
            var offset = anchorDelta.x - downAnchor.x;
            sizeDelta = downSize + Vector2.left * offset;
            if (sizeDelta.x < Min)
            {
                sizeDelta.x = Min;
                offset = downSize.x - Min;
                anchorDelta.x = downAnchor.x + offset;
            }
        }
        Rect.anchoredPosition = anchorDelta;
        Rect.sizeDelta = sizeDelta;
        OnSizeChanged?.Invoke(Rect.sizeDelta);
        OnPositionChanged?.Invoke(Rect.anchoredPosition);
    }

    /// <summary>
    /// Screen-space pointer movement since pointer down, converted into overlay units by
    /// Player.ScreenPixelScale.
    /// </summary>
    private Vector2 GetChanges(PointerEventData eventData)
    {
        return (eventData.position - downPosition) * Player.ScreenPixelScale;
    }

    private void onDoubleClick()
    {
        ContentEditor.OnEditorGuiDoubleClick();
    }

    private void onSingleClick()
    {
        ContentEditor.OnEditorGuiClick();
    }

    /// <summary>
    /// Only center-handle clicks count. A second click within 0.1 s is a double click and resets
    /// the timer. Otherwise the timer is armed and the coroutine decides whether a single click
    /// occurred.
    /// </summary>
    private void OnClick()
    {
        if(flag != ContentEditorGUIHandle.Center) { return; }

        if (doubleClickCheckTime > Time.time)
        {
            onDoubleClick();
            doubleClickCheckTime = 0;
        }
        else
        {
            doubleClickCheckTime = Time.time + 0.1f;
            CoroutineProcessor.Begin(singleClickCheck(), "");
        }
    }

    /// <summary>
    /// Checks at the end of each frame for up to 0.1 s. A timer that has expired and is still
    /// non-zero means no second click came, so a single click fires. A zero timer means a double
    /// click already used it.
    /// </summary>
    private IEnumerator singleClickCheck()
    {
        var exittime = Time.time + 0.1f;
        while (exittime > Time.time)
        {
            yield return new WaitForEndOfFrame();
            if (doubleClickCheckTime < Time.time && doubleClickCheckTime > 0)
            {
                onSingleClick();
                doubleClickCheckTime = 0;
                yield break;
            }

            if(doubleClickCheckTime == 0)
            {
                yield break;
            }
        }
    }

    internal void DragMove()
    {
        SetDownState(ContentEditorGUIHandle.Center);
    }

    internal void SetDownState(ContentEditorGUIHandles.ContentEditorGUIHandle handle)
    {
        downState = handle;
    }

    float pointerDownCheck;
    private float doubleClickCheckTime;
    public void OnDrag(PointerEventData eventData)
    {
        if (Object == null)
        {
            Object = new AABB.Object(0, 0);
        }
        Object.start = Rect.anchoredPosition.x;
        Object.length = Rect.rect.width;

        hasDrag = true;
        EvravelDebug.LogError("{name} + is Draging.");
        switch (downState)
        {
            case ContentEditorGUIHandles.ContentEditorGUIHandle.Left:
                ResizeLeft(eventData);
                break;
            case ContentEditorGUIHandles.ContentEditorGUIHandle.Center:
                DragMove(eventData);
                break;
            case ContentEditorGUIHandles.ContentEditorGUIHandle.Right:
                ResizeRight(eventData);
                break;
            case ContentEditorGUIHandles.ContentEditorGUIHandle.None:

                break;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isDown = true;
        SetDownState(flag);
        downPosition = eventData.position;
        downButton = eventData.button;
        downAnchor = Rect.anchoredPosition;
        downSize = Rect.sizeDelta;
        // Sets the latest time a release can still count as a click in OnPointerUp.
        pointerDownCheck = Time.time + UserInputUtility.ClickTimeSpan;
    }
    /// <summary>
    /// SETCLICK RESULT
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
        // A click needs the left button, no drag, and a release before pointerDownCheck.
        if (eventData.button == PointerEventData.InputButton.Left && !eventData.dragging && pointerDownCheck > Time.time)
        {
            OnClick();
        }
    }

    /// <summary>
    /// true hides both edge handles, leaving only the center move.
    /// </summary>
    internal void SetStateMoveOnly(bool state = true)
    {
        handleL?.SetActive(!state);
        handleR?.SetActive(!state);
    }

    /// <summary>
    /// Reads and resets the flag: returns true once after a drag and false until the next drag.
    /// </summary>
    internal bool ShouldClearDirty()
    {
        if (hasDrag)
        {
            hasDrag = false;
            return true;
        }
        return false;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        EvravelDebug.LogError("Begin Drag items");
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        EvravelDebug.LogError("End Drag items");
    }
        

    private class UnityVe2Event : UnityEvent<Vector2>
    { }
}
