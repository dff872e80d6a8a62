/*
 * Loads post-processing profiles from an asset bundle file and hands them to the PostProcessingMgr
 * editor module. A single profile is applied, several are offered for drop selection, and the file
 * path is stored with the manager. The file is PreservedFile when it exists, otherwise a local
 * file from DownloadMgr, or any path given to BeginLoadFilterFromFile. Loading runs as a coroutine
 * with a progress bar.
 */
using Ionic.Zip;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering.PostProcessing;
using PeldaRel.Common;
using PeldaRel.UI;
using static PeldaRelEditor;
using Evravel.AnimizRest;

namespace PeldaRel.ResourceLoader
{
    class PostProcessingFilterLoader : baseResourcesLoader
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
                CoroutineProcessor.Begin(asyncLoadMaterialAnSetmat(PreservedFile, asset.name), "");
            }
        }


        private void LoadFromTestedAssetName(AnimizAssetInfo asset)
        {
            if (DownloadMgr.tryAssetToLocalFile(asset, out var localFileName))
            {
                CoroutineProcessor.Begin(asyncLoadMaterialAnSetmat(localFileName, asset.name), "");
            }
            else
            {
                NotFileFoundError(asset, "视频滤镜");
            }
        }

        public void BeginLoadFilterFromFile(string file, string title)
        {
            CoroutineProcessor.Begin(asyncLoadMaterialAnSetmat(file,title), "");
        }

        private IEnumerator asyncLoadMaterialAnSetmat(string preservedFile, string title)
        {
            // Starts the work one frame after the coroutine begins.
            yield return null;



            UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(preservedFile);
            var ao = request.SendWebRequest();

            // Polled once per frame; progress runs from 0 to 1 while the bundle loads.
            while (!ao.isDone)
            {
                Editor.Utility.DisplayProgressBar("加载中", "正在加载视频滤镜 " + title, ao.progress);
                yield return new WaitForEndOfFrame();
            }

            Editor.Utility.ClearProgressBar();
            yield return new WaitForEndOfFrame();


            string error = "";
            if (!string.IsNullOrEmpty(request.error))
            {
                Program.HandleException(request, "加载视频滤镜");
                error = request.error;
            }
            else
            {
                AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(request);
                if (bundle != null)
                {

                    if (Editor.TryGetEditorModule<PostProcessingMgr>(out var mgr))
                    {
                        try {
                            var all = bundle.LoadAllAssets<PostProcessProfile>();
                            // With zero profiles only a message is shown, yet the file is still
                            // stored and the coroutine ends without the general error box below.
                            switch (all.Length)
                            {
                                case 0:
                                    GlobalCanvas.MessageBox("失败", "没能正确加载滤镜,错误:ab_loaded_no_ppv_volume.");
                                    break;
                                case 1:
                                    mgr.SetVolume(all[0]);
                                    break;
                                default:
                                    mgr.SetDropSelectVolume(all);
                                    break;
                            }
                            mgr.SetReserveFile(preservedFile);
                            // Unloading with false frees the bundle but keeps the loaded profiles,
                            // so the manager's references stay usable.
                            bundle.Unload(false);
                        }
                        catch (Exception e)
                        {

                            // An exception is reported and the coroutine still ends at the yield
                            // break below, skipping the general error box.
                            Program.HandleException(e);
                        }
                        yield break;
                    }
                    else
                    {
                        GlobalCanvas.MessageBox("失败", "没能正确加载滤镜,错误:no_post_process_mgr");
                        error = "无法从视频滤镜的数据包中加载对应的视频滤镜材质";
                        bundle.Unload(false);
                    }
                }
                else
                {
                    error = "打包内容为空, 或者版本不对无法加载";
                }
            }

            // Reached after a request error, a null bundle or a missing manager; the general box
            // follows any specific one, and the detail is logged when set.
            GlobalCanvas.MessageBox("加载出错了", "内容已经加载了,但是无法从已经加载里面的内容里面找到或者生成视频滤镜,文件似乎有错误");
            if (!string.IsNullOrEmpty(error))
            {
                EvravelDebug.LogError(error);
            }
        }
    }
}
