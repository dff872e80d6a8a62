using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The point on a saturation/brightness square. Its anchored position runs from (0,0) to
/// (XMax,YMax), the size of the square it sits in.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class ColorPickerDragHandle : MonoBehaviour
{
    public class UnityVector2Event : UnityEvent<Vector2> { }

    public UnityVector2Event PointerPositionChanged = new UnityVector2Event();

    public RectTransform Rect => transform as RectTransform;

    public Graphic Graphic => GetComponent<Graphic>();

    public float XMax => (transform.parent as RectTransform).rect.width;

    public float YMax => (transform.parent as RectTransform).rect.height;

    /// <summary>
    /// Clamps the position into the square, moves the handle and raises PointerPositionChanged.
    /// </summary>
    public void SetAnchorPosition(Vector2 position)
    {
        position.x = Mathf.Clamp(position.x, 0, XMax);
        position.y = Mathf.Clamp(position.y, 0, YMax);
        Rect.anchoredPosition = position;
        PointerPositionChanged.Invoke(position);
    }

    /// <summary>
    /// Saturation in x and brightness in y, each 0..1.
    /// </summary>
    public Vector2 GetSV()
    {
        var pos = Rect.anchoredPosition;
        return new Vector2(pos.x / XMax, pos.y / YMax);
    }

    public void SetSV(float s, float v)
    {
        SetAnchorPosition(new Vector2(s * XMax, v * YMax));
    }
}
