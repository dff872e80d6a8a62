using UnityEngine;

/// <summary>
/// An edge handle of the 2D rect editor; the subclass tells what dragging it does.
/// </summary>
public abstract class SingleInstance2DEditorEditorRectEdgeHandle : MonoBehaviour
{
    public abstract EdgeHandleType ComputeAnchor();
}
