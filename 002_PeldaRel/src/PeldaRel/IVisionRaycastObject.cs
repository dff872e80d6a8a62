using UnityEngine;

namespace PeldaRel
{
    /// <summary>
    /// An object the editor's own ray tests can hit.
    /// </summary>
    public interface IVisionRaycastObject
    {
        bool IntersectRay(Ray ray, out RaycastHit hitinfo);
    }
}
