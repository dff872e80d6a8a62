/*
 * Picks a converter by target type or by type string. Only a type named Mesh (any case) or the
 * string "mesh0" yields AssimpConverterMesh0, and anything else returns null. Because the generic
 * path casts with "as", a T that is not UnityEngine.Mesh, such as Assimp.Mesh, also gets null.
 */
using UnityEngine;
using Mesh = UnityEngine.Mesh;

namespace Obsolute
{

    public class AssimpConverterFactory
    {
        public AssimpConverter<T> GetConverter<T>()
        {
            string name = typeof(T).Name.ToLower();
            if (name == "mesh")
            {
                return new AssimpConverterMesh0() as AssimpConverter<T>;
            }

            Debug.LogError("UnknowType:" + name);
            return null;
        }

        public AssimpConverter GetConverter(string type)
        {
            string type_ = type.ToLower();
            if (type_ == "mesh0")
            {
                return new AssimpConverterMesh0();
            }
          
            return null;
        }
    }

}
