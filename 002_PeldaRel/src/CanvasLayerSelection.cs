using UnityEngine;

/// <summary>
/// The items picked on a canvas by CanvasLayerSelector: all picked objects and the active one.
/// </summary>
public class CanvasLayerSelection
{
    public Object[] objects = new Object[0];
    public Object activeObject;
}
