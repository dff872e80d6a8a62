/*
 * Outline rectangle that copies the rect of a target graphic. It hides itself when there is no
 * target or when the target is or becomes selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CanvasLayerHighlightRectangle : RectMonoBehaviour
{
    private VisionGraphicBehaviour refer;

    /// <summary>
    /// A selected target counts as none: the recursive SetTarget(null) clears refer and hides.
    /// Otherwise the outline is reparented beside the target and copies its anchors, size and
    /// anchored position. Because that shares the same parent space, the values match directly.
    /// Rotation is reset, not copied.
    /// </summary>
    internal void SetTarget(VisionGraphicBehaviour com)
    {
        refer = com;
        if (com == null)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            if (com.isSelected)
            {
                SetTarget(null);
                return;
            }

            //自己的状态
            gameObject.SetActive(true);
            transform.SetParent(com.transform.parent);
            transform.localScale = Vector3.one;
            transform.localRotation = Quaternion.identity;
            transform.localPosition = Vector3.zero;

            //尺寸同步
            Rect.anchorMax = com.Rect.anchorMax;
            Rect.anchorMin = com.Rect.anchorMin;
            Rect.sizeDelta = com.Rect.sizeDelta;
            Rect.anchoredPosition = com.Rect.anchoredPosition;
        }
    }

    /// <summary>
    /// Polls every frame. refer is null only after the object was hidden, and Unity does not call
    /// Update on inactive objects, so this runs with a target.
    /// </summary>
    void Update()
    {
        if (refer.isSelected)
        {
            SetTarget(null);
        }
    }

    /// <summary>
    /// Starts hidden with unit scale, identity world rotation and zero anchored position.
    /// </summary>
    internal void OnInstantiateInit()
    {
        this.gameObject.SetActive(false);
        this.transform.localScale = Vector3.one;
        this.transform.rotation = Quaternion.identity;
        this.Rect.anchoredPosition = Vector3.zero;
    }
}
