// Stand-in for Unity's asset types and loading (UnityEngine.CoreModule): textures, sprites,
// fonts and Resources. Nothing is drawn: a Texture2D holds its pixels, other assets their size and
// name only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [Flags] public enum AdditionalCanvasShaderChannels { None = 0, TexCoord1 = 1, TexCoord2 = 2, TexCoord3 = 4, Normal = 8, Tangent = 16 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        /// <summary>
        /// Always true in this stub, unlike Unity, where a texture stops being readable after Apply
        /// with makeNoLongerReadable or when its import settings leave it unreadable.
        /// </summary>
        public virtual bool isReadable => true;
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
        /// <summary>
        /// Always IntPtr.Zero in this stub, unlike Unity, which returns the pointer to the
        /// texture's object in the native graphics API.
        /// </summary>
        public virtual IntPtr GetNativeTexturePtr() => IntPtr.Zero;
    }

    /// <summary>A texture holds its pixels (row 0 at the bottom, as in Unity); images are read and written with System.Drawing.</summary>
    public class Texture2D : Texture
    {
        Color[] m_Pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; m_Pixels = new Color[width * height]; name = ""; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { format = textureFormat; }
        /// <summary>
        /// The format and flags arguments are ignored in this stub, so the texture keeps the
        /// default RGBA32 format whatever GraphicsFormat is passed.
        /// </summary>
        public Texture2D(int width, int height, UnityEngine.Experimental.Rendering.GraphicsFormat format, UnityEngine.Experimental.Rendering.TextureCreationFlags flags) : this(width, height) { }
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here, unlike Unity, which clamps
        /// or repeats them according to the texture's wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y) => m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color; }
        public Color[] GetPixels() => (Color[])m_Pixels.Clone();
        public void SetPixels(Color[] colors) { if (colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height"); Array.Copy(colors, m_Pixels, colors.Length); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which uploads the changed pixels to the GPU;
        /// here SetPixel already changes what GetPixel and the encoders read.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public bool Resize(int width, int height) { this.width = width; this.height = height; m_Pixels = new Color[width * height]; return true; }
        /// <summary>Nothing is rendered, so the pixels read from the active render target are clear.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++) for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.clear);
        }

        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            try
            {
                using (var ms = new System.IO.MemoryStream(data))
                using (var bmp = new System.Drawing.Bitmap(ms))
                {
                    width = bmp.Width; height = bmp.Height;
                    m_Pixels = new Color[width * height];
                    for (int y = 0; y < height; y++)
                        for (int x = 0; x < width; x++)
                        {
                            var c = bmp.GetPixel(x, height - 1 - y);
                            m_Pixels[y * width + x] = new Color32(c.R, c.G, c.B, c.A);
                        }
                }
                return true;
            }
            catch (ArgumentException) { return false; }
        }
        byte[] Encode(System.Drawing.Imaging.ImageFormat format)
        {
            using (var bmp = new System.Drawing.Bitmap(Math.Max(1, width), Math.Max(1, height)))
            {
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = m_Pixels[y * width + x];
                        bmp.SetPixel(x, height - 1 - y, System.Drawing.Color.FromArgb(c.a, c.r, c.g, c.b));
                    }
                using (var ms = new System.IO.MemoryStream()) { bmp.Save(ms, format); return ms.ToArray(); }
            }
        }
        /// <summary>The pixels in the texture's format, row 0 first; the float format as RGBA floats.</summary>
        public byte[] GetRawTextureData()
        {
            using (var ms = new MemoryStream())
            {
                foreach (var p in m_Pixels)
                {
                    Color32 c = p;
                    switch (format)
                    {
                        case TextureFormat.Alpha8: ms.WriteByte(c.a); break;
                        case TextureFormat.RGB24: ms.WriteByte(c.r); ms.WriteByte(c.g); ms.WriteByte(c.b); break;
                        case TextureFormat.ARGB32: ms.WriteByte(c.a); ms.WriteByte(c.r); ms.WriteByte(c.g); ms.WriteByte(c.b); break;
                        case TextureFormat.RGBAFloat: foreach (var f in new[] { p.r, p.g, p.b, p.a }) ms.Write(BitConverter.GetBytes(f), 0, 4); break;
                        default: ms.WriteByte(c.r); ms.WriteByte(c.g); ms.WriteByte(c.b); ms.WriteByte(c.a); break;
                    }
                }
                return ms.ToArray();
            }
        }
        public byte[] EncodeToPNG() => Encode(System.Drawing.Imaging.ImageFormat.Png);
        public byte[] EncodeToJPG() => Encode(System.Drawing.Imaging.ImageFormat.Jpeg);
        /// <summary>
        /// The quality argument is ignored in this stub, unlike Unity, which encodes with the given
        /// quality from 1 to 100.
        /// </summary>
        public byte[] EncodeToJPG(int quality) => EncodeToJPG();
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        public string text => System.Text.Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => (byte[])m_Bytes.Clone();
    }

    /// <summary>
    /// A bundle in the stand-in's form is a zip archive of asset files (as Resources reads them), each
    /// named by its path without extension, one at least a prefab, material, shader or .asset; Unity's own
    /// bundle format and other zips are not read (such a file gives null).
    /// </summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static AssetBundle FromBytes(string name, byte[] data)
        {
            if (data == null) return null;
            try
            {
                var bundle = new AssetBundle { name = name };
                var files = new Dictionary<string, (string extension, byte[] data)>(StringComparer.OrdinalIgnoreCase);
                using (var zip = new System.IO.Compression.ZipArchive(new MemoryStream(data), System.IO.Compression.ZipArchiveMode.Read))
                    foreach (var entry in zip.Entries)
                    {
                        if (entry.FullName.EndsWith("/")) continue;
                        var ms = new MemoryStream();
                        using (var es = entry.Open()) es.CopyTo(ms);
                        files[Path.GetFileNameWithoutExtension(entry.Name)] = (Path.GetExtension(entry.Name), ms.ToArray());
                    }
                // every bundle holds a Unity asset of the stand-in's form; another zip (a scene file, a project) is none
                if (!files.Values.Any(f => new[] { ".prefab", ".asset", ".mat", ".shader" }.Contains(f.extension.ToLowerInvariant()))) return null;
                // an asset's res: reference to another of the bundle's assets gets that one, read once
                Object Get(string assetName, Type type)
                {
                    if (!bundle.m_Assets.TryGetValue(assetName, out var asset) && files.TryGetValue(assetName, out var file))
                    {
                        asset = AssetFiles.Read(assetName, file.extension, file.data, typeof(Object));
                        if (asset != null) bundle.m_Assets[assetName] = asset;
                    }
                    return AssetFiles.Convert(asset, type);
                }
                var outer = AssetFiles.BundleAsset;
                AssetFiles.BundleAsset = Get;
                try { foreach (var assetName in files.Keys.ToList()) Get(assetName, typeof(Object)); }
                finally { AssetFiles.BundleAsset = outer; }
                return bundle;
            }
            catch (InvalidDataException) { return null; }
        }
        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? FromBytes(Path.GetFileNameWithoutExtension(path), File.ReadAllBytes(path)) : null;
        public static AssetBundle LoadFromStream(Stream stream)
        {
            if (stream == null) return null;
            var ms = new MemoryStream(); stream.CopyTo(ms);
            return FromBytes("", ms.ToArray());
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var req = new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
            req.Complete();
            return req;
        }
        public bool Contains(string name) => m_Assets.ContainsKey(name);
        public Object LoadAsset(string name) => m_Assets.TryGetValue(name, out var o) ? o : null;
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name) as T ?? (T)AssetFiles.Convert(LoadAsset(name), typeof(T));
        public Object[] LoadAllAssets() => m_Assets.Values.ToArray();
        public T[] LoadAllAssets<T>() where T : Object => m_Assets.Values.OfType<T>().ToArray();
        public void Unload(bool unloadAllLoadedObjects) { if (unloadAllLoadedObjects) foreach (var o in m_Assets.Values) Destroy(o); m_Assets.Clear(); }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>The sprite's place in its texture: its rect, since nothing is packed into atlases.</summary>
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name };
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    /// <summary>Load reads the asset files under the Resources folders (see AssetFiles); built-in resources are blanks.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The folders searched, first match wins: by default "Resources" beside the program.</summary>
        public static List<string> searchPaths { get; } = new List<string> { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources") };

        public static Object Load(string path) => Load(path, typeof(Object));
        /// <summary>The asset at the path (without extension) of the type, loaded once; null when there is none.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            lock (s_Loaded)
            {
                var key = path + "|" + systemTypeInstance.FullName;
                if (s_Loaded.TryGetValue(key, out var cached) && cached) return cached;
                foreach (var root in searchPaths)
                {
                    var dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
                    if (!Directory.Exists(dir)) continue;
                    foreach (var file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f, StringComparer.Ordinal))
                    {
                        if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(path)) continue;
                        Object asset;
                        try { asset = AssetFiles.Read(Path.GetFileName(path), Path.GetExtension(file), File.ReadAllBytes(file), systemTypeInstance); }
                        catch (FormatException ex) { Debug.LogError($"{file}: {ex.Message}"); continue; }
                        if (asset != null) return s_Loaded[key] = asset;
                    }
                }
                return null;
            }
        }
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        /// <summary>Every asset of the type in the folder (and the folders under it), each loaded as Load does.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = new List<T>();
            foreach (var root in searchPaths)
            {
                var dir = Path.Combine(root, path);
                if (!Directory.Exists(dir)) continue;
                foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    var relative = file.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar, '/');
                    var assetPath = Path.Combine(Path.GetDirectoryName(relative), Path.GetFileNameWithoutExtension(relative)).Replace(Path.DirectorySeparatorChar, '/');
                    if (Load(assetPath, typeof(T)) is T asset && !found.Contains(asset)) found.Add(asset);
                }
            }
            return found.ToArray();
        }
        /// <summary>
        /// Completes at once and frees nothing in this stub, unlike Unity, which unloads the assets
        /// that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }

        public static T GetBuiltinResource<T>(string path) where T : Object => (T)GetBuiltinResource(typeof(T), path);
        public static Object GetBuiltinResource(Type type, string path)
        {
            // Returns a new blank object named after the path in this stub, unlike Unity, which
            // returns the built-in asset itself and logs an error when there is none.
            var asset = (Object)Activator.CreateInstance(type, true);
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
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which brings the layout and geometry of all
        /// canvases up to date at once.
        /// </summary>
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
