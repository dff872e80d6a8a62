/*
 * Captures a RectTransform's size and corner position once, then reports where any pivot point
 * would sit.
 */
using UnityEngine;

internal class RectTransformSnap
{
    private Vector2 pos00;
    private Vector2 size;

    public RectTransformSnap(RectTransform rect)
    {
        // Shifts anchoredPosition back by pivot times size, giving the (0,0) corner's position.
        pos00 = rect.anchoredPosition - rect.pivot * rect.rect.size;
        size = rect.rect.size;
    }

    public Vector2 GetSize()
    {
        return size;
    }

    public Vector2 GetPosition()
    {
        return GetPosition(Vector2.zero);
    }

    public Vector2 GetPosition(Vector2 pv)
    {
        // Passing the original pivot returns the original anchoredPosition.
        return pos00 + pv * size;
    }
}
