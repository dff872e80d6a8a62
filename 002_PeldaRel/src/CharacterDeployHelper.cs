/*
 * Shared horizontal ground plane, facing up, passing through the world origin.
 */
using UnityEngine;

#nullable enable
public class CharacterDeployHelper
{
    /// <summary>
    /// 获得研究地面世界
    /// </summary>
    public static Plane Ground { get; } = new Plane(Vector3.up, Vector3.zero);
}
