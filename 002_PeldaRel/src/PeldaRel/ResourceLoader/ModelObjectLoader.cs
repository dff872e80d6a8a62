/*
 * Loads 3D model assets through two paths. Drop works out a format string and starts a coroutine
 * that finds the scene loader for it and locates the model file. On success that coroutine parents
 * the created object under the dynamic root at the hit point, records it in history and selects
 * it. LoadAsset instead passes the local file with its format and md5 to the scene root's
 * ImportFile. Both prefer PreservedFile when it exists and otherwise use a local file from
 * DownloadMgr.tryAssetToLocalFile.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using PeldaRel.AssetLoaders;
using PeldaRel.Common;
using PeldaRel.UI;
using static PeldaRelEditor;
using System.Diagnostics;
using Evravel.AnimizRest;
using UnityEngine.Networking;
using Ionic.Zip;
using ZipFile = Ionic.Zip.ZipFile;

namespace PeldaRel.ResourceLoader
{
    /// <summary>
    /// 模型对象加载器
    /// </summary>
    public class ModelObjectLoader : baseResourcesLoader
    {
        public override void Drop(AnimizAssetInfo asset, bool hashit, RaycastHit hitinfo)
        {
            var ext = "zip";

            // Any exception in this detection, such as one from a null url, is swallowed and
            // leaves ext as 'zip'.
            try
            {
                if (ZipFile.IsZipFile(PreservedFile))
                {
                    ext = "zip";
                }
                if (!string.IsNullOrEmpty(asset.profile?.format))
                {
                    ext = asset.profile.format;
                }
                else
                {
                    // Without a profile format, the text after the URL's last dot is used:
                    // '.../chair.fbx' gives 'fbx'; a URL with no dot gives the whole URL.
                    ext = asset.url.Substring(asset.url.LastIndexOf('.') + 1);
                }

            }
            catch (Exception) { }

            EvravelDebug.LogError("预计加载文件为:" + ext);
            // The detected format chooses the scene loader, and PreservedFile, or the cached
            // download when it is missing, is the file that gets loaded.
            CoroutineProcessor.Begin(loadObjectAsync(ext, asset, hitinfo), "加载3D对象_" + asset.name);
        }

        private IEnumerator loadObjectAsync(String fileExt, AnimizAssetInfo asset, RaycastHit info)
        {
            EvravelDebug.Tips("开始加载3D对象");
            // The loader is looked up by the format string; when there is none, only an error
            // message is shown.
            var loader = Editor.SceneRoot.GetLoader(fileExt);
            if (loader != null)
            {
                EvravelDebug.Tips("loader已经加载完毕, 准备启动");

                var assetName = asset.name;
                var modelFile = PreservedFile;
                // When DownloadMgr cannot supply a file either, the missing file is reported and
                // the coroutine ends.
                if (string.IsNullOrEmpty(modelFile) || !File.Exists(modelFile))
                {
                    if (!DownloadMgr.tryAssetToLocalFile(asset, out modelFile))
                    {
                        NotFileFoundError(asset, "3D模型");
                        yield break;
                    }
                }
                var extension = fileExt;
                Action<bool, NormalSceneObject3D> callback = (su, com) =>
                {
                    // The progress bar is cleared whether or not the load succeeded.
                    Editor.Utility.ClearProgressBar();
                    if (su)
                    {
                        // Stores the file path and format on the object, which is then parented
                        // before taking the world hit point, recorded in history and selected.
                        com.SetSourceInfo(modelFile, extension);          // 3D对象源头信息
                        com.transform.SetParent(Editor.SceneRoot.DynamicRoot); // 挂到節點上面
                        com.transform.position = info.point;
                        Editor.History.RegisterCreatedObjects(com);         // 寫入操作历史
                        Editor.Select(com);                                       // 设置为当前对象
                        EvravelDebug.Tips("3D对象加载完毕," + assetName);
                    }
                    else
                    {
                        GlobalCanvas.MessageBox("加载对象除了一点错误", "加载失败, 未知原因");
                    }
                };
                Action<string, float> onProgress = (log, progress) =>
                {
                    // progress is a 0 to 1 fraction; the '%' format multiplies by 100, so 0.456
                    // shows as '45.6 %'.
                    Editor.Utility.DisplayProgressBar("对象加载中, 请稍后", "加载 '" + assetName + "' 中," + progress.ToString("0.## %"), progress);
                    EvravelDebug.Tips(string.Format("load {0} {1} , {2}", assetName, progress, log));
                };

                yield return loader.LoadAsync(modelFile, callback, assetName, onProgress);
            }
            else
            {
                GlobalCanvas.MessageBox("加载错误", "无法加载的模型类型," + fileExt);
            }
        }

        public override void LoadAsset(AnimizAssetInfo asset)
        {
            // LoadAsset skips the format loader lookup and hands off to ImportFile instead.
            if (string.IsNullOrEmpty(PreservedFile) || !File.Exists(PreservedFile))
            {
                LoadFromTestedAssetName(asset);
            }
            else
            {
                loadAsset(asset, PreservedFile);
            }
        }

        private void LoadFromTestedAssetName(AnimizAssetInfo asset)
        {
            if (DownloadMgr.tryAssetToLocalFile(asset, out var localFileName))
            {
                loadAsset(asset, localFileName);
            }
            else
            {
                NotFileFoundError(asset, "3D模型");
            }
        }

        /// <summary>
        /// The format follows the same rule as Drop, without the zip check. The md5 and asset go to
        /// ImportFile with an empty completion callback, so nothing further happens here after
        /// import.
        /// </summary>
        private static void loadAsset(AnimizAssetInfo asset, string fileName)
        {
            var file = new FileInfo(fileName);
            var fname = file.FullName;
            var ext = "zip";
            var tmd5 = asset.md5;
            try
            {
                // 优先选取数据中的格式，如果没有的话，就选取文件名中的格式
                if (!string.IsNullOrEmpty(asset.profile?.format))
                {
                    ext = asset.profile.format;
                }
                else
                {
                    ext = asset.url.Substring(asset.url.LastIndexOf('.') + 1);
                }

            }
            catch (Exception) { }

            var scene = Editor.SceneRoot;
            // Existence is checked again on the full path, so a missing file only logs an error
            // with the md5.
            if (File.Exists(fname))
            {
                scene.ImportFile(fname, () =>
                {
                }, ext,tmd5, asset);
            }
            else
            {
                UnityEngine.Debug.LogError("未找到本地文件:" + tmd5 + "," + fname);
            }
        }
    }
}
