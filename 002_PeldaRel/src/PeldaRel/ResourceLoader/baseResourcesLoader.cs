/*
 * Base for asset loaders: subclasses implement LoadAsset for a plain load and Drop for a drop with
 * a raycast hit. The loaders here prefer PreservedFile, a local path, over a DownloadMgr file
 * whenever that path exists.
 */
using Evravel.AnimizRest;
using UnityEngine;
using PeldaRel.Common;
using static PeldaRelEditor;

namespace PeldaRel.ResourceLoader
{
    public abstract class baseResourcesLoader
    {
        public string PreservedFile;
        public bool doHittest = false;
        public abstract void LoadAsset(AnimizAssetInfo asset);
        public abstract void Drop(AnimizAssetInfo asset, bool hashit, RaycastHit hitinfo);




        protected virtual  void NotFileFoundError(AnimizAssetInfo asset,string type, string file="") 
        {
            // The message always shows; the expected location is logged only when file is given.
            PeldaRel.UI.GlobalCanvas.MessageBox("加载错误", "无法找到文件:" + asset.name + "," + type);
            EvravelDebug.LogError("调用了加载模块, 但是无法找到文件");
            if (!string.IsNullOrEmpty(file))
            {
                EvravelDebug.LogError("资源应该在" + file);
            }
        }

    }
}
