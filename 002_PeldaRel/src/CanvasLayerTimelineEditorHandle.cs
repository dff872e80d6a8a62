/*
 * State machine for the timeline editor's handle GUI. Each CanvasLayerTimelineEditorHandleGUI
 * child forwards its pointer events here, and enter and exit events track which handle the pointer
 * is over. Update picks the active handle each frame and reports its tag to the editor. Pointer
 * down locks that choice until pointer up, so a drag keeps acting on the handle it started on.
 * Drag events reach the editor as BeforeDrag, OnPointerDrag with the offset from the press point,
 * and EndDrag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 动画编辑手柄工具的状态机
/// </summary>
public class CanvasLayerTimelineEditorHandle : RectMonoBehaviour
{
    public bool isDraging
    {
        get; private set;
    }

    public TimelineGraphicTag Handle
    {
        get
        {
            return lastActiveTag;
        }
    }

    /// <summary>
    /// WaitUpdate until the first handle is chosen, and again after HideAllGraphics.
    /// </summary>
    TimelineGraphicTag lastActiveTag = TimelineGraphicTag.WaitUpdate;

    CanvasLayerTimelineEditorHandleGUI lastActive;
    CanvasLayerTimelineEditorHandleGUI activeCurrent;

    bool lockHandle;

    [SerializeField]
    CanvasLayerTimelineEditorHandleGUI A;
    [SerializeField]
    CanvasLayerTimelineEditorHandleGUI B;
    [SerializeField]
    CanvasLayerTimelineEditorHandleGUI C;
    [SerializeField]
    CanvasLayerTimelineEditorHandleGUI D;
    [SerializeField]
    CanvasLayerTimelineEditorHandleGUI aa;
    [SerializeField]
    CanvasLayerTimelineEditorHandleGUI bb;
    [SerializeField]
    CanvasLayerTimelineEditorHandleGUI main;

    //交互透传层
    CanvasLayerTimelineEditor m_Editor;

    CanvasLayerTimelineEditor editor
    {
        get
        {
            // The editor's singleton exists only after its Start runs, so it is looked up on first
            // use.
            if (m_Editor == null)
            {
                m_Editor = CanvasLayerTimelineEditor.GetInstance();
            }
            return m_Editor;
        }
    }
    //主体
    bool bodyCast;
    /// <summary>
    /// 隐藏全部图形
    /// </summary>
    public void HideAllGraphics()
    {
        // Every handle is dimmed rather than hidden; SetVisible(false) lowers alpha to 0.1.
        lastActiveTag = TimelineGraphicTag.WaitUpdate;

        A.SetVisible(false);
        B.SetVisible(false);
        C.SetVisible(false);
        D.SetVisible(false);
        aa.SetVisible(false);
        bb.SetVisible(false);
        main.SetVisible(false);
    }

    protected virtual void Update()
    {
        updateLasetActive();

    }

    [SerializeField]
    float itemHeight = 24;
    /// <summary>
    /// 更新图像
    /// </summary>
    /// <param name="startTime"></param>
    /// <param name="duration"></param>
    /// <param name="entertime"></param>
    /// <param name="exittime"></param>
    public void UpdateGraphic(float startTime, float duration, float entertime, float exittime)
    {
        //update the size

        if (startTime < 0)
        {
            // Negative starts are drawn at 0, matching the clamp the editor applies at EndDrag.
            Debug.LogWarning("Clamp start time");
            startTime = 0;
        }

        //更新位置
        float xMove = (startTime + Player.Offset) * Player.Time2Pixel;
        // Uses the same time-to-pixel formula as the clip's setDirty, so the handle lines up over
        // the clip.
        Vector2 pos = this.Rect.anchoredPosition;
        pos.x = xMove;
        this.Rect.anchoredPosition = pos;

        A.Rect.anchoredPosition = new Vector2(0, 0);
        // B and C are offset by the enter and exit lengths, and aa and bb are sized to them. With
        // Time2Pixel 100 and an enter length of 0.5, B sits at x 50 and aa is 50 pixels wide.
        B.Rect.anchoredPosition = Vector2.right * entertime * Player.Time2Pixel;
        C.Rect.anchoredPosition = Vector2.left * exittime * Player.Time2Pixel;
        D.Rect.anchoredPosition = Vector2.zero;

        aa.Rect.sizeDelta = new Vector2(entertime * Player.Time2Pixel, itemHeight);
        bb.Rect.sizeDelta = new Vector2(exittime * Player.Time2Pixel, itemHeight);

        this.Rect.sizeDelta = new Vector2(duration * Player.Time2Pixel, itemHeight);
    }

    private void updateGUIProperties()
    {
        switch (lastActiveTag)
        {
            case TimelineGraphicTag.None:
                break;
            case TimelineGraphicTag.AAA:
                break;
            case TimelineGraphicTag.BBB:
                break;
            case TimelineGraphicTag.CCC:
                break;
            case TimelineGraphicTag.DDD:
                break;
            case TimelineGraphicTag.aaa:
                break;
            case TimelineGraphicTag.bbb:
                break;
            case TimelineGraphicTag.Body:
                break;
            default:
                break;
        }
    }

    private void makePointerRecord()
    {
        // Set before BeforeDrag snapshots the clip and cleared only after EndDrag commits, so
        // hover changes are ignored for the whole drag.
        isDraging = true;
        editor.BeforeDrag();
    }

    private void makeEditorRecord()
    {
        editor.EndDrag();
        isDraging = false;
    }

    /// <summary>
    /// 处理拖动的长度变化
    /// </summary>
    /// <param name="change"></param>
    private void OutChanges(Vector2 change)
    {
        editor.OnPointerDrag(change, lastActiveTag);
    }

    internal void OnBeginDrag(CanvasLayerTimelineEditorHandleGUI item, PointerEventData eventData)
    {
        checkGUIChange(item);
        makePointerRecord();
    }

    internal void OnDrag(CanvasLayerTimelineEditorHandleGUI item, PointerEventData eventData)
    {
        checkGUIChange(item);
        updateGUIProperties();
        // Offset from where the pointer was pressed, not from the previous event.
        Vector2 change = eventData.position - eventData.pressPosition;
        OutChanges(change);
    }

    internal void OnEndDrag(CanvasLayerTimelineEditorHandleGUI item, PointerEventData eventData)
    {
        checkGUIChange(item);
        makeEditorRecord();
    }

    internal void OnPointerClick(CanvasLayerTimelineEditorHandleGUI item, PointerEventData eventData)
    {
        checkGUIChange(item);
    }

    internal void OnPointerUp(CanvasLayerTimelineEditorHandleGUI item, PointerEventData eventData)
    {
        checkGUIChange(item);
        unlockLastActive();

    }

    internal void OnPointerDown(CanvasLayerTimelineEditorHandleGUI item, PointerEventData eventData)
    {

        checkGUIChange(item);
        lockLastActive();
    }

    internal void OnPointerEnter(CanvasLayerTimelineEditorHandleGUI item, PointerEventData eventData)
    {
        AddEnter(item);

        checkGUIChange(item);
    }

    internal void OnPointerExit(CanvasLayerTimelineEditorHandleGUI item, PointerEventData eventData)
    {
        RemoveEnter(item);
        checkGUIChange(item);
    }

    /// <summary>
    /// 进入一个控制节点
    /// </summary>
    /// <param name="item"></param>
    private void AddEnter(CanvasLayerTimelineEditorHandleGUI item)
    {
        //修复遍历的顺序
        if (item.pointerTag == TimelineGraphicTag.Body)
        {
            // Body is tracked as a flag instead of activeCurrent, so a handle overlapping the body
            // wins no matter which enter event arrives first.
            bodyCast = true;
            return;
        }

        activeCurrent = item;
    }

    private void RemoveEnter(CanvasLayerTimelineEditorHandleGUI item)
    {
        if (item.pointerTag == TimelineGraphicTag.Body)
        {
            bodyCast = false;
            return;
        }

        // Clears only if this item is still the current one, so a late exit from an old handle
        // does not drop a newer one.
        if (activeCurrent == item)
        {
            activeCurrent = null;
        }
    }

    private void lockLastActive()
    {
        lockHandle = true;
    }

    private void unlockLastActive()
    {
        lockHandle = false;
    }

    /// <summary>
    /// 真实的进入一个节点
    /// </summary>
    /// <returns></returns>
    private CanvasLayerTimelineEditorHandleGUI GetTrueActive()
    {
        // A specific handle takes priority over the body; the result is null when the pointer is
        // over neither.
        if (activeCurrent)
        {
            return activeCurrent;
        }

        if (bodyCast) return main;

        return null;
    }

    private void checkGUIChange(CanvasLayerTimelineEditorHandleGUI item)
    {

    }

    /// <summary>
    /// 进入新的状态
    /// </summary>
    private void updateLasetActive()
    {
        // Locked between pointer down and pointer up, so the tag passed to OnPointerDrag stays
        // that of the pressed handle.
        if (lockHandle)
        {
            return;
        }



        var act = GetTrueActive();

        // Acts only on a change: the previous handle is dimmed, then the new one is highlighted
        // and its tag reported.
        if (act != lastActive)
        {
            onLeave(lastActive);
            OnEnter(act);
        }
    }

    /// <summary>
    /// 进入一个新的节点，操作内容
    /// </summary>
    /// <param name="item"></param>
    private void OnEnter(CanvasLayerTimelineEditorHandleGUI item)
    {
        lastActive = item;
        if (lastActive)
        {
            lastActiveTag = item.pointerTag;
        }
        else
        {
            // With no handle under the pointer the tag becomes None, which OnPointerDrag treats as
            // no change.
            lastActiveTag = TimelineGraphicTag.None;
        }

        //进入该节点，显示该节点

        if (lastActive)
            lastActive.SetVisible(true);

        editor.GUITagChanged();
    }

    private void onLeave(CanvasLayerTimelineEditorHandleGUI item)
    {
        if (lastActive)
            lastActive.SetVisible(false);
    }
}
