/*
 * A labelled color setting: edits in the color box, or picks from the popup opened by its icon,
 * update the stored color and Value, which is then reported through DrawData.
 */
using UnityEngine;
using UnityGUIFramework.Core;
using PeldaRel.UI.ColorUI;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Element/ColorSetting")]
    public class TextColorElement : TextElement<Color>
    {
        [SerializeField]protected Color color;
        [SerializeField] protected SettingColorInputBox box;

        protected override void Start()
        {
            base.Start();
            box.onClickIcon = OpenColorPanel;
            box.onDrawColor = DrawColor;

            box.SetColor(color);
        }




        protected void DrawColor(Color color)
        {
            this.color = color;
            // Value is set before RefreshData because the base report sends Value.
            Value = color;
            RefreshData();
        }

        /// <summary>
        /// This updates the field, Value and the box but reports nothing.
        /// </summary>
        public void SetColor(Color color)
        {
            this.color = color;
            Value = color;
            box.SetColor(color);
        }
     
        protected void OpenColorPanel(Color color)
        {
            var panel = GlobalCanvas.Singleton.OpenHVSPopPanel(box.Rect);
            panel.SetColor(color);
            // Popup picks go to SetColor, which updates the display, and then the change is reported.
            panel.onDrawColor = c => { SetColor(c); RefreshData(); };
        }
    }
}
