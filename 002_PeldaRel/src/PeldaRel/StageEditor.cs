/*
 * Editor mode for the static stage with no bottom panel. It adds scene and skybox loaders to the
 * shared ones, so the scene, 3dobject, 3dobject-sp and skybox IDs it offers all resolve to
 * registered loaders. It takes properties from the global editor and passes VMap import and export
 * to the scene root.
 */
using CalraRio.Unity;
using Evravel.AnimizRest;
using System.Collections.Generic;
using PeldaRel.Properties.Core;
using PeldaRel.ResourceLoader;
using PeldaRel.UI;

namespace PeldaRel
{
    class StageEditor : ConstructionEditor
    {
        protected override int B => 0;

        public StageEditor() : base()
        {
            loaders.Add("scene", new EvravelLargeSceneLoader());
            loaders.Add("skybox", new SkyboxLoader());
        }

        protected override IEnumerable<mResources> GetAssets()
        {
            // The first entry is created with its default settings only.
            return new mResources[] {
                new AmzMapAssset() ,
                new AmzAssset
                {
                    Name ="场景",
                    AllowImport = false,
                    type = EvravelAssetType.MAP,
                    AssetID = "scene",
                    Icon ="3d-scene"
                },
                new AmzAssset
                {
                    Name = "素材",
                    BestFitScale = true,
                    type = EvravelAssetType.PACKAGE,
                    AllowImport = false,
                    AssetID = "3dobject",
                    Icon ="3d-object"
                },
                new AmzAssset
                {
                    Name = "精选",
                    AllowImport = false,
                    BestFitScale = true, 
                    type = EvravelAssetType.CNPROD3D,
                    AssetID = "3dobject-sp",
                    Icon ="3d-object-sp"
                },
                new AmzAsssetCustom
                {
                    Name = "天空",
                    AllowImport = false,
                    type = EvravelAssetType.SKYBOX,
                    assetid = NEW_SKYBOX,
                    AssetID = "skybox",
                    Icon = "3d-skybox"
                }
               

            };
        }

        public override IProperty[] GetProperties()
        {
            return PeldaRelEditor.Editor.GetProperties();
        }

        public void ExportVMapFromFile()
        {
            // Exports what is in the scene now: the scene root's objects are gathered and passed
            // to its export call.
            var sceneMaps = PeldaRelEditor.Editor.SceneRoot.GetSceneRootObject();
            
            PeldaRelEditor.Editor.SceneRoot.UserExport_StaticSceneVmap(sceneMaps);
        }

        public void ImportVMapFromFile()
        {
            // Import is handled entirely by the scene root.
            PeldaRelEditor.Editor.SceneRoot.ImportVMapFromFile();
        }
    }
}
