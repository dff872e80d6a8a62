/*
 * Keeps dynamic bone particles on one side of a plane. Prepare builds the plane from one of the
 * transform's axes and the transformed m_Center. Collide moves a particle that is on the forbidden
 * side back onto the plane. The selection gizmo draws the normal from the center. Prepare must run
 * before Collide, because m_Plane is only set there.
 */
#pragma warning disable CS0414
using UnityEngine;

[AddComponentMenu("Dynamic Bone/Dynamic Bone Plane Collider")]
public class DynamicBonePlaneCollider : DynamicBoneColliderBase
{
    private Plane m_Plane;

    private void OnValidate()
    {
    }

    public override void Prepare()
    {
        // Up is the fallback normal when m_Direction is none of X, Y or Z.
        Vector3 normal = Vector3.up;
        switch (m_Direction)
        {
            case Direction.X: normal = transform.right; break;
            case Direction.Y: normal = transform.up; break;
            case Direction.Z: normal = transform.forward; break;
        }
        Vector3 position = transform.TransformPoint(m_Center);
        m_Plane.SetNormalAndPosition(normal, position);
    }

    public override bool Collide(ref Vector3 particlePosition, float particleRadius)
    {
        // The signed distance is positive on the normal's side, and Outside keeps particles there.
        // For example, a distance of -0.2 moves the particle 0.2 along the normal, exactly onto
        // the plane. The other bound mirrors this for positive distances.
        var distance = m_Plane.GetDistanceToPoint(particlePosition);
        if (m_Bound == Bound.Outside)
        {
            if (distance < 0.0f)
            {
                particlePosition = particlePosition - m_Plane.normal * distance;
                return true;
            }
        }
        else if (distance > 0.0f)
        {
            particlePosition = particlePosition - m_Plane.normal * distance;
            return true;
        }
        return false;
    }

    private void OnDrawGizmosSelected()
    {
        if (!enabled)
            return;

        // The plane is rebuilt here so the gizmo follows transform edits even when Collide is not
        // running.
        Prepare();

        if (m_Bound == Bound.Outside)
            Gizmos.color = Color.yellow;
        else
            Gizmos.color = Color.magenta;
        var position = transform.TransformPoint(m_Center);
        Gizmos.DrawLine(position, position + m_Plane.normal);
    }
}
