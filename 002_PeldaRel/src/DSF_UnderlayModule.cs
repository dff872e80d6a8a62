/*
 * Plain data holder for an underlay's color, offsets, dilate and softness.
 */
using UnityEngine;
using UnityEngine.UI;

public class DSF_UnderlayModule
{
    public Color Color;
    public float OffsetX;
    public float OffsetY;
    public float Dilate;
    public float Softness;
}
