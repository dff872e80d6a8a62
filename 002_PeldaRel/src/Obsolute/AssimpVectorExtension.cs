using Assimp;
using UnityEngine;

namespace Obsolute
{
    /// <summary>
    /// Assimp vectors as Unity vectors; a texture coordinate keeps its X and Y.
    /// </summary>
    public static class AssimpVectorExtension
    {
        public static Vector3 toVector3(this Vector3D v)
        {
            return new Vector3(v.X, v.Y, v.Z);
        }

        public static Vector2 toVector2(this Vector3D v)
        {
            return new Vector2(v.X, v.Y);
        }
    }
}
