/*
 * Edge handle that always reports the resize type as its anchor.
 */
using UnityEngine;

public class SingleInstance2DEditorEditorRectEdgeHandleGraphicBase : SingleInstance2DEditorEditorRectEdgeHandle
{
    public override EdgeHandleType ComputeAnchor()
    {
        return EdgeHandleType.resize;
    }
}
