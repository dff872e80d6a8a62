/*
 * Singleton overlay for editing the clip under the pointer. Hovering a CanvasLayerAnimateInfoClip
 * shows the handle GUI over it, and a drag on a handle reshapes a snapshot of the clip's times.
 * When the drag ends, those times are written back into the clip's enter and exit animations. The
 * call order is BeforeDrag, then OnPointerDrag for each move, then EndDrag. The static
 * PointerEnter and PointerExit rely on Start having set the singleton.
 */
using UnityEngine;

/// <summary>
/// 
///用来调节一个动画的状况
/// </summary>
public sealed class CanvasLayerTimelineEditor : RectMonoBehaviour, IPlayableObject
{
    private static CanvasLayerTimelineEditor singleton;

    //手柄
    [SerializeField]
    private CanvasLayerTimelineEditorHandle gui;

    private CanvasLayerAnimateInfoClip activeHoverClip;


    //用于记录动画对象的包围盒
    private Vector3 globalPosition;
    //动画开始时间
    private float beginTime;
    //整体时间长度，不包括enter，exit
    private float duration;

    //进入和退出段落的长度
    private float l1, l2;

    private float last_beginTime;
    private float last_duration;

    private float last_l1, last_l2;

    protected override void Start()
    {
        Player.RegisterObject(this);
        singleton = this;
        Hide();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 手柄wait
    /// </summary>
    /// <param name="time"></param>
    public void Seek(float time)
    {
        var clip = activeHoverClip;
        if (clip == null)
        {
            return;
        }

        // Places the handle GUI 12 units above the clip and sizes it from the enter start through
        // the exit end, so duration here includes both enter and exit.
        globalPosition = clip.transform.position;
        gui.transform.position = globalPosition + Vector3.up * 12;

        float start = clip.StartAnim.StartTime;
        float enterTime = clip.StartAnim.Duration;
        float exitTime = clip.ExitAnim.Duration;

        float duration = clip.ExitAnim.StartTime + exitTime - start;

        gui.UpdateGraphic(start, duration, enterTime, exitTime);
        // HideAllGraphics also resets the handle tag to WaitUpdate.
        gui.HideAllGraphics();

    }

    public void Prepare()
    {

    }

    public void QuitPlay()
    {

    }

    /// <summary>
    /// 即监听了静态对象
    /// </summary>
    internal void BeforeDrag()
    {
        var clip = activeHoverClip;

        // Snapshot taken at drag start. Every drag event recomputes from it, because the change
        // passed in is measured from the press position, not from the previous event.
        beginTime = clip.StartAnim.StartTime;

        //分别是进入动画时间和退出动画时间
        l1 = clip.StartAnim.Duration;
        l2 = clip.ExitAnim.Duration;

        float end = clip.ExitAnim.StartTime + l2;

        duration = end - beginTime;
    }

    internal void GUITagChanged()
    {
        //变化到了等待更新则恢复
        if (gui.Handle == TimelineGraphicTag.WaitUpdate)
        {
            // Clearing the hover makes Seek return early and onHoverStateChange hide the editor.
            activeHoverClip = null;
            Seek(Player.Time.time);
            onHoverStateChange();
        }
    }

    // hand1 ------------------ hand2
    //动画赋值为当前的时间,拖动的实体和节点
    internal void OnPointerDrag(Vector2 change, TimelineGraphicTag handle)
    {
        float _beginTime = beginTime;
        float _duration = duration;
        float _l1 = l1;
        float _l2 = l2;

        //x移动的程度
        float delta = change.x * Player.Pixel2Time;

        // The left-edge cases clamp delta so the start stops at 0. With beginTime 1 and a drag
        // worth -3 seconds, delta becomes -1, giving start 0 and one more second of duration, plus
        // one more of enter length for AAA. CCC subtracts delta, so dragging it left lengthens the
        // exit part. DDD and bbb move the right edge, and Body shifts the start only.
        switch (handle)
        {
            case TimelineGraphicTag.AAA:
                delta = Mathf.Max(delta, -_beginTime);
                _beginTime += delta;
                _l1 -= delta;
                _duration -= delta;
                break;
            case TimelineGraphicTag.BBB:
                _l1 += delta;
                break;
            case TimelineGraphicTag.CCC:
                _l2 -= delta;
                break;
            case TimelineGraphicTag.DDD:
                _l2 += delta;
                _duration += delta;
                break;
            case TimelineGraphicTag.aaa:
                delta = Mathf.Max(delta, -_beginTime);
                _beginTime += delta;
                _duration -= delta;
                break;
            case TimelineGraphicTag.bbb:
                _duration += delta;
                break;
            case TimelineGraphicTag.Body:
                _beginTime += delta;
                break;
            case TimelineGraphicTag.None:
            default:
                break;
        }

        // Stored for EndDrag, which commits only these last values.
        last_beginTime = _beginTime;
        last_duration = _duration;
        last_l1 = _l1;
        last_l2 = _l2;

        gui.UpdateGraphic(_beginTime, _duration, _l1, _l2);
    }

    internal void EndDrag()
    {
        var hoverItem = activeHoverClip;

        // Edge drags are already held at time 0 in OnPointerDrag; a whole-clip move that ends
        // before 0 is shifted to 0 with its lengths kept.
        if (last_beginTime < 0)
        {
            last_beginTime = 0;
            Debug.LogWarning("run clamp");
        }

        if (hoverItem != null)
        {
            // The exit start is placed so the exit animation ends at beginTime plus duration;
            // begin 2, duration 5 and exit 1 put it at 6.
            hoverItem.StartAnim.StartTime = last_beginTime;
            hoverItem.StartAnim.SetDuration(last_l1);
            hoverItem.ExitAnim.SetDuration(last_l2);
            hoverItem.ExitAnim.StartTime = last_duration + last_beginTime - last_l2;

            // Redraws the clip from the edited animations, then raises its onValueChanged.
            hoverItem.RefershImmediately();
            hoverItem.UpdateAnimateInfoImmediately();
        }
    }

    /// <summary>
    /// 在动画剪辑上导航，执行显示过程
    /// </summary>
    private void onHoverStateChange()
    {
        //状态为剪辑上
        if (activeHoverClip != null)
        {
            Show();
        }
        else
        {
            //状态为剪辑下
            Hide();
        }
    }

    /// <summary>
    /// 鼠标状态为剪辑上
    /// </summary>
    /// <param name="clip"></param>
    private void SetPointerHover(CanvasLayerAnimateInfoClip clip)
    {
        // A drag in progress keeps its clip even if the pointer passes over another one.
        if (gui.isDraging)
        {
            return;
        }
        activeHoverClip = clip;
        Seek(Player.Time.time);
        onHoverStateChange();
    }

    private void SetPointerExit(CanvasLayerAnimateInfoClip clip)
    {
    }

    public static void PointerEnter(CanvasLayerAnimateInfoClip clip)
    {
        singleton.SetPointerHover(clip);
    }

    internal static CanvasLayerTimelineEditor GetInstance()
    {
        return singleton;
    }

    public static void PointerExit(CanvasLayerAnimateInfoClip clip)
    {
        singleton.SetPointerExit(clip);
    }


}
