/*
 * Shows a nullable color on a button and lets the user pick a new one. SetColor loads a value
 * without calling RefreshData and ignores null. Clicking the button opens the global color panel
 * at this element's Rect; each pick sets Value and the button color and then calls RefreshData.
 */
using UnityGUIFramework.Core;
using UnityGUIFramework.UI;
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Element/ColorSetting")]
    public class TextColorElement : TextElement<Color?>
    {
        [SerializeField] protected Color color;
        [SerializeField] protected SettingColorButton colorCon;

        protected override void Start()
        {
            base.Start();
            colorCon.onClick = PopColorPanel;
        }

        public void SetColor(Color? item)
        {
            if (item == null) return;
            Value = color = (Color)item;
            colorCon.SetColor(color);
        }
        private void PopColorPanel(Color item)
        {
            var pnl = GlobalCanvas.Singleton.OpenColorPopPanel(Rect);
            pnl.SetColor(item);
            pnl.onDrawColor = DrawColor;
        }
        private void DrawColor(Color item)
        {
            Value = color = item;
            colorCon.SetColor(color);
            RefreshData();
        }
    }
}
