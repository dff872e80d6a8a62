/*
 * A layout holding a TimelineSpaceFilterUI whose position follows the editor's timeline panel
 * height. Reading TimelinePanelHeight asks the editor UI, or gives 0 before the editor is ready.
 * Setting it passes the height to the scene editor and repositions the UI with the value returned.
 * checkMe creates the UI once and shows it only while the scene editor is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using UnityEngine;
using PeldaRel;

namespace PeldaRel.UI {
    public class TimelineSpaceFilter : UGUILayout {
        public float TimelinePanelHeight {
            get => PeldaRelEditor.isEditorReady ? PeldaRelEditor.Editor.UI.GetLowPanelHeight() : 0f;
            set => SetEditorPanelHeight(value);
        }

        private void SetEditorPanelHeight(float value) {
            // The height is cut to an int, so 120.7 becomes 120. Unlike the getter, this assumes
            // the editor is ready.
            ui.UpdatePositionByPanelHeight(PeldaRelEditor.Editor.SceneEditor.SetTimelinePanelHeight((int)value));
        }

        private TimelineSpaceFilterUI ui;

        public void SetVisibleState(bool state) {
            // Calls made before checkMe has created the UI are ignored.
            if (ui == null) return;
            // The UI is repositioned before it is shown, so it appears at the current panel
            // height.
            if (state) {  ui.UpdatePositionByPanelHeight(TimelinePanelHeight); }
            ui.SetVisible(state);
        }

        void UpdateItemVisible() {
            if (ui == null) return;
            bool v = false;
            if (PeldaRelEditor.isEditorReady) v = PeldaRelEditor.Editor.isRunningSceneEditor;
            ui.SetVisible(v);
        }

        protected override IEnumerator checkMe() {
            if (ui == null) { 
                ui = CreateBlankInstance<TimelineSpaceFilterUI>();
                ui.Host = this;
                UpdateItemVisible();
            }
            yield break;
        }
    }

}
