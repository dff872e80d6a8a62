/*
 * Lazily builds a popup that holds an RGBA color picker, and relays the picker's color changes to
 * onDrawColor. Color and position set before the popup exists are stored, then applied when
 * checkMe creates it. Later calls go straight to the live panel and picker.
 */
using CalraRio;
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;
using PeldaRel.UI.EditorUI;

namespace PeldaRel.UI.ColorUI
{
    public class ARGBPopPanel : UGUILayout
    {
        Color color;

        Vector2 size;

        Vector2 position;

        RGBAColorPickerController Content;
        internal PopBasePanel pnl;

        public System.Action<Color> onDrawColor;

        public ARGBPopPanel(string name) : base()
        {
            this.name = name;
        }
        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                pnl = UIMgr.Load<PopBasePanel>(Parent.Rect);
                pnl.SetSize(new Vector2(230, 420));
                Element = pnl;

                pnl.onClose = GlobalCanvas.Singleton.CloseARGBPopPanel;

                var HVS = UIMgr.Load<RGBAColorPickerController>(pnl.content);
                Content = HVS;
                Content.SetColor(color);

                // Setting a position here marks the panel as positioned, so its Start doesn't
                // replace it with the default offset.
                pnl.SetPosition(position);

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
            if (Content) Content.SetColor(color);
        }

        /// <summary>
        /// Example: color (1, 0, 0, 1) with alpha 0.5 stores (1, 0, 0, 0.5).
        /// </summary>
        public void SetColor(Color color, float alpha)
        {
            this.color = color;
            this.color.a = alpha;
            if (Content) Content.SetColor(this.color);
        }

        public void SetPosition(Vector2 position)
        {
            this.position = position;
            if (pnl) pnl.SetPosition(position);
        }

        /// <summary>
        /// Nothing is stored here, so this has no effect before the popup is created.
        /// </summary>
        public void SetPosition(Vector2 buttonPosition, Rect buttonRect, RectTransform WindowRect)
        {
            if (pnl) pnl.SetPosition(buttonPosition, buttonRect, WindowRect);
        }
    }
}
