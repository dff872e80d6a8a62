/*
 * A labelled color setting with a separate alpha field. The color box and a numeric input share
 * one color and alpha, and every user change copies the color into Value and reports it through
 * DrawData. The icon opens an ARGB popup seeded with the current color and alpha, and picks from
 * it update both the box and the input. SetColor, SetAlpha and SetScale only update the display
 * and the stored fields, without reporting.
 */
using UnityEngine;
using UnityGUIFramework.Core;
using PeldaRel.UI.ColorUI;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Element/AlphaColorSetting")]

    public class TextColorAlphaElement : TextElement<Color>
    {
        [SerializeField]protected SettingColorInputBox box;
        [SerializeField]protected SettingInputBox input;
        [SerializeField]protected Color color;
        [SerializeField]protected float alpha;
        [SerializeField]protected float scale=1;

        protected override void Start()
        {
            base.Start();
            box.onClickIcon = OpenColorPanel;
            box.onDrawColor = DrawColor;
            input.RefreshValue = DrawAlpha;
            SetScale(scale);
            input.SetNumber(alpha);

            box.SetColor(color);
        }




        public void SetColor(Color color)
        {
            this.color = color;
            box.SetColor(color);
        }
        public void SetAlpha(float alpha)
        {
            // Non-finite input falls back to 1 and is then clamped to 0–1, so 1.7 becomes 1 and
            // −0.2 becomes 0.
            if (float.IsInfinity(alpha) || float.IsNaN(alpha))
            {
                alpha = 1;
            }
            alpha = alpha > 1 ? 1 : alpha < 0 ? 0 : alpha;
            this.alpha = alpha;
            input.SetNumber(this.alpha);
        }

        public void SetScale(float scale)
        {
            this.scale = scale;
            input.SetScale(scale);
        }


        protected void DrawColor(Color color)
        {
            this.color = color;
            RefreshData();
        }

        protected void OpenColorPanel(Color color)
        {
            var panel = GlobalCanvas.Singleton.OpenARGBPopPanel(box.Rect);
            panel.SetColor(color, alpha);
            panel.onDrawColor = DrawARGB;
        }



        protected void DrawARGB(Color color)
        {
            this.color = color;
            alpha = color.a;
            box.SetColor(color);
            input.SetNumber(alpha);
            RefreshData();
        }
        protected void DrawAlpha(float alpha)
        {
            this.alpha = alpha;
            // An alpha edit is written into color.a so that the reported Value carries it.
            color.a = alpha;
            RefreshData();
        }
        protected override void RefreshData()
        {
            // Value is refreshed here, so every path that reports sends the latest color.
            Value = color;
            base.RefreshData();
        }
    }
}
