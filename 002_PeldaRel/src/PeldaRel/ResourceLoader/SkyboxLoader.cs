/*
 * Loads a skybox material from an asset bundle file and passes it, with the file path, asset name
 * and thumbnail URL, to the editor's skybox module. The file is PreservedFile when it exists, else
 * a local file from DownloadMgr. A coroutine polls the bundle request once per frame under a
 * progress bar, then uses the first Material the bundle yields.
 */
using Ionic.Zip;
using Evravel.AnimizRest;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace PeldaRel.ResourceLoader
{
    public class SkyboxLoader : baseResourcesLoader
    {

        /// <summary>
        /// Drop ignores the hit and loads as LoadAsset does.
        /// </summary>
        public override void Drop(AnimizAssetInfo asset, bool hashit, RaycastHit hitinfo)
        {
            LoadAsset(asset);
        }

        public override void LoadAsset(AnimizAssetInfo asset)
        {
            if (string.IsNullOrEmpty(PreservedFile) || !File.Exists(PreservedFile))
            {
                LoadFromTestedAssetName(asset);
            }
            else
            {
                CoroutineProcessor.Begin(asyncLoadMaterialAnSetmat(PreservedFile, asset), "");
            }
        }

        private void LoadFromTestedAssetName(AnimizAssetInfo asset)
        {
            if (DownloadMgr.tryAssetToLocalFile(asset, out var localFileName))
            {
                CoroutineProcessor.Begin(asyncLoadMaterialAnSetmat(localFileName, asset), "");
            }
            else
            {
                NotFileFoundError(asset, "天空盒子");
            }
        }

        private IEnumerator asyncLoadMaterialAnSetmat(string localFileName, AnimizAssetInfo asset)
        {

            UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(localFileName);
            var  ao = request.SendWebRequest();
            // Each frame updates the progress bar until the request finishes, whether it succeeded
            // or not.
            while (!ao.isDone)
            {
                var progress = ao.progress;
                Editor.Utility.DisplayProgressBar("加载中", "正在加载天空盒子 " + asset.name, progress);
                yield return new WaitForEndOfFrame();
            }

            Editor.Utility.ClearProgressBar();
            yield return new WaitForEndOfFrame();


            string error = "";
            if (!string.IsNullOrEmpty(request.error))
            {
                Program.HandleException(request, "加载天空盒子");
                error = request.error;
            }
            else
            {
                AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(request);
                if (bundle != null)
                {
                    // Only the first material returned is used; any others are ignored.
                    Material[] mats = bundle.LoadAllAssets<Material>();
                    if (mats != null && mats.Length > 0)
                    {

                        Material skybox = mats[0];
                        // Unloading with false keeps the loaded material alive after the bundle is
                        // freed, and the next yield waits one frame before applying it.
                        bundle.Unload(false);
                        yield return null;
                        SetMaterial(skybox, localFileName, asset.name,asset.thumbnail);
                        yield break;
                    }
                    else
                    {
                        error = "无法从天空盒子的数据包中加载对应的天空盒子材质";
                        bundle.Unload(false);
                    }
                }
                else
                {
                    error = "打包内容为空, 或者版本不对无法加载";
                }
            }
            // Reached after a request error, a null bundle or a bundle with no materials; the
            // detail is logged when set.
            PeldaRel.UI.GlobalCanvas.MessageBox("加载出错了", "内容已经加载了,但是无法从已经加载里面的内容里面找到或者生成天空盒子,文件似乎有错误");
            if (!string.IsNullOrEmpty(error))
            {
                EvravelDebug.LogError(error);
            }
        }

        private void SetMaterial(Material skyboxMaiterl, string localFile,string name,string thumbUrl)
        {
            Editor.SkyboxModule.SetSkyboxModule(skyboxMaiterl, localFile, name, thumbUrl);
        }
    }
}
