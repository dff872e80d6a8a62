/*
 * Provides two asset loaders. privateResourceAssetLoader forwards to Resources.Load.
 * EwbAssetLoader loads every non-manifest file under a folder as an asset bundle at construction.
 * Its Load then finds a loaded bundle keyed by the lowercased, slash-converted path and loads the
 * asset named by the path's last segment.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Rendering;

namespace PeldaRel.MgrAlias
{
    class privateResourceAssetLoader : ResMgr.ResourceLoader
    {
        public override T Load<T>(string path) 
        {
            return Resources.Load<T>(path);

        }
    }

    public class EwbAssetLoader : AssetsBundleAssetLoader
    {
        internal List<AssetBundle> managed = new List<AssetBundle>();
        public EwbAssetLoader(string folder) : base(folder)
        {
            foreach (var file in Directory.GetFiles(folder,"*.*",SearchOption.AllDirectories))
            {
                if (!file.EndsWith(".manifest"))
                {

                    // The bundle path is the part after ResFolder plus one separator; e.g.
                    // ".../res/ui/a" with ResFolder "res" gives "ui/a".
                    var path = file.Substring(file.IndexOf(ResFolder) + ResFolder.Length + 1);
                    var finded = LoadAssetBundle(path);
                    managed.Add(finded);
                }

            }
        }

        public override bool Load<T>(string path, out T res)
        {
            res = default;

            path = ConvertSlash(path.ToLower());

            var name = Path.GetFileName(path);
            //只适用于static资源。
            if (!string.IsNullOrEmpty(path))
            {
               
                AssetBundle ab=null;

                if (loadedAssetBundles.ContainsKey(path))
                {
                    ab = loadedAssetBundles[path];
                    res = ab.LoadAsset<T>(name);

                    // Falls back for component types stored as a GameObject asset, taking the
                    // component from it.
                    if (res == null && ab.Contains(name))
                    {
                        var obj = ab.LoadAsset<GameObject>(name);
                        res = obj?.GetComponent(typeof(T)) as T;
                    }
                    // Returns true whenever a bundle is found, even if res stays null; false means
                    // no bundle was loaded for the path.
                    return true;
                }
            }
            return false;
        }
    }
}
