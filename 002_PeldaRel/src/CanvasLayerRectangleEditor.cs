/*
 * Owns one move, one resize and one rotate tool, all bound to the same frame, and dispatches each
 * drag phase to the tool matching the active handle. The tool is called first, then the canvas
 * editor module is notified. SetActivePivot must run before a drag so the chosen tool knows which
 * pivot it works from.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using PeldaRel;
using static PeldaRelEditor;

public class CanvasLayerRectangleEditor : editorbase
{
    public CanvasEditorModule CanvasLayerEditor => Editor.CanvasModule.CanvasEditor;

    public CanvasLayerRectangle Rect { get; }

    private CanvasLayerRectangleTools moveTool;
    private CanvasLayerRectangleTool_Resize sizeTool;
    private CanvasLayerRectangleTool_Rotate rotateTool;
    private EdgeHandleType activeHandle;

    /// <summary>
    /// Private so every instance goes through the public constructor, which chains here to set the
    /// name.
    /// </summary>
    private CanvasLayerRectangleEditor()
    {
        EditorName = "2D对象编辑线框";
    }

    internal void SetRotateCenter(RectTransform rotateCenter)
    {
        rotateTool.SetCenter(rotateCenter);
    }

    public CanvasLayerRectangleEditor(CanvasLayerRectangle canvasLayerRectangle) : this()
    {
        this.Rect = canvasLayerRectangle;
        // Each tool constructor resets the frame's pivot to the centre, so this happens three
        // times on the same rect.
        moveTool = new CanvasLayerRectangleTools(Rect);
        sizeTool = new CanvasLayerRectangleTool_Resize(Rect);
        rotateTool = new CanvasLayerRectangleTool_Rotate(Rect);
    }

    /// <summary>
    /// none maps to move, resize to size and rotate to rotate; any other handle gives null. In that
    /// case the drag methods skip the tool but still notify the module.
    /// </summary>
    private CanvasLayerRectangleTools GetCurrentActived()
    {
        switch (activeHandle)
        {
            case EdgeHandleType.none:
                return moveTool;
            case EdgeHandleType.resize:
                return sizeTool;
            case EdgeHandleType.rotate:
                return rotateTool;
            default:
                return null;
        }
    }

    /// <summary>
    /// 按下操作布局元素
    /// </summary>
    public void BeginDrag(PointerEventData data)
    {
        GetCurrentActived()?.Begin(data);
        CanvasLayerEditor.RectEditBegin();
    }

    public void Draging(PointerEventData data)
    {
        GetCurrentActived()?.Draging(data);
        CanvasLayerEditor.RectEditing();
    }

    public void EndDrag(PointerEventData data)
    {
        GetCurrentActived()?.End(data);
        CanvasLayerEditor.RectEditEnd();
    }

    internal void SetActiveHandle(EdgeHandleType handle)
    {
        activeHandle = handle;
    }

    private CanvasLayerRectanglePivot activePivot;
    /// <summary>
    /// A null pivot clears activePivot but keeps the previous handle and tool. A non-null pivot's
    /// handle must map to a tool, otherwise GetCurrentActived returns null and assigning current
    /// throws.
    /// </summary>
    internal void SetActivePivot(CanvasLayerRectanglePivot pivot)
    {
        activePivot = pivot;
        if(activePivot == null)
        {
            return;
        }
        SetActiveHandle(pivot.Handle);
        GetCurrentActived().current = pivot;
    }

    /// <summary>
    /// Debug text: the active handle followed by the active tool's own description.
    /// </summary>
    public override string ToString()
    {
        return
            string.Format("Tool:{0} \n", activeHandle)
            + GetCurrentActived()?.ToString();
    }
}
