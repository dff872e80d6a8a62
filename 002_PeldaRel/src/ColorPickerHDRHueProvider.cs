/*
 * A hue ring: SetHUE places the handle on a circle of radius Radius at hue times a full turn and
 * raises onHueChanged, while ComputeHUE turns the handle's position back into a 0..1 hue. Pointer
 * press and drag convert the pointer to a position relative to the ring's center for the canvas's
 * render mode and pass its angle to SetHUE.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 计算HUE的固定点
/// </summary>
public class ColorPickerHDRHueProvider : MonoBehaviour, IDragHandler, IPointerDownHandler
{
    public const int stepNum = 360;

    public static float step => 1f / stepNum;

    public float Radius = 145;
    public UnityFloatEvent onHueChanged = new UnityFloatEvent();

    private Canvas canvas;

    private Graphic handle;

    private void Start()
    {
        handle = transform.GetChild(0).GetComponent<Graphic>();
        SetHUE(0);
    }

    public void SetHUE(float hue)
    {
        // On an inactive ring nothing moves and no event is raised.
        if (!gameObject.activeInHierarchy) return;
        hue = ClampHUE(hue);
        // Hue 0.25 gives a quarter turn and places the handle at (0, 145) with the default radius.
        var v = hue * Mathf.PI * 2;
        var direction2D = new Vector2(Mathf.Cos(v), Mathf.Sin(v));
        handle.rectTransform.anchoredPosition = direction2D * Radius;
        onHueChanged.Invoke(hue);
    }

    public float ComputeHUE()
    {
        return ClampHUE(Vector2Hue(handle.rectTransform.anchoredPosition));
    }

    private static float ClampHUE(float hue)
    {
        return hue;
    }

    private static float Vector2Hue(Vector2 delta)
    {
        if (delta.Equals(Vector2.zero)) return 0;

        // The angle is unsigned 0..180, so vectors below the axis are mirrored: (0, -1) gives 270,
        // a hue of 0.75.
        float angle = Vector2.Angle(Vector2.right, delta);

        if (delta.y < 0)
        {
            angle = 360 - angle;
        }

        return angle / 360;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!canvas) canvas = GetComponentInParent<Canvas>();
        switch (canvas.renderMode)
        {
            case RenderMode.ScreenSpaceOverlay:
                var localMousePosition = eventData.position - (Vector2)transform.position;
                SetHUE(Vector2Hue(localMousePosition));
                break;
            case RenderMode.ScreenSpaceCamera:
                // Ring center in screen pixels, estimated from its offset to the canvas center and
                // its scale.
                var p = (transform.position - canvas.transform.position) / transform.lossyScale.x + new Vector3(Screen.width, Screen.height) * 0.5f;
                localMousePosition = eventData.position - (Vector2)p;

                SetHUE(Vector2Hue(localMousePosition));

                break;
            case RenderMode.WorldSpace:
                RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, eventData.position, eventData.pressEventCamera, out localMousePosition);
                SetHUE(Vector2Hue(localMousePosition));
                break;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        OnDrag(eventData);
    }
}
