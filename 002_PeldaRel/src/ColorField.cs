/*
 * Picker area where the user drags a pointer image inside a rect. The pointer's position is shown
 * as a normalized [0,1] coordinate. Update moves the pointer while a press that began inside the
 * area is held, clamps it to the rect, and raises OnColorPositionChanged only when the normalized
 * position changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ColorField : UserRect
{
    [SerializeField]
    private new Image colorPointer;//拾色器

    [SerializeField]
    private new Image baseColorImage;//基色显示

    internal Action<Vector2> OnColorPositionChanged;

    private Vector2 MouseP => UserInputUtility.MousePosition;

    private Vector2 MyPoistion => transform.position;

    private Vector2 Size => rect.sizeDelta;


    /// <summary>
    /// 范围是[0,1]
    /// </summary>
    public Vector2 ColorPosition
    {
        get
        {
            // The anchored position is measured from the center, so half the size is added first:
            // with Size (200,100) and anchored (50,-25), the result is (0.75, 0.25). A zero size
            // gives NaN.
            var r = (colorPointer.rectTransform.anchoredPosition + Size / 2f) / Size;
            if (float.IsNaN(r.x) || float.IsNaN(r.y))
            {
                print(r);
            }

            return r;
        }
        set
        {
            // The inverse mapping: 0.75 × 200 − 100 = 50.
            colorPointer.rectTransform.anchoredPosition = (value * Size - Size / 2);
        }
    }


    bool downinArea = false;


    public void SetBaseColor(Color color)
    {
        color.a = 1f;
        baseColorImage.color = color;
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0) && MouseOn)
        {
            // A drag only counts if the press started while MouseOn was true.
            downinArea = true;
        }

        if (Input.GetMouseButton(0))
        {
            if (downinArea)
            {
                colorPointer.rectTransform.anchoredPosition = MouseP - MyPoistion;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            downinArea = false;
        }

        // Clamping runs every frame, so a position set through ColorPosition or by dragging stays
        // within ±Size/2.
        colorPointer.rectTransform.anchoredPosition = Clamp(colorPointer.rectTransform.anchoredPosition);

        // tmp holds the last reported position, so the event fires once for each change and not
        // every frame.
        if (tmp != ColorPosition)
        {
            tmp = ColorPosition;
            OnColorPositionChanged?.Invoke(tmp);
        }
    }

    private Vector2 Clamp(Vector2 anchoredPosition)
    {
        anchoredPosition.y = Mathf.Clamp(anchoredPosition.y, -Size.y / 2, Size.y / 2);
        anchoredPosition.x = Mathf.Clamp(anchoredPosition.x, -Size.x / 2, Size.x / 2);
        return anchoredPosition;
    }

    Vector2 tmp;
}
