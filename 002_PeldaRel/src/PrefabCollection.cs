/*
 * Maps names to prefabs in an editor-created asset, so code can get a prefab by name instead of
 * holding a direct reference.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class PrefabCollection : ScriptableObject
{
    [SerializeField]  List<param> prefabs;

    public UnityEngine.GameObject GetPrefab(string name)
    {
        // The match is exact and case-sensitive, and the first match wins; no match returns null.
        var item = prefabs.Find(p => p.Name.Equals(name));
        return item?.prefab;
    }
    [System.Serializable]
    class param
    {
        public string Name;     
        public UnityEngine.GameObject prefab;
    }
}
