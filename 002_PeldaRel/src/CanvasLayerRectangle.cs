/*
 * On-screen selection frame for 2D canvas elements. Its pivot handles register themselves and
 * forward pointer and drag events here, tagged with the pivot. The parameterless drag overloads
 * use the pivot chosen by SetHandle. All drags go to a CanvasLayerRectangleEditor, which picks a
 * move, resize or rotate tool from the active pivot's handle. UpdateOptions shows or hides the
 * frame, and for a single graphic it lays the frame over that graphic. Sizes and positions are
 * scaled from the edited canvas to this frame's parent.
 */
using UnityEngine.EventSystems;
using PeldaRel;
using static PeldaRelEditor;
using System.Collections.Generic;
using UnityEngine;

public class CanvasLayerRectangle : RectMonoBehaviour
{
    public CanvasEditorModule CanvasLayerEditor => Editor.CanvasModule.CanvasEditor;

    private CanvasLayerRectangleEditor editor;
    [SerializeField] private RectTransform rotateCenter;
    private readonly List<CanvasLayerRectanglePivot> m_Pivots = new List<CanvasLayerRectanglePivot>();
    private CanvasLayerRectanglePivot sprefers;

    /// <summary>
    /// Awake runs before any pivot's Start, so the editor exists before pivots register or forward
    /// events.
    /// </summary>
    protected override void Awake()
    {
        editor = new CanvasLayerRectangleEditor(this);
        editor.SetRotateCenter(rotateCenter);
    }

    internal void Register(CanvasLayerRectanglePivot pivot)
    {
        m_Pivots.Add(pivot);
    }

    /// <summary>
    /// 根据来源信息更新外观
    /// </summary>
    internal void UpdateOptions(VisionGraphicBehaviour[] coms = null)
    {
        // Null or empty hides the frame. With several graphics the frame is shown and its pivot
        // centred, but its size and position are left as they were.
        if (coms == null || coms.Length == 0)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            gameObject.SetActive(true);
            // Example: edited canvas height 1080 and parent height 540 give 0.5. A 200×100 target
            // at (300, 0) then yields a 100×50 frame at (150, 0); only the z rotation is copied.
            var editorDisplaySize = ComputeDownScale();
            VisionRectTransformTool.ResetPivot(Rect, Vector2.one * 0.5f);
            if (coms.Length == 1)
            {
                var target = coms[0].Rect;

                //定位
                Rect.sizeDelta = target.sizeDelta * editorDisplaySize;
                Rect.localEulerAngles = target.localEulerAngles.z * Vector3.forward;
                Rect.anchoredPosition = target.anchoredPosition * editorDisplaySize;
            }
        }
    }

    internal void OnBeginDrag(CanvasLayerRectanglePivot pivot, PointerEventData eventData)
    {
        editor.BeginDrag(eventData);
    }

    internal void OnDrag(CanvasLayerRectanglePivot pivot, PointerEventData eventData)
    {
        editor.Draging(eventData);
    }

    internal void OnEndDrag(CanvasLayerRectanglePivot pivot, PointerEventData eventData)
    {
        editor.EndDrag(eventData);
    }

    internal void OnPointerDown(CanvasLayerRectanglePivot pivot, PointerEventData eventData)
    {
        
        // Turning off the drag threshold makes drag events start on the first movement, so small
        // adjustments register.
        eventData.useDragThreshold = false;
        // The pivot is chosen on press so the matching tool and its current pivot are set before
        // the drag begins.
        editor.SetActivePivot(pivot);
    }

    internal void OnPointerUp(CanvasLayerRectanglePivot pivot, PointerEventData eventData)
    {
    }

    internal void OnPointerEnter(CanvasLayerRectanglePivot pivot, PointerEventData eventData)
    {
    }

    internal void OnPointerExit(CanvasLayerRectanglePivot pivot, PointerEventData eventData)
    {
    }

    internal void ClearRectangle()
    {
        Debug.Log("计算选中内容的选框");
    }

    internal void OnBeginDrag(PointerEventData eventData)
    {
        OnBeginDrag(sprefers, eventData);
    }

    internal void OnEndDrag(PointerEventData eventData)
    {
        OnEndDrag(sprefers, eventData);
    }

    internal void OnDrag(PointerEventData eventData)
    {
        OnDrag(sprefers, eventData);
    }

    internal void SetHandle(EdgeHandleType handle = EdgeHandleType.none)
    {
        // Find returns the first registered pivot with that handle, or null. A null pivot leaves
        // the editor's handle unchanged, because SetActivePivot returns early.
        sprefers = m_Pivots.Find((p) => p.Handle == handle);
        editor.SetActivePivot(sprefers);
    }

    /// <summary>
    /// 计算显示距离
    /// </summary>
    public float ComputeDownScale()
    {
        // Uses heights only, so width differences are ignored. The edited canvas and this parent
        // must both be RectTransforms, and an edited canvas height of 0 gives an infinite or NaN
        // scale.
        var editorSize = (CanvasLayerEditor.targetCanvas as RectTransform).rect.size;
        var editorHeight = editorSize.y;
        var selfParentHeight = (transform.parent as RectTransform).rect.size.y;
        return selfParentHeight / editorHeight;
    }
}
