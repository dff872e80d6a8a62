/*
 * Base for editors that place assets in the scene. The constructor registers loaders keyed by
 * asset ID and fills cloudResource from the subclass's GetAssets, which therefore runs before the
 * subclass constructor body and can only use state that is ready by then; subclasses add further
 * loaders afterwards. Activation publishes cloudResource to the resource panel. An import resolves
 * the panel's current ID to a loader from this dictionary and otherwise falls back to the scene
 * root's custom loaders.
 */
using CalraRio.Unity;
using Evravel.AnimizRest;
using System.Collections.Generic;
using System.Linq;
using PeldaRel.AssetLoaders;
using PeldaRel.BuildBoard;
using PeldaRel.Properties.Core;
using PeldaRel.ResourceLoader;
using PeldaRel.UI;

namespace PeldaRel
{
    abstract class ConstructionEditor : MovieDirectorEditorBase
    {
        protected const string NEW_SKYBOX = "5pcmmigkbs";
        protected const string NEW_FX = "tdei1b0goj";

        protected abstract IEnumerable<mResources> GetAssets();
        protected override int L => 425;
        protected override int R => 300;
        public bool AllowHitestSelect = true;
        public List<mResources> cloudResource = new List<mResources>();
        protected Dictionary<string, baseResourcesLoader> loaders = new Dictionary<string, baseResourcesLoader>();
        public ConstructionEditor() : base()
        {
            // One ModelObjectLoader instance serves three IDs, so doHittest and PreservedFile set
            // through one ID are seen through the others.
            ModelObjectLoader loader = new ModelObjectLoader();
            loaders.Add("object", loader);
            loaders.Add("3dobject", loader);
            loaders.Add("3dobject-sp", loader);
            loaders.Add("fx", new ParticleSystemLoader());
            loaders.Add("white-board", new BuildBoardLoader());
            cloudResource.AddRange(GetAssets());
        }


        internal override void OnActiveEditor()
        {
            PeldaRelEditor.Editor.UI.ResourcePanel.UpdateResources(cloudResource.ToArray());
        }

        public bool TryGetLoader(string cid, out baseResourcesLoader loader)
        {
            if (loaders.ContainsKey(cid))
            {
                loader = loaders[cid];
                return true;
            }
            loader = null;
            return false;
        }


        public virtual void ImportAsset(AnimizAssetInfo asset, string preservefile, bool hittest = false)
        {

            var id = PeldaRelEditor.Editor.UI.ResourcePanel.CurrentResources.AssetID;
            EvravelDebug.Tips("从配置好的加载器中加载素材, 可选加载器有(ConstructEditor.Loaders)和(SceneRoot.Loaders)");
            ImportAssetWithAssetID(asset, id, preservefile, hittest);
        }


        public virtual void ImportAssetWithAssetID(AnimizAssetInfo asset, string cid, string preservefile, bool hittest = false)
        {
            // Both loader settings are written on every call, so a shared loader does not carry a
            // previous import's hit-test flag or preserved file into this one.
            if (TryGetLoader(cid, out var loader))
            {
                loader.doHittest = hittest;
                loader.PreservedFile = preservefile;
                if (hittest)
                {

                    // With hit testing the asset is dropped at the location returned by the cursor
                    // hit test; otherwise the loader's own LoadAsset places it.
                    PeldaRelEditor.Editor.CameraModule.RunHitTestByCursor(out var location, 10);
                    loader.Drop(asset, true, location);
                }
                else
                {
                    loader.LoadAsset(asset);
                }
            }
            else
            {
                // IDs with no registered loader, such as role or audio from SceneEditor, go to the
                // scene root's custom loaders; a missing editor or loader is logged and nothing is
                // loaded.
                var editor = PeldaRelEditor.Editor?.SceneRoot;//获取当前编辑器中的场景
                if (editor == null)
                {
                    EvravelDebug.LogError("编辑器尚未准备好, 无法加载资料");
                    return;
                }
                //从场景对象的自定义加载器中获取加载器
                IAssetLoader customLoader = editor.GetCustomLoader(cid);

                if (customLoader != null)
                {
                    if (hittest)
                    {
                        customLoader.loadWithHittest(asset, preservefile);
                    }
                    else
                    {
                        customLoader.load(asset, preservefile);
                    }
                }
                else
                {
                    EvravelDebug.LogError($"{cid} 无法正常加载");
                }
            }
        }

        public override void OnClickSceneView()
        {
            // Selection here uses a ray from the scene viewport and can be switched off through
            // AllowHitestSelect.
            if (!AllowHitestSelect) return;
            var ray = PeldaRelEditor.Editor.CameraModule.SceneViewPortToRay;
            PeldaRelEditor.Editor.Interactable.DoRaycastSelect(ray);
        }
    }
}
