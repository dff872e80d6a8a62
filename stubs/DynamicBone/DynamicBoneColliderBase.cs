// Stand-in for the Dynamic Bone asset's collider base (DynamicBoneColliderBase), which the program
// subclasses with a plane collider: the shared settings and the two calls a collider answers.
using UnityEngine;

public abstract class DynamicBoneColliderBase : MonoBehaviour
{
    public enum Direction { X, Y, Z }

    public enum Bound { Outside, Inside }

    /// <summary>The local axis the collider is oriented along.</summary>
    public Direction m_Direction = Direction.Y;

    /// <summary>The collider's centre in local space.</summary>
    public Vector3 m_Center = Vector3.zero;

    /// <summary>Whether particles are kept outside or inside the collider.</summary>
    public Bound m_Bound = Bound.Outside;

    /// <summary>Caches what Collide needs from the current transform.</summary>
    public virtual void Prepare() { }

    /// <summary>Moves the particle out of (or into) the collider; true when it was moved.</summary>
    public abstract bool Collide(ref Vector3 particlePosition, float particleRadius);
}
