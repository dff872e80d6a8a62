/*
 * Extension methods pairing Transform with TransformData: CreateData calls
 * TransformData.FromTransform, and FromData applies a TransformData back through WriteToTransform.
 */
using UnityEngine;
namespace com.unity.localize
{
    public static class ClassesHelperForLocalize
    {
        public static TransformData CreateData(this Transform transform)
        {
            return TransformData.FromTransform(transform);
        }
        public static void FromData(this Transform transform, TransformData data)
        {
            data.WriteToTransform(transform);
        }
    }

}
