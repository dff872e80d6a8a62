using System;
using System.Collections;
using Evravel.AnimizRest;
using UnityEngine;

namespace PeldaRel
{
    /// <summary>
    /// Loads one kind of asset (its type key) into the scene: an online asset or a saved static
    /// object from its local file, placed at the cursor hit or not, or a file as a component.
    /// </summary>
    public interface IAssetLoader
    {
        string type { get; }

        void load(AnimizAssetInfo asset, string preservefile);

        void load(VisionStaticObjectInfo asset, string preservefile);

        void loadWithHittest(AnimizAssetInfo asset, string preservefile);

        IEnumerator LoadAsync<T>(string file, Action<bool, T> callback, string name, Action<string, float> onprogress) where T : Component;
    }
}
