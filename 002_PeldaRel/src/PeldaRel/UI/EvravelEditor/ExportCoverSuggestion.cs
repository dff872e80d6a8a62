/*
 * Creates the ExportCoverSuggestionBlock that lists the recommended cover title, size, formats and
 * maximum file size, and keeps it in suggestionBlock. ExportCoverButtonBlock reaches that field
 * through the export panel to show or clear details of the chosen cover.
 */
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EvravelEditor
{
    public class ExportCoverSuggestion : UGUIElement
    {
        internal ExportCoverSuggestionBlock suggestionBlock;

        private string title;
        private Vector2 size;
        private string[] types;
        private int bits;
        public ExportCoverSuggestion(string title, Vector2 size, int bits, params string[] types)
        {
            this.title = title;
            this.size = size;
            this.types = types;
            this.bits = bits;
        }

        protected override IEnumerator checkMe()
        {
            yield return new WaitForEndOfFrame();
            // Element is never assigned here, so suggestionBlock keeps a later layout pass
            // from loading another block.
            if (this.Element == null && suggestionBlock == null)
            {
                var toggle = UIMgr.Load<ExportCoverSuggestionBlock>(this.Parent.Rect);
                suggestionBlock = toggle;
                toggle.SetTitle(title);
                toggle.SetSize(size);
                toggle.SetType(types);
                // bits goes to the one-argument overload, so it is shown as a KB limit.
                toggle.SetBits(bits);
                UGUILayoutOptions.MarkAsAutoLayoutElement(toggle.Rect);
                
            }
        }
    }
}
