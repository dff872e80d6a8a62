/*
 * Shows transform tools for the first selected object. Start instantiates the tools prefab under
 * the scene-view image, anchored at its lower-left corner and hidden. UpdateSelections later
 * activates the module for any non-empty selection and retargets the tools. Start has to run
 * before UpdateSelections gets a non-empty list, since that path uses handleGraphic.
 */
using System.Collections.Generic;
using System.Linq;
using UnityGUIFramework.Core;
using PeldaRel.Module.Core;
namespace PeldaRel.EditorScene
{
    internal class TransformEditor : EditorModule
    {
        private ThreeDEditor threeDEditor;

        EvravelTransformToolsUI handleGraphic;

        public override void Start()
        {
            base.Start();

            var prefab = ResMgr.Load<EvravelTransformToolsUI>("EditorUI/SceneViewUI/TransformTools");
            var raw = Editor.UI.MainView.Component.SceneViewUIDisplay;
            handleGraphic = UnityEngine.Object.Instantiate(prefab, raw.transform);
            var rect = handleGraphic.Rect;
            rect.SetAsDefaultValue();
            rect.anchorMax = rect.anchorMin = UnityEngine.Vector2.zero;
            handleGraphic.gameObject.SetActive(false);
            handleGraphic.hostCamera = Editor.CameraModule.EditorCamera;

            EvravelDebug.TipsError("创建3D操作手柄完成");

        }
        public TransformEditor(ThreeDEditor threeDEditor)
        {
            this.threeDEditor = threeDEditor;
        }

        public override void UpdateModule()
        {
            
        }

        internal void UpdateSelections(List<ISelectableObject> objects)
        {
            bool active = false;
            // A null or empty list deactivates the module and leaves the tools' target unchanged.
            if (objects != null && objects.Count > 0)
            {
                active = true;
            }
            SetModuleActive(active);

            if (active)
            {
                handleGraphic.SetTarget(objects.First());
            }
        }
    }
}
