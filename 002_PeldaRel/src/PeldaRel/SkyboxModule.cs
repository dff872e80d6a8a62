/*
 * Keeps the skybox configuration last chosen or loaded and hands the material to the camera module
 * to display. A user choice records a new SkyboxConf keyed by the MD5 of the local file and
 * applies the material at once. Reloading from a saved SkyboxConf looks that MD5 up in the current
 * scene's links to get a bundle location, then fetches the material in a coroutine before applying
 * it. Touch only replaces the stored configuration, and GetSkyboxConfig returns whatever was
 * stored last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using CalraRio.Unity;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

using Vision.MovieDirector;

using PeldaRel.Common;
using PeldaRel.Datas;
using PeldaRel.EditorUI;
using PeldaRel.Module.Core;
using PeldaRel.UI;
using PeldaRel.UI.Setting;
using PeldaRel.UI.TTS;

using static PeldaRelEditor;

using Object = UnityEngine.Object;

namespace PeldaRel
{
    public class SkyboxModule : EditorModule
    {

        /// <summary>
        /// Null until SetSkyboxModule, ReloadFrom or Touch stores a configuration.
        /// </summary>
        SkyboxConf lastSkybox;
        internal VisionFile GetSkyboxConfig()
        {
            return lastSkybox;
        }

        /// <summary>
        /// 这是用户直接触发的天空盒子配置。
        /// </summary>
        /// <param name="skyboxMaiterl"></param>
        /// <param name="localFile"></param>
        public void SetSkyboxModule(Material skyboxMaiterl, string localFile, string name, string thumbUrl)
        {
            //先设置片段。
            lastSkybox = new SkyboxConf()
            {
                Title = name,
                thumbnailFile = thumbUrl,
                md5 = AssetDatabase.CurrentScene.CheckMD5ForFile(localFile)
            };

            Editor.CameraModule.SetSkyboxModule(skyboxMaiterl, localFile, name, thumbUrl);
        }

        /// <summary>
        /// 只加载文件信息中的纹理。
        /// </summary>
        /// <param name="file"></param>
        internal void ReloadFrom(SkyboxConf file)
        {
            lastSkybox = file;
            // A missing link gives a null url, which the coroutine logs before stopping without
            // touching the camera.
            string bundleUrl = AssetDatabase.CurrentScene.GetLink(file.md5)?.originFileName;

            CoroutineProcessor.Begin(AsyncLoadMaterialAnSetmat(bundleUrl, file.Title, file.thumbnailFile), "加载天空盒子");

            EvravelDebug.Tips("load an skybox material.");


        }

        IEnumerator AsyncLoadMaterialAnSetmat(string bundleUrl, string title, string thumbUrl)
        {

            if (string.IsNullOrEmpty(bundleUrl))
            {
                EvravelDebug.Log("目标为空, 无法加载为天空盒子");
                yield break;
            }

            UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(bundleUrl);
            yield return request.SendWebRequest();
            AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(request);
            if (bundle == null)
            {
                EvravelDebug.LogWarning($"Can NOT Find '{bundleUrl}'");
                yield break;
            }

            var objs = bundle.LoadAllAssets<Material>();
            // The first Material in the bundle becomes the skybox; unloading with false frees the
            // bundle but keeps the loaded material usable.
            Material skybox = objs[0];

            bundle.Unload(false);

            yield return null;


            Editor.CameraModule.SetSkyboxModule(skybox, bundleUrl, title, thumbUrl);
        }

        internal void Touch(SkyboxConf file)
        {
            // A configuration with a null or empty MD5 is ignored, so the previous one stays
            // stored.
            if (!string.IsNullOrEmpty(file?.md5))
            {
                lastSkybox = file;
            }

        }
    }

}
