using PeldaRel;
using UnityEngine;

/// <summary>
/// The resource manager as a scene object, made by ResMgr.Init; it loads through ResMgr.
/// </summary>
public class ResourceMgr : SingletonBehaviour<ResourceMgr>
{
    public T Load<T>(string path) where T : Object
    {
        return ResMgr.Load<T>(path);
    }
}
