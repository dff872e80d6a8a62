/*
 * Holds one transform snapshot with a keyframe flag; UpdateGesture replaces that snapshot from a
 * Transform.
 */
using UnityEngine;

public class TransformSnapFrame
{
    public bool isKeyFrame;
    public TransformSnapshot snap;

    public void UpdateGesture(Transform target)
    {
        snap = new TransformSnapshot(target);
    }
}
