/*
 * Text element bound to a timeline TextClip. SetText stores the clip, copies the clip's rect data
 * into Rect and syncs the position, with a refresh before and after. GetClip works the other way:
 * it writes the current Rect and style back into the clip before returning it. Subclasses override
 * Refresh, GetTextStyleObject and OnSaveTextBaseData to supply the actual text handling.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.Properties.Core;
using PeldaRel.Timelines;

#nullable enable
/// <summary>
/// 文字组件, 这个组件最初是TextMeshPro用的基础性组件, 因为文字显示实在太基础了, 所以做了一部分针对优化工作
/// </summary>
public class VisionTextBehaviour : VisionGraphicBehaviour
{
    /// <summary>
    /// 文本轨道吧....(必须在时间线触发画布的Active之后, 才会执行)
    /// </summary>
    internal TimelineCanvasText? timeline;

    /// <summary>
    /// 独立的文本片段数据
    /// </summary>
    public new TextClip Data => (referenceClip as TextClip)!;

    public VisionTextData TextData
    {
        get
        {
            // With no clip referenced, UpdateSaveData runs first; Data then casts referenceClip to
            // TextClip.
            if (referenceClip == null)
            {
                UpdateSaveData();
            }

            return Data.ExtraData;
        }
    }

    protected override void Start()
    {
        // With no Graphic of its own, child graphics stop taking raycasts and a fully transparent
        // Image is used as the single hit target.
        if (!GetComponent<Graphic>())
        {
            var tmpc = GetComponentsInChildren<Graphic>();//迭代所有的子节点 树节点暂时全部关掉射线检测
            foreach (var graphic in tmpc)
            {
                graphic.raycastTarget = false;
            }

            var c = this.RawComponent<Image>();
            // Alpha 0 keeps the image invisible while raycastTarget still lets it receive pointer
            // events.
            c.color = new Color(1, 1, 1, 0f);
            c.raycastTarget = true;
        }
    }

    internal void SetText(TextClip dat)
    {
        SetClip(dat);
        onSetNewReferenceClip();
    }

    /// <summary>
    /// timeline must be assigned before this is called.
    /// </summary>
    protected override IProperty[] GetItemProperties() => timeline!.GetClipProperties();

    /// <summary>
    /// 当订阅了新的时间线轨道片段
    /// </summary>
    protected virtual void onSetNewReferenceClip()
    {
        // Refresh runs before the rect is applied and again after the position sync, so the view
        // matches the new clip.
        Refresh();
        Data.data.AsignTo(Rect);
        SyncPositionDataFromClip();
        Refresh();
    }

    /// <summary>
    /// 刷新, 当外部修改了textbase的数据的时候, 外部会调用这个刷新. 如果订阅了外部元素改变的, 也会调用该方法以刷新
    /// </summary>
    protected virtual void Refresh()
    {

    }

    protected virtual string GetTextStyleObject() => Data.ExtraData.Style;

    //因为我们脚本直接操作rect的, 需要从rect里面获取, 以及外部从脚本的逻辑里面经过animator设置了数据, 也需要从脚本里面转换下拿出来
    internal TextClip GetClip()
    {
        // The rect is copied into the clip first, then the style, then the text data, so the clip
        // comes back fully current.
        Data.data.AsignWith(Rect);
        Data.ExtraData.Style = GetTextStyleObject();
        OnSaveTextBaseData();
        return Data;
    }

    public override void UpdateSaveData()
    {
        // Text data is saved before the base class saves its own data.
        OnSaveTextBaseData();
        base.UpdateSaveData();
    }

    /// <summary>
    /// 将文本的一些基础数据：文字、文字样式储存到片段里面
    /// </summary>
    protected virtual void OnSaveTextBaseData()
    {
        EvravelDebug.NotImplementedException();
    }


}
