/*
 * Eases a camera target toward the helper transform vctmb on each Run while the player is not
 * playing. vctmb is set from outside through copyNewTransformInfo or reasignVcDetail.
 * UpdateDestinate copies the target pose into vctmb and finds viewCenter, the point on the y=0
 * ground plane that the view faces.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel;

public class EditorView_Normal : editorbase
{
    private float transitionSpeed = 15f;
    private float rotateSpeed = 25f;
    /// <summary>
    ///  viewCenter in Plane(y=0) Should be show as user watch/point
    /// </summary>
    private Vector3 viewCenter;

    public Camera MainCamera;

    internal Transform vctmb;

    public override void Run()
    {
        if (Player.isPlaying)
        {
            return;
        }
        run_1();
        RumClamp();
    }
    private Transform getTargetTransform()
    {
        return null;
    }

    public Transform GetTarget() => getTargetTransform();

    void run_1()
    { 
    }

    void RumClamp()
    {
        // The lerp factor is speed times deltaTime. At 60 fps, 15 * 1/60 = 0.25, so a quarter of
        // the remaining gap closes each frame. Rotation uses 25, or about 0.42 per frame.
        getTargetTransform().position = Vector3.Lerp(getTargetTransform().position, vctmb.position, transitionSpeed * Time.deltaTime);
        getTargetTransform().rotation = Quaternion.Lerp(getTargetTransform().rotation, vctmb.rotation, rotateSpeed * Time.deltaTime);
    }

    private void UpdateDestinatePositionForHandles()
    {
        if (Player.isPlaying)
        {
            return;
        }
        vctmb.transform.position = getTargetTransform().position;
        vctmb.transform.rotation = getTargetTransform().rotation;
        Ray ray = new Ray(vctmb.position, vctmb.forward);
        // The ray is intersected with the y=0 plane; if it does not meet the plane, the ray is walked
        // a distance equal to the height.
        Plane groundPlane = new Plane(Vector3.up, Vector3.zero);
        if (groundPlane.Raycast(ray, out float enter))
        {
            viewCenter = ray.GetPoint(enter);
        }
        else
        {
            viewCenter = ray.GetPoint(vctmb.transform.position.y);
        }
    }

    public void UpdateDestinate()
    {
        if (Player.isPlaying)
        {
            return;
        }
        UpdateDestinatePositionForHandles();
    }

    /// <summary>
    /// Returns the distance along the ray to the first static object hit. If nothing is hit, it
    /// uses the distance to the y=0 plane, and failing that the absolute height of vctmb. The
    /// result is clamped to the range 0.01 to 500.
    /// </summary>
    private float CalculateHitObjectDistance(Ray ray)
    {
        float distanceToObject = 1;
        if (VisionRaycastHelper.HittestStaticObjects(ray, out var hitResult))
        {
            distanceToObject = hitResult.distance;
        }
        else
        {
            Plane plane = new Plane(Vector3.up, Vector3.zero);
            if (plane.Raycast(ray, out distanceToObject))
            {

            }
            else
            {
                distanceToObject = Mathf.Abs(vctmb.position.y);
            }
        }
        return Mathf.Clamp(distanceToObject, 0.01f, 500f);
    }

    internal void copyNewTransformInfo(Transform source)
    {
        vctmb.position = source.position;
        vctmb.rotation = source.rotation;
    }

    internal void reasignVcDetail(Vector3 pos, Quaternion rotation)
    {
        vctmb.position = pos;
        vctmb.rotation = rotation;
    }

    /// <summary>
    /// Same as the position/rotation overload, taking both values from a FlagsDetail.
    /// </summary>
    internal void reasignVcDetail(Timeline_Camera.FlagsDetail source)
    {
        vctmb.position = source.position;
        vctmb.rotation = source.rotation;
    }
    
}
