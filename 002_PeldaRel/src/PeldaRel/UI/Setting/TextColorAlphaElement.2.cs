/*
 * Adds an alpha input to the color element. SetAlpha is also bound to the input box; it shows the
 * number, stores it, and rebuilds Value from the current RGB. For example, red with 0.3 gives (1,
 * 0, 0, 0.3).
 */
using UnityGUIFramework.Core;
using UnityGUIFramework.UI;
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Element/ColorAlphaSetting")]
    public class TextColorAlphaElement : TextColorElement
    {
        [SerializeField] float alpha;
        [SerializeField] SettingInputBox alphaCon;

        protected override void Start()
        {
            base.Start();
            alphaCon.RefreshValue = SetAlpha;
        }

        public void SetAlpha(float alpha)
        {
            alphaCon.SetNumber(alpha);
            this.alpha = alpha;
            this.Value = new Color(color.r, color.g, color.b, this.alpha);
        }
    }
}
