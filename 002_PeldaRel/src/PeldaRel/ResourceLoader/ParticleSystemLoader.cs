/*
 * Creates particle effects from local bundle files. Both entry points use PreservedFile when it
 * exists, otherwise a local file from DownloadMgr. A hit point is turned into a transform with
 * unit scale and zero rotation. The FX particle manager creates the object, which is then named
 * after the asset and added to the FX module. Drop places it at the drop hit, LoadAsset at the
 * screen deploy point.
 */
using System.IO;
using UnityEngine;
using PeldaRel.Common;
using PeldaRel.UI;
using static PeldaRelEditor;
using Evravel.AnimizRest;

namespace PeldaRel.ResourceLoader
{
    /// <summary>
    /// 特效对象加载
    /// </summary>
    public class ParticleSystemLoader : baseResourcesLoader
    {
        public override void Drop(AnimizAssetInfo asset, bool hashit, RaycastHit hitinfo)
        {
            if (string.IsNullOrEmpty(PreservedFile) || !File.Exists(PreservedFile))
            {
                LoadFromTestedAssetName(asset, hitinfo);
            }
            else
            {
                loadAssetOnFile(asset, PreservedFile, hitinfo);
            }
        }

        public override void LoadAsset(AnimizAssetInfo asset)
        {
            // The deploy point is computed before the file checks, so it is computed even when the
            // file turns out to be missing.
            var location = Editor.SceneRoot.ComputeScreenDeploySceneLocation(10);
            if (string.IsNullOrEmpty(PreservedFile) || !File.Exists(PreservedFile))
            {
                LoadFromTestedAssetName(asset, location);
            }
            else
            {
                loadAssetOnFile(asset, PreservedFile, location);
            }
        }

        private void LoadFromTestedAssetName(AnimizAssetInfo asset, RaycastHit hitinfo)
        {
            if (DownloadMgr.tryAssetToLocalFile(asset, out var localFileName))
            {
                loadAssetOnFile(asset, localFileName, hitinfo);
            }
            else
            {
                NotFileFoundError(asset, "特效对象");
            }
        }

        private static void loadAssetOnFile(AnimizAssetInfo asset, string fileName, RaycastHit info)
        {
            loadAssetOnFile(asset, fileName, new TransformData() { Position = info.point, Scale = Vector3.one, EulerAngles = Vector3.zero });
        }
        private static void loadAssetOnFile(AnimizAssetInfo asset, string fileName, TransformData location = default)
        {
            // The bundle resource is built from the md5 the current scene's asset database reports
            // for this file, not from the path itself.
            PeldaRel.Common.AssetDatabase.CurrentScene.tryGetResource(fileName, out var path, out var md55);
            ResourceContentParticleLocalBundle res = new ResourceContentParticleLocalBundle(md55, asset.name);
            var prefab = res.GetPrefab();

            var ps = prefab.GetComponentInChildren<ParticleSystem>();
            // Without a ParticleSystem the user is warned, but the effect is still created below.
            if (!ps)
            {
                GlobalCanvas.MessageBox("导入出错", "非法对象");
                EvravelDebug.LogWarning("無法正確創建特效對象：" + fileName);
            }


            var gameObj = Editor.FxModule.ParticleManager.CreateParticle(res, location);
            gameObj.name = asset.name;
            Editor.FxModule.AddFx(gameObj);
        }
    }
}
