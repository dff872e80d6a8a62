/*
 * Lazily builds a 250x550 popup holding the HVS color picker, and relays its color changes to
 * onDrawColor. A color set before the popup exists is stored, then assigned through RGBColor when
 * checkMe creates it. Afterwards SetColor assigns it directly, which also resets the picker's
 * intensity to 0.
 */
using CalraRio;
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;
using PeldaRel.UI.EditorUI;

namespace PeldaRel.UI.ColorUI
{
    public class HVSPopPanel : UGUILayout
    {
        Color color;

        HVSColorPickerController Content;
        PopBasePanel pnl;

        public System.Action<Color> onDrawColor;

        public HVSPopPanel(string name) : base()
        {
            this.name = name;
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                pnl = UIMgr.Load<PopBasePanel>(Parent.Rect);
                pnl.SetSize(new Vector2(250, 550));
                pnl.onClose = GlobalCanvas.Singleton.CloseHVSPopPanel;
                Element = pnl;

                var HVS = UIMgr.Load<HVSColorPickerController>(pnl.content);
                Content = HVS;

                // Marks the panel as positioned at zero, so its Start doesn't apply the default
                // offset.
                pnl.SetPosition();

                Content.RGBColor = color;
                Content.DrawColor = DrawColor;
            }
        }

        private void DrawColor(Color color)
        {
            onDrawColor?.Invoke(color);
        }

        public void SetColor(Color color)
        {
            this.color = color;
            if (Content) Content.RGBColor = color;
        }

        public void SetPosition(Vector2 buttonPosition, Rect buttonRect, RectTransform WindowRect)
        {
            if (pnl) pnl.SetPosition(buttonPosition, buttonRect, WindowRect);
        }
    }

}
