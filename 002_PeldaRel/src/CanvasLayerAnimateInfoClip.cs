/*
 * Draws one pair of animations as a block on the timeline: the left block spans the enter
 * animation and the right block the exit animation, each sized from Duration times
 * Player.Time2Pixel. SetBegin must run before SetExit, because SetExit reads StartAnim to size and
 * place the whole clip. GetStartEnd converts the placed rectangle back to times. Hover events go
 * to the static timeline editor.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CanvasLayerAnimateInfoClip : RectMonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private CanvasLayerAnimateInfoClipBlock left;
    [SerializeField]
    private CanvasLayerAnimateInfoClipBlock right;

    public UnityEvent onValueChanged = new UnityEvent();

    [SerializeField]
    private RectTransform body;

    public ICanvasAnimate ExitAnim
    {
        get;
        private set;
    }

    public ICanvasAnimate StartAnim
    {
        get;
        private set;
    }

    protected override void Start()
    {


        left.SetText("无");
        right.SetText("无");

        left.onClicked.AddListener(ChangeAnimateEnter);
        right.onClicked.AddListener(ChangeAnimateExit);
    }

    private void ChangeAnimateExit()
    {
    }

    private void ChangeAnimateEnter()
    {
    }

    internal void SetBegin(ICanvasAnimate anim2)
    {
        float newendLength = Player.Time2Pixel * anim2.Duration;
        left.SetLength(newendLength);
        left.SetText(anim2.DisplayName);
        this.StartAnim = anim2;
    }

    internal void SetExit(ICanvasAnimate anim)
    {
        float newendLength = Player.Time2Pixel * anim.Duration;
        right.SetLength(newendLength);
        right.SetText(anim.DisplayName);
        this.ExitAnim = anim;

        // The span runs from the enter animation's start to the exit animation's end. With
        // Time2Pixel 100, Offset 0, start 1 and end 3, the clip is 200 pixels wide at x 100.
        float start = StartAnim.StartTime;
        float end = ExitAnim.StartTime + ExitAnim.Duration;
        setDirty(start, end);
    }

    //修改的时候使用这个函数
    internal void RefershImmediately()
    {
        // Re-reads both animations after their times were edited, in the order SetExit needs.
        SetBegin(StartAnim);
        SetExit(ExitAnim);
    }

    internal void UpdateAnimateInfoImmediately()
    {
        onValueChanged.Invoke();
    }

    private void setDirty(float start, float end)
    {
        float duration = end - start;
        float width = Player.Time2Pixel * duration;
        Vector2 size = Rect.sizeDelta;
        size.x = width;


        Rect.sizeDelta = size;

        //anchor is (0,0.5)
        float posX = (Player.Offset + start) * Player.Time2Pixel;

        Rect.anchoredPosition = new Vector2(posX, 0);
        // The body is inset by the two block widths, so it covers only the time between enter and
        // exit.
        body.offsetMax = new Vector2(-right.GetLength(),0);
        body.offsetMin = new Vector2(left.GetLength(),0);
    }

    public float[] GetABLength()
    {
        return new float[] { left.GetLength() * Player.Pixel2Time, right.GetLength() * Player.Pixel2Time };
    }
    public float[] GetStartEnd()
    {
        // Inverse of setDirty: the earlier example gives back start 1 and end 3.
        float start = Rect.anchoredPosition.x * Player.Pixel2Time - Player.Offset;
        float end = Rect.rect.size.x * Player.Pixel2Time + start;

        return new float[] { start, end };
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        CanvasLayerTimelineEditor.PointerExit(this);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        CanvasLayerTimelineEditor.PointerEnter(this);
    }
}
