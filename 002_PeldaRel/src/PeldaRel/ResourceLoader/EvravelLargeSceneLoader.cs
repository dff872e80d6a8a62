/*
 * Loads a large scene asset into the editor. The asset URL's ETag, or the URL's bare file name
 * when that request fails, is mapped to a stored local file. The URL's extension then picks the
 * VMap or Vscene source type. A coroutine may clear the current stage, asking the user unless told
 * not to, and then passes the file to the loader for that type.
 */
using Evravel.AnimizRest;
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using PeldaRel.AssetLoaders;
using PeldaRel.Common;
using PeldaRel.UI;
using static PeldaRelEditor;

namespace PeldaRel.ResourceLoader
{
    /// <summary>
    /// 视界大场景
    /// </summary>
    public class EvravelLargeSceneLoader : baseResourcesLoader
    {
        /// <summary>
        /// Drop ignores the hit result and loads the same way as LoadAsset.
        /// </summary>
        public override void Drop(AnimizAssetInfo asset, bool hashit, RaycastHit hitinfo)
        {
            LoadAsset(asset);
        }
        public override void LoadAsset(AnimizAssetInfo asset)
        {
            var url = asset.url;
            DownloadMgr.RequestETag(url, (e, s, _) => {
                if (!s)
                {
                    // On a failed ETag request the URL's file name without extension becomes the
                    // key, e.g. 'a/b/city.vmap' gives 'city'.
                    e = Path.GetFileNameWithoutExtension(url);
                }
                var fileName = DownloadMgr.etagToStoredFile(e);
                var displayName = asset.name;

                Action<SceneSourceType> load = (type) =>
                {
                    CoroutineProcessor.Begin(loadSceneAsync(fileName, displayName, type), "加载VMap场景中");
                };

                if (System.IO.File.Exists(fileName))
                {
                    // The extension comes from the URL, not the stored file, and only the listed
                    // capitalizations match, so '.vMap' falls to the default message.
                    string ext = Path.GetExtension(asset.url);
                    switch (ext)
                    {
                        case ".VMAP":
                        case ".vmap":
                        case ".Vmap":
                        case "VMAP":
                        case "vmap":
                        case "Vmap":
                            load(SceneSourceType.VMap);
                            break;

                        case "VSCENE":
                        case "vscene":
                        case "Vscene":
                        case ".VSCENE":
                        case ".vscene":
                        case ".Vscene":
                            load(SceneSourceType.Vscene);
                            break;

                        default:
                            HinxCor.Win32.MessageBox.ShowTopMost("无法加载的数据类型'" + ext + "' (" + displayName + ")");
                            UnityEngine.Debug.LogError("格式 '" + ext + "' 无法正常加载");
                            break;
                    }
                }
                else
                {
                    // With no stored file only a message is shown and no coroutine starts.
                    GlobalCanvas.MessageBox("导入文件出错啦", "未能找到文件, 加载场景失败");
                }
            });
            
        }

        private IEnumerator loadSceneAsync(string filename,string stageName, SceneSourceType type)
        {
            VisionStaticObject root = Editor.SceneRoot.GetSceneRootObject();
            
            if (root.ContainsNotNullStage()) {
                // 清除之前的wancai数据
                if (Editor.Setting.ignoreShowClearStageNotificateOnLoadStage == false)
                {
                    // The answer arrives through a callback, so the coroutine polls this flag once
                    // per frame until it fires. A ticked checkbox means keep showing the dialog,
                    // hence the inverted store; 'yes' is saved and reused on later loads while the
                    // dialog stays suppressed.
                    bool wait = true;
                    Action<bool, bool> callback = (yes, checkbox) => {
                        wait = false;
                        Editor.Setting.ignoreShowClearStageNotificateOnLoadStage = !checkbox;
                        Editor.Setting.ClearStageOnLoadStage = yes;
                    };

                    GlobalCanvas.MessageBox_YesNoToggle("是否卸载当前场景(3D场景)", "下次继续显示此弹窗", true, "", callback);

                    while (wait)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }

                if (Editor.Setting.ClearStageOnLoadStage)
                {
                    yield return root.Clear();
                }
             
            }

            // An empty file name ends the coroutine after any clearing, so the stage can be
            // emptied with nothing loaded and the progress bar is not cleared.
            if (string.IsNullOrEmpty(filename))
                yield break;

            // For Unknow, the type is guessed from the stored file's extension. Anything except
            // "vscene" becomes VMap.
            if (type == SceneSourceType.Unknow)
            {
                String extension = Path.GetExtension(filename);
                type = SceneSourceType.VMap;
                type = GetLoadedTypeFor(extension);
            }

            var loader = SceneLoaderAttribute.GetLoader(type);
            if (loader != null)
            {
                yield return loader.loadAdditveStaticSceneAsync(filename, root, stageName);
            }
            else
            {
                HinxCor.Win32.MessageBox.ShowTopMost(string.Format("不支持的类型({0}),未能导入:{1}", type, filename));
            }
            // Runs after the loader finishes or after the unsupported-type message.
            Editor.Utility.ClearProgressBar();
            yield break;
        }
        /// <summary>
        /// Case-insensitive, with or without dot: '.VScene' gives Vscene; empty, null or any other
        /// extension gives VMap.
        /// </summary>
        private static SceneSourceType GetLoadedTypeFor(string extension)
        {
            if (string.IsNullOrEmpty (extension))
                return SceneSourceType.VMap;

            extension = extension.ToLower();
            if (extension == "vscene" || extension == ".vscene")
                return SceneSourceType.Vscene;

            return SceneSourceType.VMap;
        }
    }
}
