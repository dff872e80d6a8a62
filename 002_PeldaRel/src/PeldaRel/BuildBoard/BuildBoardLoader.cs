/*
 * Turns an online asset into a whiteboard in the scene. Drop finds the locally stored file for the
 * asset's url, keyed by its ETag, and starts a coroutine for it. LoadWhiteBoardAsync loads that
 * file as an asset bundle, puts a copy of its first GameObject under the level-art root, and
 * passes the controller from BuildBoard.Prepare to a callback. LoadWhiteBoardFromResAsync uses
 * that callback to place the board at the hit point, turned to face the editor camera. A shared
 * static list lets only one coroutine at a time load a given file path.
 */
using Evravel.AnimizRest;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PeldaRel.ResourceLoader;

namespace PeldaRel.BuildBoard
{
    internal class BuildBoardLoader : baseResourcesLoader
    {
        /// <summary>
        /// Asks DownloadMgr for the url's ETag and maps it to a stored file path. If that file
        /// exists, it starts the load coroutine, labelled with the asset name. If not, it shows a
        /// message box and nothing is placed.
        /// </summary>
        public override void Drop(AnimizAssetInfo asset, bool hashit, RaycastHit hitinfo)
        {
            /*
            each animiz assets has a direct link address.
            */
            var url = asset.url;
            DownloadMgr.RequestETag(url,
                (etag, success, str) =>
                {
                    if (!success)
                    {
                        // If the ETag request fails, the url's file name without extension becomes
                        // the key, so ".../abc.bundle" gives "abc".
                        etag = System.IO.Path.GetFileNameWithoutExtension(url);
                    }
                    var file = DownloadMgr.etagToStoredFile(etag);
                    var name = asset.name;
                    if (System.IO.File.Exists(file))
                    {
                        CoroutineProcessor.Begin(LoadWhiteBoardFromResAsync(file, name, hitinfo, asset), "加载白板-" + name);
                    }
                    else
                    {
                        UI.GlobalCanvas.MessageBox("导入文件出错啦", "未能找到文件, 加载场景失败");
                    }
                });
        }

        /// <summary>
        /// Gets the deploy location from the scene root and drops the asset there as if it had been
        /// dropped by hand.
        /// </summary>
        public override void LoadAsset(AnimizAssetInfo asset)
        {
            var hitinfo = global::PeldaRelEditor.Editor.SceneRoot.ComputeScreenDeploySceneLocation(5f);
            Drop(asset, true, hitinfo);
        }

        /// <summary>
        /// Paths whose bundles are loading right now, shared by every coroutine. A path is added
        /// before its bundle load starts and is removed in the finally block of
        /// LoadWhiteBoardAsync.
        /// </summary>
        private static List<string> currentLodingAbfile = new List<string>();

        internal static IEnumerator LoadWhiteBoardFromResAsync(string file, string displayName, RaycastHit hitinfo, AnimizAssetInfo asset)
        {
            yield return LoadWhiteBoardAsync(file, displayName, ctrl =>
                    {

                        var newboard = ctrl.gameObject;
                        newboard.transform.position = hitinfo.point;

                        newboard.transform.localScale = Vector3.one;

                        // The direction runs from the hit point toward the editor camera, so
                        // LookRotation turns the board's forward axis to face the viewer.
                        var dirFromContorller = (global::PeldaRelEditor.Editor.CameraModule.EditorCamera.transform.position - hitinfo.point);

                        var heading = dirFromContorller.normalized;
                        var quaternion_look_at_camera = Quaternion.LookRotation(heading);

                        var rotation_euluer = quaternion_look_at_camera.eulerAngles;

                        // Clearing pitch and roll keeps only the yaw, so the board stays upright
                        // even when the camera looks down on it.
                        rotation_euluer.x = 0;
                        rotation_euluer.z = 0;

                        newboard.transform.rotation = Quaternion.Euler(rotation_euluer);

                        // The origin asset and file are stored only after the board has been
                        // placed.
                        ctrl.SetOriginAsset(asset);
                        ctrl.SetRelativeFile(file);
                    });
        }

        internal static IEnumerator LoadWhiteBoardAsync(string file, string displayName, Action<BuildBoardController> callback)
        {
            // Coroutines run on the main thread, so the check and the Add below happen with no
            // other coroutine in between. A second request for the same path waits here frame by
            // frame until the first one finishes.
            while (currentLodingAbfile.Contains(file))
            {
                yield return new WaitForEndOfFrame();
            }
            currentLodingAbfile.Add(file);

            var bundle_ao = AssetBundle.LoadFromFileAsync(file);
            yield return bundle_ao;

            try
            {
                var bundle = bundle_ao.assetBundle;
                // Only assets[0] is used as the root; any other GameObjects in the bundle are
                // ignored.
                var assets = bundle.LoadAllAssets<GameObject>();
                if (assets != null && assets.Length > 0)
                {
                    var assetWorldRoot = assets[0];
                    var artRoot = global::PeldaRelEditor.Editor.SceneRoot.Levelart;

                    var newLevel = GameObject.Instantiate(assetWorldRoot, artRoot);
                    // Unload(false) frees the bundle but keeps the objects already loaded from it,
                    // so the new instance still works.
                    bundle.Unload(false);
                    newLevel.name = displayName;

                    var ctrl = global::PeldaRelEditor.Editor.BuildBoard.Prepare(newLevel);
                    callback(ctrl);

                    yield break;
                }

                UI.GlobalCanvas.MessageBox("导入文件出错啦", "未能找到实例化根节点");
                yield break;

            }
            catch (Exception ex)
            {
                // If the bundle failed to load, reading it throws here, and the exception goes to
                // Program.HandleException. The callback is then never called.
                Program.HandleException(ex);
            }

            finally
            {
                // Runs on every exit, so coroutines waiting on this path can go on.
                currentLodingAbfile.Remove(file);
            }
        }
    }
}
