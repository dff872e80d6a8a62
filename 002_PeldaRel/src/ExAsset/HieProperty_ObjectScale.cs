/*
 * Float property that keeps the Transform given to its constructor; Get and Set stay unassigned,
 * so Value reads 0 and ignores writes.
 */
using ExAsset;
using UnityEngine;

namespace ExAsset
{
    public class HieProperty_ObjectScale : Property<float>
    {
        public override string PropertyType => "objectscale";
        public Transform referenceTransform { get; private set; }
        public HieProperty_ObjectScale(Transform transform)
        {
            referenceTransform = transform;
        }
    }
}
