/*
 * Vector3 property under the type key "vector3old", drawn by a label-only drawer.
 */
using ExAsset;
using UnityEngine;

namespace ExAsset
{
    public class HieProperty_Vector3old : Property<Vector3>
    {
        public override string PropertyType => "vector3old";
    }
}
