/*
 * Vector3 property carrying a drag sensitivity for its number fields and a reset callback.
 */
using ExAsset;
using UnityEngine;

namespace ExAsset
{
    public class HieProperty_Vector3 : Property<Vector3>
    {

        public float DragSensortive { get; set; } = 1.23f;
        public override string PropertyType => "vector3";
        public System.Action OnResetClick;
    }
}
