// Stand-in for uGUI's graphics (com.unity.ugui, UnityEngine.UI): Graphic, Image, Text, the canvas
// scaler and raycaster, and RectMask2D. Nothing is drawn; a text's preferred size is estimated
// from its characters and font size.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Keeps uGUI's graphics as property holders. Colour fades go to the CanvasRenderer, and a
    /// canvas's drawing order is the depth-first list of enabled graphics whose nearest canvas it
    /// is. GraphicRaycaster keeps those whose rect holds the pointer, sorted topmost first.
    /// </summary>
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
            // ignoreTimeScale is ignored here, while uGUI runs the fade on unscaled time when it
            // is set.
            if (!useAlpha) targetColor.a = canvasRenderer.GetColor().a;
            canvasRenderer.FadeTo(targetColor, duration);
        }
        public virtual void SetNativeSize() { }

        /// <summary>Fades the renderer's alpha to the value over the duration (seconds).</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var c = canvasRenderer.GetColor(); c.a = alpha;
            canvasRenderer.FadeTo(c, duration);
        }

        static Material s_DefaultMaterial;
        public static Material defaultGraphicMaterial => s_DefaultMaterial ?? (s_DefaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" });
        Material m_Material;
        public virtual Material material { get => m_Material ?? defaultGraphicMaterial; set => m_Material = value; }
        public virtual Material materialForRendering => material;
        public virtual Texture mainTexture => null;

        /// <summary>The place in its canvas's drawing order (depth-first), or -1 when not drawn.</summary>
        public int depth
        {
            get
            {
                var c = canvas;
                if (c == null || !isActiveAndEnabled) return -1;
                return GraphicRegistry.GetGraphicsForCanvas(c).IndexOf(this);
            }
        }

        /// <summary>A hit unless a canvas group above it blocks raycasts.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            // Only CanvasGroup is checked here, whereas uGUI also asks each ICanvasRaycastFilter
            // component on the way up.
            if (!isActiveAndEnabled) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.blocksRaycasts) return false;
                    if (g.ignoreParentGroups) return true;
                }
                if (t.GetComponent<Canvas>() is Canvas c && c.overrideSorting) break;
            }
            return true;
        }
    }

    /// <summary>The graphics of a canvas, in drawing order: those below it whose nearest canvas it is.</summary>
    public static class GraphicRegistry
    {
        public static IList<Graphic> GetGraphicsForCanvas(Canvas canvas)
        {
            var list = new List<Graphic>();
            foreach (var g in canvas.GetComponentsInChildren<Graphic>())
                if (g.enabled && g.canvas == canvas) list.Add(g);
            return list;
        }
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
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        float m_FillAmount = 1f;
        public override Texture mainTexture => sprite != null ? sprite.texture : null;
        /// <summary>
        /// Sets sizeDelta to the sprite's rect in pixels, whereas uGUI divides by the image's
        /// pixels per unit and also sets anchorMax to anchorMin.
        /// </summary>
        public override void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    /// <summary>Shows a texture (or none) over a part given by uvRect.</summary>
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        public override Texture mainTexture => texture;
        public override void SetNativeSize()
        {
            if (texture != null) rectTransform.sizeDelta = new Vector2(texture.width * uvRect.width, texture.height * uvRect.height);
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

        public bool alignByGeometry { get; set; }

        /// <summary>About half the font size for a narrow character, the whole size for a wide one.</summary>
        static float Advance(char c, int size) => c > 0x2E80 ? size : size * 0.55f;

        internal static float Width(string text, int fontSize)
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
        internal static float Height(string text, int fontSize, float lineSpacing) => (text ?? "").Split('\n').Length * fontSize * 1.15f * lineSpacing;

        public float preferredWidth => Width(text, fontSize);
        public float preferredHeight => Height(text, fontSize, lineSpacing);

        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings
        {
            font = font, fontSize = fontSize, fontStyle = fontStyle, lineSpacing = lineSpacing, richText = supportRichText,
            textAnchor = alignment, alignByGeometry = alignByGeometry, horizontalOverflow = horizontalOverflow,
            verticalOverflow = verticalOverflow, generationExtents = extents, pivot = rectTransform.pivot, scaleFactor = 1f,
        };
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
            // ConstantPhysicalSize falls to the else branch here and uses scaleFactor, whereas
            // uGUI works it out from the screen DPI.
            if (uiScaleMode == ScaleMode.ScaleWithScreenSize)
            {
                var lw = Math.Log(Screen.width / referenceResolution.x, 2);
                var lh = Math.Log(Screen.height / referenceResolution.y, 2);
                canvas.scaleFactor = (float)Math.Pow(2, lw + (lh - lw) * matchWidthOrHeight);
            }
            else canvas.scaleFactor = scaleFactor;
        }
    }

    /// <summary>Hits the canvas's graphics under the pointer, topmost first.</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }
        /// <summary>
        /// Raycast never reads these two, unlike uGUI, which uses them to block hits behind 2D or
        /// 3D physics objects and to skip graphics facing away.
        /// </summary>
        public BlockingObjects blockingObjects { get; set; }
        public bool ignoreReversedGraphics { get; set; } = true;

        public override Camera eventCamera
        {
            get
            {
                var c = GetComponent<Canvas>();
                if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null)) return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null) return;
            var cam = eventCamera;
            var hits = new List<Graphic>();
            foreach (var g in GraphicRegistry.GetGraphicsForCanvas(canvas))
                if (g.raycastTarget && !g.canvasRenderer.cull && g.depth != -1
                    && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam) && g.Raycast(eventData.position, cam))
                    hits.Add(g);
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            foreach (var g in hits)
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, depth = g.depth, index = resultAppendList.Count, screenPosition = eventData.position,
                    sortingLayer = canvas.sortingLayerID, sortingOrder = canvas.sortingOrder,
                });
        }
    }

    /// <summary>
    /// Clips nothing in this stub, whereas uGUI's RectMask2D clips its children to its rect.
    /// </summary>
    public class RectMask2D : UIBehaviour
    {
        public Vector4 padding { get; set; }
        public Vector2Int softness { get; set; }
    }
}
