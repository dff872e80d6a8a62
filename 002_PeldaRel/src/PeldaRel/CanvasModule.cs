/*
 * Coordinates canvas creation, placement, editing and restore for the editor. Each frame,
 * UpdateModule forwards to the deployer and the canvas editor only while each is active. A new
 * canvas goes from CanvasCreator into the deployer through Deploy, which only sets the deployer's
 * target and activates it. Loaded canvas profiles are queued by RegisterCanvasFile and replayed by
 * RestoreCanvas. CollectCanvas gathers config files from every canvas under the 3D scene root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vision.MovieDirector;
using PeldaRel.EditorUI;
using PeldaRel.Module.Core;
using PeldaRel.UI;
using static PeldaRelEditor;

namespace PeldaRel
{
    public class CanvasModule : EditorModule
    {
        public bool isRunningCanvasDeployer => deployer.Actived;
        internal CanvasEditorModule CanvasEditor { get => editor; }

        private CanvasCreator creator;
        private CanvasDeployer deployer;
        private CanvasEditorModule editor;
        private CanvasFloatingFunction canvasFloatingPanel;
        private IVisionFileCreateHandler canvasRestoreHandler;
        private TimelineCanvasGraphicClipUI uiPrefab;

        #region Initialization

        public CanvasModule() {
            creator = new CanvasCreator();
            deployer = new CanvasDeployer();
            editor = new CanvasEditorModule();
            canvasRestoreHandler = new VisionFileCreationCanvasLayer();
        }

        #endregion Initialization

        #region Canvas

        public override void UpdateModule() {
            base.UpdateModule();
            if (deployer.Actived) {
                deployer.UpdateModule();
            }
            if (editor.Actived) {
                editor.UpdateModule();
            }
        }

        /// <summary>
        /// Profiles wait here until RestoreCanvas runs; the list is not cleared there, so a second
        /// call handles each profile again.
        /// </summary>
        List<CanvasLayerProfile> loadedCanvasFiles = new List<CanvasLayerProfile>();

        internal void Deploy(ICanvasLayer instance) {
            Replace(instance);
        }
        internal void UpdateSelectedBox() {
            CanvasEditor.UpdateSelectedBox();
        }

        internal bool isDeployWorking() {
            // Logs when the deployer is busy and returns its state, so callers can refuse to start
            // another placement.
            if (deployer.Actived) {
                EvravelDebug.LogError("放置工作中");
            }

            return deployer.Actived;
        }

        internal void Replace(ICanvasLayer canvasLayer) {
            deployer.target = canvasLayer;
            deployer.SetModuleActive(true);
        }

        internal T Find<T>(string targetGuid) where T : VisionGraphicBehaviour {
            // A null or empty GUID yields null; otherwise the first graphic with an equal GUID is
            // returned, or null if it is not of type T.
            if (string.IsNullOrEmpty(targetGuid)) {
                return null;
            }
            return CanvasLayerUtil.GetGraphics().Find(item => string.Equals(item.GUID, targetGuid)) as T;
        }

        public void BeginCreateAnCanvas() {
            var create = creator.CreateInstance();
            Deploy(create.Source);
        }

        internal void ActiveCanvasEditor(CanvasLayerBehaviour canvas) {
            editor.Active(canvas.Source);
        }
        internal void DeactiveCanvasEditor()
        {
            editor.Deactive(null);
        }
        #endregion Canvas

        public void RegisterCanvasFile(CanvasLayerProfile file) {
            loadedCanvasFiles.Add(file);
        }

        internal void RestoreCanvas() {
            foreach (var item in loadedCanvasFiles) {
                canvasRestoreHandler.Handle(item);
            }
            EvravelDebug.Tips(string.Format("恢复:{0}个画布", loadedCanvasFiles.Count));
        }


        public CanvasLayerBehaviour CreateBlankCanvas() {
            return creator.CreateInstance();
        }

        

        public IFloatingButtonDataProvider ShowQuickOptions(CanvasLayerBehaviour canvas) {
            // One panel instance is created lazily and reused; each call retargets it to the given
            // canvas and refreshes button availability.
            if(canvasFloatingPanel == null) {
                canvasFloatingPanel = new CanvasFloatingFunction();
            }
            canvasFloatingPanel.Update(canvas);
            canvasFloatingPanel.UpdateButtonState();
            return canvasFloatingPanel;
        }

        // collect
        internal IEnumerable<VisionFile> CollectCanvas() {
            // Select is lazy: OnSaveFlush runs for a canvas only when the result is enumerated,
            // and again on each enumeration.
            return Editor.SceneRoot.Root3D.GetComponentsInChildren<CanvasLayerBehaviour>().Select(a => {
                a.OnSaveFlush();
                return a.GetConfigFile();
            });
        }

        internal TimelineClipUI GetGraphicPrefab() {
            // The prefab is loaded, and ApplySets runs on it, only on the first request.
            if (uiPrefab == null) {
                uiPrefab = ResMgr.Load<TimelineCanvasGraphicClipUI>();
                GenericTimelineClipUI.ApplySets(uiPrefab, "");
            }
            return uiPrefab;
        }
    }
}
