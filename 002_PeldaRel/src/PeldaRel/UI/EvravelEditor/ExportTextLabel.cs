using System.Collections;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EvravelEditor
{
    /// <summary>
    /// Builds one static text row; the block is stored in Element, so later layout passes reuse
    /// it.
    /// </summary>
    public class ExportTextLabel : UGUIElement
    {
        private string label;
        public ExportTextLabel(string label) {
            this.label = label;
        }

        protected override IEnumerator checkMe()
        {
            yield return base.checkMe();
            if(Element == null)
            {
                var toggle = UIMgr.Load<ExportTextLabelBlock>(Parent.Rect);
                toggle.SetArgs(label);
                Element = toggle;
            }
            
        }
    }


}
