/*
 * Transform-valued property whose Get and Set closures keep the value in a private field, so Value
 * behaves as plain storage.
 */
using ExAsset;
using UnityEngine;
using UnityEngine.Events;

namespace ExAsset
{
    public class HieProperty_Transform : Property<Transform>
    {
        Transform referenceTransform;
        public override string PropertyType => "transform";
        public HieProperty_Transform()
        {
            Get = () => { return referenceTransform; };
            Set = (obj) => { referenceTransform = obj; };
        }
    }
}
