using System;
using UnityEngine;

/// <summary>
/// A saved pose of a transform: world position and rotation, and local scale. A value, as its
/// holders read a transform into their field of this type without making one first.
/// </summary>
[Serializable]
public struct TransformData
{
    public TransformData() { }

    public Vector3 Position { get; set; }

    public Vector3 EulerAngles { get; set; }

    public Vector3 Scale { get; set; } = Vector3.one;

    public static TransformData FromTransform(Transform transform)
    {
        var data = new TransformData();
        data.ReadFromTransform(transform);
        return data;
    }

    public void ReadFromTransform(Transform transform)
    {
        Position = transform.position;
        EulerAngles = transform.eulerAngles;
        Scale = transform.localScale;
    }

    public void WriteToTransform(Transform transform)
    {
        transform.position = Position;
        transform.eulerAngles = EulerAngles;
        transform.localScale = Scale;
    }
}
