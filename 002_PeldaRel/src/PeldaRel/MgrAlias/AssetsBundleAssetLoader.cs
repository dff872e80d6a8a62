using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PeldaRel.MgrAlias
{
    /// <summary>
    /// A resource loader over the asset bundles of one folder: bundles are loaded by their path
    /// relative to the folder and kept by that path, lowercased with forward slashes.
    /// </summary>
    public abstract class AssetsBundleAssetLoader : ResMgr.ResourceLoader
    {
        protected readonly string ResFolder;

        protected readonly Dictionary<string, AssetBundle> loadedAssetBundles = new Dictionary<string, AssetBundle>();

        protected AssetsBundleAssetLoader(string folder)
        {
            ResFolder = folder;
        }

        public override T Load<T>(string path)
        {
            Load(path, out T res);
            return res;
        }

        public abstract override bool Load<T>(string path, out T res);

        protected AssetBundle LoadAssetBundle(string path)
        {
            var bundle = AssetBundle.LoadFromFile(Path.Combine(ResFolder, path));
            loadedAssetBundles[ConvertSlash(path.ToLower())] = bundle;
            return bundle;
        }

        protected static string ConvertSlash(string path)
        {
            return path.Replace('\\', '/');
        }
    }
}
