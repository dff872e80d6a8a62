/*
 * Wraps a TMP text component that the text info drawer edits directly. SetFontFile swaps in the
 * TMP font asset that VisionFontCenter resolves for a font info.
 */
using Evravel;
using Evravel.Account;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PeldaRel.UI;

namespace ExAsset
{
    public class HieProperty_TextInfo : Property<int>
    {
        internal TMP_Text txtComponent;

        public HieProperty_TextInfo(TMP_Text tmp)
        {
            this.txtComponent = tmp;
        }
        internal void SetFontFile(UnityFontInfo info)
        {
            TMP_FontAsset ttf = VisionFontCenter.GetTMProFont(info);
            txtComponent.font = ttf;
            
            // The event is raised after the font is assigned, so listeners see the new font.
            OnValueChanged?.Invoke();
        }

        public override string PropertyType => "textinfo";
    }
}
