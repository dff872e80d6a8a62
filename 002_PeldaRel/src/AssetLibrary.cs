/*
 * Looks up assets by name in ScriptableObject libraries. AssetLibrary holds a serialized array of
 * libraries and returns the first one of a requested type. Each BuiltInAssetLibrary<T> searches
 * its serialized name/asset pairs, which subclasses supply by overriding references. The
 * non-generic base lets callers fetch by name without knowing T. The generic library also acts as
 * its own enumerator, keeping its position in a single field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "AssetLibs/Libraries")]
public class AssetLibrary : ScriptableObject
{
    [SerializeField]
    BuiltInAssetLibrary[] Libraries;
    /// <summary>
    /// 获取某一类资源
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T GetLibrary<T>() where T : BuiltInAssetLibrary
    {
        // Scans in array order; the first library that is T or derives from it wins, otherwise
        // null.
        for (int i = Libraries.Length, j = 0; j < i; j++)
        {
            if (Libraries[j] is T)
                return Libraries[j] as T;
        }
        return default;
    }
}

public class BuiltInAssetLibrary<T> : BuiltInAssetLibrary, System.Collections.IEnumerator, System.Collections.IEnumerable
where T : UnityEngine.Object
{
    [Serializable]
    public class Reference
    {
        public string Name;
        public T Prefab;
    }
    public string libName = "builtinLib";
    int index = -1;

    protected virtual Reference[] references => null;

    public int Index { get => index; set => index = value; }

    /// <summary>
    /// Yields the Reference entry (name and asset), not the asset itself.
    /// </summary>
    public object Current
    {
        get
        {
            if (references != null && index < references.Length)
            {
                return references[index];
            }
            return null;
        }
    }

    public T Get(string name)
    {
        if (string.IsNullOrEmpty(name))
            return null;
        if (references == null || references.Length == 0)
            return null;
        //先根据名称处理
        for (int i = 0, j = references.Length; i < j; ++i)
        {
            if (string.Equals(references[i].Name, name))
                return references[i].Prefab;
        }
        // Falls back to the asset's own object name only when no entry's Name matches. An entry
        // named "door" whose prefab object is "Gate" answers both Get("door") and Get("Gate"), but
        // a Name match in a later entry beats an object-name match in an earlier one.
        for (int i = 0, j = references.Length; i < j; ++i)
        {
            if (string.Equals(references[i].Prefab?.name, name))
                return references[i].Prefab;
        }
        return null;
    }
    /// <summary>
    /// 所有预制件
    /// </summary>
    /// <returns></returns>
    public List<T> List()
    {
        var res = new List<T>();
        res.AddRange(references.Select(i => i.Prefab));
        return res;
    }
    public override UnityEngine.Object GetByName(string itemName)
    {
        return Get(itemName);
    }

    public bool MoveNext()
    {
        if (references == null || references.Length == 0)
            return false;
        index++;
        return index < references.Length;
    }

    public void Reset()
    {
        index = -1;
    }

    /// <summary>
    /// Returns the library itself, so once a pass has finished, a later foreach yields nothing
    /// unless Reset is called in between.
    /// </summary>
    public System.Collections.IEnumerator GetEnumerator()
    {
        return this;
    }
}

public abstract class BuiltInAssetLibrary : ScriptableObject
{
    /// <summary>
    /// Returns null both when the name is not found and when the found asset is not a T.
    /// </summary>
    public T Get<T>(string name) where T : UnityEngine.Object
    {
        return GetByName(name) as T;
    }

    public abstract UnityEngine.Object GetByName(string itemName);
}
