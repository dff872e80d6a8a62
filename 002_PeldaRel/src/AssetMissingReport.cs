/*
 * Watches the objects a TriLib asset unloader allocated and tells the watched 3D scene object to
 * rebuild when any of them is gone. The check does nothing until SetAssetsWatcher supplies both
 * references, and it runs every fixed update while AutoCheckAsset is on.
 */
using System;
using UnityEngine;

public class AssetMissingReport : RectMonoBehaviour
{
    private NormalSceneObject3D component;
    private TriLibCore.AssetUnloader assetUnloader;
    public bool AutoCheckAsset = true;

    private void FixedUpdate()
    {
        if (AutoCheckAsset)
        {
            CheckAssetMissingAsset();
        }
    }

    public void CheckAssetMissingAsset()
    {
        if (component)
        {
            if (assetUnloader)
            {
                foreach (UnityEngine.Object n in assetUnloader.Allocations)
                {
                    // Unity's == treats destroyed objects as null; RebuildObject is called once
                    // for each missing entry, so several losses mean several rebuilds.
                    if (n == null)
                    {
                        component.RebuildObject();
                    }
                }
            }
        }
    }
    internal void SetAssetsWatcher(NormalSceneObject3D obj, TriLibCore.AssetUnloader assetUnloader)
    {
        this.component = obj;
        this.assetUnloader = assetUnloader;
    }
}
