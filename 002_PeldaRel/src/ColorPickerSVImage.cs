/*
 * Moves the saturation/value handle to the pointer on press and drag. It measures the pointer from
 * this object's position in screen space, worked out for the canvas's render mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ColorPickerSVImage : MonoBehaviour, IDragHandler, IPointerDownHandler
{
    [SerializeField] private ColorPickerDragHandle handle;
    private Canvas canvas;

    private RectTransform contaienr;

    private void Start()
    {
        contaienr = handle.transform.parent as RectTransform;
    }

    public void OnDrag(PointerEventData eventData)
    {
        ApplyHandlePosition(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        ApplyHandlePosition(eventData);
    }

    private void ApplyHandlePosition(PointerEventData eventData)
    {
        if (!canvas) canvas = GetComponentInParent<Canvas>();
        
        // Shifts the center-relative offset by half the handle range: with XMax 200, a pointer at
        // the center gives 100 and one 30 units left gives 70.
        var halfSize = new Vector2(handle.XMax, handle.YMax) * 0.5f;

        Vector2 screenPoint = new Vector2();
        var localMousePosition = Vector2.zero;
        switch (this.canvas.renderMode)
        {
            case RenderMode.ScreenSpaceOverlay:
                localMousePosition = eventData.position - (Vector2)this.transform.position;
                handle.SetAnchorPosition(localMousePosition + halfSize);
                break;
            case RenderMode.ScreenSpaceCamera:
            case RenderMode.WorldSpace:
                // Both camera modes project this object's position to screen pixels with the
                // canvas camera.
                screenPoint = RectTransformUtility.WorldToScreenPoint(this.canvas.worldCamera, this.transform.position);
                localMousePosition = eventData.position - screenPoint + halfSize;
                handle.SetAnchorPosition(localMousePosition);
                break;
        }
    }
}
