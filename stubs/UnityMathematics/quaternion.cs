// Stand-in for Unity's Mathematics package (com.unity.mathematics, namespace Unity.Mathematics):
// the float3 vector and the quaternion with LookRotation, converting to and from the engine's
// Vector3 and Quaternion.
using System;
using UnityEngine;

namespace Unity.Mathematics
{
    public struct float3
    {
        public float x, y, z;

        public float3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static implicit operator float3(Vector3 v) => new float3(v.x, v.y, v.z);
        public static implicit operator Vector3(float3 v) => new Vector3(v.x, v.y, v.z);
    }

    public struct quaternion
    {
        public float x, y, z, w;

        public quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static implicit operator quaternion(Quaternion q) => new quaternion(q.x, q.y, q.z, q.w);
        public static implicit operator Quaternion(quaternion q) => new Quaternion(q.x, q.y, q.z, q.w);

        static float3 Cross(float3 a, float3 b) => new float3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        static float3 Normalize(float3 v)
        {
            var len = (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
            return new float3(v.x / len, v.y / len, v.z / len);
        }

        /// <summary>
        /// The rotation that turns +Z to the forward direction and +Y toward up. Both must be
        /// non-zero and not parallel.
        /// </summary>
        public static quaternion LookRotation(float3 forward, float3 up)
        {
            var f = Normalize(forward);
            var r = Normalize(Cross(up, f));
            var u = Cross(f, r);

            // Rotation matrix with columns r, u, f, turned into a quaternion.
            float m00 = r.x, m01 = u.x, m02 = f.x;
            float m10 = r.y, m11 = u.y, m12 = f.y;
            float m20 = r.z, m21 = u.z, m22 = f.z;
            float trace = m00 + m11 + m22;
            if (trace > 0)
            {
                float s = (float)Math.Sqrt(trace + 1) * 2;
                return new quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            if (m00 > m11 && m00 > m22)
            {
                float s = (float)Math.Sqrt(1 + m00 - m11 - m22) * 2;
                return new quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            if (m11 > m22)
            {
                float s = (float)Math.Sqrt(1 + m11 - m00 - m22) * 2;
                return new quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            {
                float s = (float)Math.Sqrt(1 + m22 - m00 - m11) * 2;
                return new quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
            }
        }
    }
}
