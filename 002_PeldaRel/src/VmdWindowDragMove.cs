/*
 * UI drag handler that moves the native window. Each drag event calls DragMove unless the window
 * is full screen. isMovingWindow is true between drag begin and end, and ending the drag asks for
 * the UI scale to be adapted again.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel;
using HinxCor.Win32;
using UnityEngine.EventSystems;//引用命名空间            

public class VmdWindowDragMove : UnityEngine.EventSystems.UIBehaviour, UnityEngine.EventSystems.IBeginDragHandler, UnityEngine.EventSystems.IDragHandler, UnityEngine.EventSystems.IEndDragHandler
{
    /// <summary>
    /// The flag is static, so one flag is shared by every instance, and only this class can set it.
    /// </summary>
    internal static bool isMovingWindow
    {
        get;
        private set;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isMovingWindow = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (AM3D.program.WmdMgr.isFullScreen)
        {
            //如果窗口现在是全屏, 那么禁止拖拽移动窗口
            return;
        }

        AM3D.program.WmdMgr.DragMove();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isMovingWindow = false;
        //最后, 需要请求一次刷新? 比如在两个不同的显示器之间拖拽的时候, 可能需要对窗口的缩放数值发生变化
        Global.Program.AdaptResolutionScale();
    }
}
