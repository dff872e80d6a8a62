/*
 * ScriptableObject asset that maps names to canvas-layer prefabs, plus a fallback prefab that
 * GetPrefab never returns itself; callers pick the fallback.
 */
using System;
using UnityEngine;
using PeldaRel;

/// <summary>
/// UI预制表.
/// </summary>
[CreateAssetMenu(menuName = "创建CanvasLayer预制表")]
public class CanvasLayerBuiltInMap : ScriptableObject
{
    public ICanvasLayer fallback;

    [SerializeField] private pair[] builtin;

    /// <summary>
    /// Linear scan with exact, case-sensitive match: the first matching entry wins and later
    /// duplicates are ignored. A null or empty name, or a missing table, gives null.
    /// </summary>
    public ICanvasLayer GetPrefab(string name)
    {
        if (!string.IsNullOrEmpty(name))
        {
            if (builtin != null)
            {
                foreach (var item in builtin)
                {
                    if (name == item.name) return item.prefab;
                }
            }
        }
        return null;
    }

    [Serializable]
    private class pair
    {
        public string name;
        public ICanvasLayer prefab;
    }
}
