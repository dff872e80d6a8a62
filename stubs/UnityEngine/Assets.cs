// Stand-in for Unity's asset types and loading (UnityEngine.CoreModule): textures, sprites,
// fonts and Resources. Nothing is drawn: an asset holds its size and name only.
using System;

namespace UnityEngine
{
    [Flags] public enum AdditionalCanvasShaderChannels { None = 0, TexCoord1 = 1, TexCoord2 = 2, TexCoord3 = 4, Normal = 8, Tangent = 16 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name };
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public static class Resources
    {
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = System.IO.Path.GetFileNameWithoutExtension(path);
            return asset;
        }
    }

    /// <summary>The canvas: an overlay canvas covers the screen, divided by its scale factor.</summary>
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public bool pixelPerfect { get; set; }
        public int sortingOrder { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public bool overrideSorting { get; set; }
        public bool overridePixelPerfect { get; set; }
        public int sortingLayerID { get; set; }
        public int targetDisplay { get; set; }
        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
        public static void ForceUpdateCanvases() { }
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;

        void Update()
        {
            if (!isRootCanvas || renderMode != RenderMode.ScreenSpaceOverlay || !(transform is RectTransform rt)) return;
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width, Screen.height) / scaleFactor;
            rt.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
            rt.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }
        void Awake() => Update();
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    /// <summary>Holds a graphic's colour, which a cross-fade moves towards its target over time.</summary>
    public sealed class CanvasRenderer : Component
    {
        Color m_From = Color.white, m_To = Color.white;
        float m_Start, m_Duration;
        public bool cull { get; set; }
        public Color GetColor()
        {
            if (m_Duration <= 0) return m_To;
            return Color.Lerp(m_From, m_To, (Time.realtimeSinceStartup - m_Start) / m_Duration);
        }
        public void SetColor(Color color) { m_From = m_To = color; m_Duration = 0; }
        internal void FadeTo(Color color, float duration)
        {
            m_From = GetColor(); m_To = color;
            m_Start = Time.realtimeSinceStartup; m_Duration = duration;
        }
    }
}
