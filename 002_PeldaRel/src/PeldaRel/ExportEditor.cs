/*
 * Editor mode for export: it requests zero-sized left, right and bottom panels, shows the export
 * page while active and hides it on deactivation. RenderSize and AcceptedRatio are only stored
 * here.
 */
using CalraRio.Unity;
using UnityEngine;
using PeldaRel.Properties.Core;
using PeldaRel.UI;
using static PeldaRel.UI.GlobalCanvas;

namespace PeldaRel
{
    class ExportEditor : MovieDirectorEditorBase
    {

        public Vector2Int RenderSize { get; set; } 
        public Vector2Int AcceptedRatio { get; set; }

        public ExportPage Exportpage => PeldaRelEditor.Editor.UI.ExportPanel;

        protected override int L => 0;
        protected override int R => 0;
        protected override int B => 0;

        internal override void OnActiveEditor()
        {
            PeldaRelEditor.Editor.UI.SetExportPage(true);
        }


        internal override void OnDeactiveEditor()
        {
            PeldaRelEditor.Editor.UI.SetExportPage(false);
        }
    }
}
