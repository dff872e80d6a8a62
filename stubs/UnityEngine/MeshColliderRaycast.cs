// Stand-in for Unity's MeshCollider ray test (PhysicsModule): the ray meets the mesh's triangles in
// world space (both faces), nearest first; like Unity, a collider added beside a MeshFilter takes
// its mesh.
using System;

namespace UnityEngine
{
    public partial class MeshCollider
    {
        public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var mesh = sharedMesh ?? (sharedMesh = GetComponent<MeshFilter>()?.sharedMesh);
            if (!enabled || mesh == null) return false;
            var v = mesh.vertices;
            for (int i = 0; i < v.Length; i++) v[i] = transform.TransformPoint(v[i]);
            var t = mesh.triangles;
            var best = maxDistance;
            var found = false;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 a = v[t[i]], e1 = v[t[i + 1]] - a, e2 = v[t[i + 2]] - a;
                var p = Vector3.Cross(ray.direction, e2);
                var det = Vector3.Dot(e1, p);
                if (Math.Abs(det) < 1e-8f) continue;
                var s = ray.origin - a;
                var u = Vector3.Dot(s, p) / det;
                var q = Vector3.Cross(s, e1);
                var w = Vector3.Dot(ray.direction, q) / det;
                var d = Vector3.Dot(e2, q) / det;
                if (u < 0 || w < 0 || u + w > 1 || d < 0 || d > best) continue;
                best = d;
                found = true;
                hitInfo = new RaycastHit { m_Collider = this, point = ray.GetPoint(d), distance = d, normal = Vector3.Cross(e1, e2).normalized };
            }
            return found;
        }
    }
}
