using UnityEngine;

namespace PeldaRel
{
    /// <summary>
    /// A collider of the loaded static scene, hit-tested by the editor's ray tests.
    /// </summary>
    public class EditorScenePhysicPart : IVisionRaycastObject
    {
        private readonly Collider collider;

        public EditorScenePhysicPart(Collider collider)
        {
            this.collider = collider;
        }

        public bool IntersectRay(Ray ray, out RaycastHit hitinfo)
        {
            return collider.Raycast(ray, out hitinfo, float.MaxValue);
        }
    }
}
