/*
 * Rotates the frame around the Center RectTransform by the signed angle the mouse sweeps around
 * Center between consecutive reads. Begin centres the frame's pivot and records the mouse
 * position. Each drag then applies the angle from the previous position to the current one.
 * SetCenter must be called before use.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CanvasLayerRectangleTool_Rotate : CanvasLayerRectangleTools
{
    public RectTransform Center { get; private set; }

    /// <summary>
    /// Raw Input.mousePosition stored after every ReadChange, in screen pixels.
    /// </summary>
    private Vector2 lastFramePos = Vector2.zero;

    public CanvasLayerRectangleTool_Rotate(RectMonoBehaviour target) : base(target)
    {
    }

    public override void Begin(PointerEventData eventData)
    {
        VisionRectTransformTool.ResetPivot(target.Rect, Vector2.one * 0.5f);
        // The returned angle is discarded; this call only records the press position so the first
        // drag measures from there.
        ReadChange(eventData);
    }

    public override void Draging(PointerEventData eventData)
    {
        var change = ReadChange(eventData);
        target.Rect.RotateAround(
            Center.position, Vector3.forward, change);
    }

    /// <summary>
    /// Both mouse positions are scaled into canvas units, cast along +z onto the plane through
    /// Center, and taken relative to Center offset by half the canvas size. Vector2.Angle gives 0
    /// to 180 degrees, and the sign of the cross product's z makes a counter-clockwise sweep
    /// positive.
    /// </summary>
    private float ReadChange(PointerEventData eventData)
    {
        if (!canvas)
        {
            canvas = Center.GetComponentInParent<Canvas>();
        }

        var targetCanvasRect = canvas.transform as RectTransform;
        var fixPpsition = (Center.position - canvas.transform.position)
            + new Vector3(targetCanvasRect.rect.width / 2, targetCanvasRect.rect.height / 2);
        var posNow = Input.mousePosition;
        posNow.z = fixPpsition.z;
        posNow = VisionHelper.ZoomFromScreenResolution(canvas, posNow);
        var rayNow = new Ray(posNow + Vector3.back, Vector3.forward);
        var planeInCenter = new Plane(Vector3.back, Center.position);
        float enterNow;
        planeInCenter.Raycast(rayNow, out enterNow);
        Vector3 posNowworld = rayNow.GetPoint(enterNow);

        Vector3 posLast = lastFramePos;
        posLast.z = fixPpsition.z;
        posLast = VisionHelper.ZoomFromScreenResolution(canvas, posLast);
        var rayLast = new Ray(posLast + Vector3.back, Vector3.forward);
        float enterlast;
        planeInCenter.Raycast(rayLast, out enterlast);
        Vector3 posLaslworld = rayLast.GetPoint(enterlast);

        // Resets Center's own rotation each read so it never inherits the frame's rotation.
        Center.rotation = Quaternion.identity;
        // The names are swapped: fixpos2Now holds the previous point. Example: previous (1, 0) and
        // current (0, 1) give 90 degrees, and cross z of 1 makes it +90.
        var fixpos2Now = (Vector2)(posLaslworld - fixPpsition);
        var fixpos2Last = (Vector2)(posNowworld - fixPpsition);
        lastFramePos = UserInputUtility.MousePosition;
        lastFramePos = Input.mousePosition;
        return Vector2.Angle(fixpos2Now, fixpos2Last)
            * (Vector3.Cross(fixpos2Now, fixpos2Last).z > 0 ? 1 : -1);
    }

    internal void SetCenter(RectTransform rotateCenter)
    {
        this.Center = rotateCenter;
    }

    public override string ToString()
    {
        return
            "旋转\n"
            + string.Format("Center:{0}\n", Center.position)
            + string.Format("Mouse:{0}\n", UserInputUtility.MousePositionv2)
            + string.Format("Center:{0}\n", Center.position)
            + string.Format("Anchor3D:{0}\n", Center.anchoredPosition3D)
            + string.Format("Anchor:{0}\n", Center.anchoredPosition)
            ;
    }
}
