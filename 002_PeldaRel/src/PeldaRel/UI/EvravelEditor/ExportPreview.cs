/*
 * Creates an ExportPreviewBar for an output path and keeps that path. The bar validates the path
 * and writes it back through Path. Button clicks on the bar reach callback with this wrapper.
 */
using System;
using System.Collections;

using UnityGUIFramework.Core;
using UnityEngine;
using UnityEngine.UI;
using QualaDex.Serializable;
using PeldaRel.UI.EvravelEditor.Export;

namespace PeldaRel.UI.EvravelEditor
{
    public class ExportPreview : UGUIElement
    {
        public ExportPreviewBar exportPreviewBar;
        private string path;
        private string label;
        private Action<ExportPreview> callback;

        public string Path { 
            get { return path; } 
            set { path = value; } 
        }
        public ExportPreview(string label, string path, Action<ExportPreview> callback) {
            this.path = path;
            this.label = label;
            this.callback = callback;
        }
        protected override IEnumerator checkMe()
        {
            yield return null;
            if (!Element)
            {
                Element = exportPreviewBar = UIMgr.Load<ExportPreviewBar>(Parent.Rect);
                // Linked before SetUrl, because SetUrl writes its result to exportPreview.Path and
                // restores the field from it when a path is rejected.
                exportPreviewBar.exportPreview = this;
                exportPreviewBar.unityEvent.AddListener(onOpenShow);
                exportPreviewBar.SetButtonText(label);
                exportPreviewBar.SetUrl(path);
            }
        }

        private void onOpenShow() {
            if (callback != null)
            {
                callback(this);
            }
        }
        public string GetPath() {
            return path;
        }

        /// <summary>
        /// Needs the bar created by checkMe. The bar may add the video type's extension, in which
        /// case Path then holds the corrected value.
        /// </summary>
        internal void SetFile(string saveFile)
        {
            this.path = saveFile;
            exportPreviewBar.SetUrl(saveFile);
        }
    }

}
