/*
 * A concrete library of GameObject prefabs, exposing its serialized name/prefab pairs to the
 * generic lookup through references.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "AssetLibs/--prefabs") ]
public class BuiltInAssetPrefabs : BuiltInAssetLibrary<GameObject>
{
    [Serializable]
    class PrefabReference : Reference
    {

    }

    [SerializeField]
    PrefabReference[] _references;

    protected override Reference[] references => _references;

}
