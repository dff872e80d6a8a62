/*
 * Editor mode for scene content with a resizable timeline panel at the bottom. It adds a
 * post-processing filter loader to the inherited ones, offers seven asset types and takes its
 * properties from the global editor. Its bottom size comes from the Low field, which
 * SetTimelinePanelHeight clamps and pushes into the layout, and activation toggles the resize
 * handle.
 */
using Evravel.AnimizRest;
using System.Collections.Generic;
using PeldaRel.Properties.Core;
using PeldaRel.ResourceLoader;

namespace PeldaRel
{
    class SceneEditor : ConstructionEditor
    {

        /// <summary>
        /// The base constructor reads B, but C# runs field initializers before it, so Low is
        /// already 400 at that point.
        /// </summary>
        protected override int B => Low;

        protected int Low = 400;

        public SceneEditor() : base()
        {
            // Added after the base constructor, which has already registered the shared loaders
            // and built the asset list.
            loaders.Add("filter", new PostProcessingFilterLoader());
        }

        protected override IEnumerable<mResources> GetAssets()
        {
            var list = new List<mResources>();
            // role, audio and canvas have no entry in the loaders dictionary, so importing them
            // falls back to the scene root's custom loaders; object, fx, white-board and filter
            // use registered loaders.
            list.AddRange(new mResources[] {
                new AmzAssset{
                    Name = "角色", 
                    AllowImport = false,
                    type = EvravelAssetType.ROLE,
                    prefabSize = new UnityEngine.Vector2(102, 157), 
                    AssetID = "role",
                    Icon = "3d-role"
                },
                new AmzAssset
                {
                    Name = "素材",
                    AllowImport = false,
                    BestFitScale = true, 
                    type = EvravelAssetType.PACKAGE, 
                    AssetID = "object",
                    Icon ="3d-object"
                },
                new AmzAsssetCustom
                {
                    Name = "特效",
                    AllowImport = false,
                    type = EvravelAssetType.EFFECT, 
                    assetid = NEW_FX,
                    CustomPrefab = true,
                    prefabName = "fxPrefab",
                    AssetID = "fx", 
                    Icon = "3d-fx"
                },
                new AmzAssset{
                    Name = "音频",
                    type = EvravelAssetType.AUDIO, 
                    prefabSize = new UnityEngine.Vector2(334, 58),
                    AssetID = "audio",
                    CustomPrefab = true,
                    prefabName = "audioPrefab",
                    Icon ="audio"
                },
                new AmzAssset
                {
                    Name ="白板",
                    Icon ="WhiteBoard",
                    AssetID = "white-board",
                    AssetTypeCode = "idy0oeq99z",
                    BestFitScale = true,
                    AllowImport = false
                },
                new AmzAssset
                {
                    Name ="画布",
                    Icon ="canvas",
                    AssetID = "canvas",
                    BestFitScale = true,
                    AllowImport = false
                },
                new AmzAssset
                {
                    Name ="滤镜",
                    AssetID ="filter",
                    Icon ="filter",
                    AssetTypeCode = "gzpuqzwhhq",
                    BestFitScale = true,
                    AllowImport = false,
                },
            });

            return list;
        }

        public override IProperty[] GetProperties()
        {
            return PeldaRelEditor.Editor.GetProperties();
        }
        /// <summary>
        /// 设置时间轴Low, 返回能设置的Low值.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int SetTimelinePanelHeight(int value)
        {
            // Clamped to at least 100 and at most screen height minus 400, with the upper check
            // last: on a 1080-high screen 50 becomes 100 and 900 becomes 680, and below 500 high
            // the upper limit wins, so a 450 screen gives 50.
            if (value < 100) value = 100;
            if (value > UnityEngine.Screen.height - 400) value = UnityEngine.Screen.height - 400;
            this.Low = value;
            // Both Low and the layout args are updated and the layout is applied at once; the
            // returned value is the one actually set.
            this.EditorLayout.Low = value;
            PeldaRelEditor.Editor.UI.SetLayoutArgsImmediately(EditorLayout);
            return Low;
        }

        internal override void OnActiveEditor()
        {
            base.OnActiveEditor();
            PeldaRelEditor.Editor.UI.SetResizeTimelinePanelHeightItem(true);
        }

        internal override void OnDeactiveEditor()
        {
            base.OnDeactiveEditor();
            PeldaRelEditor.Editor.UI.SetResizeTimelinePanelHeightItem(false);
        }
    }
}
