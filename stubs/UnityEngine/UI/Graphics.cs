// Stand-in for uGUI's graphics (com.unity.ugui, UnityEngine.UI): Graphic, Image, Text, the canvas
// scaler and raycaster, and RectMask2D. Nothing is drawn; a text's preferred size is estimated
// from its characters and font size.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
        public Canvas canvas => GetComponentInParent<Canvas>();

        /// <summary>Fades the renderer's tint to the colour over the duration (seconds).</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            if (!useAlpha) targetColor.a = canvasRenderer.GetColor().a;
            canvasRenderer.FadeTo(targetColor, duration);
        }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public override void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public float lineSpacing { get; set; } = 1;
        public bool supportRichText { get; set; } = true;
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }

        /// <summary>About half the font size for a narrow character, the whole size for a wide one.</summary>
        static float Advance(char c, int size) => c > 0x2E80 ? size : size * 0.55f;

        public float preferredWidth
        {
            get
            {
                float max = 0;
                foreach (var line in (text ?? "").Split('\n'))
                {
                    float w = 0;
                    foreach (var c in line) w += Advance(c, fontSize);
                    max = Math.Max(max, w);
                }
                return max;
            }
        }
        public float preferredHeight => (text ?? "").Split('\n').Length * fontSize * 1.15f * lineSpacing;
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float matchWidthOrHeight { get; set; }
        public float scaleFactor { get; set; } = 1f;

        /// <summary>Sets the canvas scale each frame, as uGUI's scaler does (width/height matched in log space).</summary>
        protected virtual void Update()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null) return;
            if (uiScaleMode == ScaleMode.ScaleWithScreenSize)
            {
                var lw = Math.Log(Screen.width / referenceResolution.x, 2);
                var lh = Math.Log(Screen.height / referenceResolution.y, 2);
                canvas.scaleFactor = (float)Math.Pow(2, lw + (lh - lw) * matchWidthOrHeight);
            }
            else canvas.scaleFactor = scaleFactor;
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour { }

    public class RectMask2D : UIBehaviour
    {
        public Vector4 padding { get; set; }
        public Vector2Int softness { get; set; }
    }
}
