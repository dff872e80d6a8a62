// Stand-in for Unity's rendering objects (UnityEngine.CoreModule): shaders, materials, meshes,
// renderers, lights, render settings, render textures, Graphics/GL, command buffers and the system
// info. Nothing is drawn: a material keeps its properties by name, a mesh its arrays, a light or
// renderer its state, a command buffer its commands.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// <summary>Every shader name is known; the same name gives the same shader.</summary>
        public static Shader Find(string name)
        {
            lock (s_Shaders)
            {
                // Unity's Shader.Find returns null for a name it cannot find; here any name, even
                // a misspelt one, makes and keeps a new shader, so a null check never fires.
                if (!s_Shaders.TryGetValue(name, out var s)) s_Shaders[name] = s = new Shader { name = name };
                return s;
            }
        }
    }

    /// <summary>A material keeps its shader, keywords and float/colour/vector/texture properties by name.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();
        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            CopyPropertiesFromMaterial(source);
        }
        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public string[] shaderKeywords { get => m_Keywords.ToArray(); set { m_Keywords.Clear(); foreach (var k in value ?? new string[0]) m_Keywords.Add(k); } }

        /// <summary>
        /// A value stored as another type reads as the fallback, so a Vector4 given to SetVector
        /// and read back with GetColor gives white, where Unity treats colour and vector properties
        /// as one.
        /// </summary>
        T Get<T>(string name, T fallback) => m_Props.TryGetValue(name, out var v) && v is T t ? t : fallback;
        /// <summary>
        /// True here only once a value has been set on this material, unlike Unity, which answers
        /// from the properties the shader declares.
        /// </summary>
        public bool HasProperty(string name) => m_Props.ContainsKey(name);
        public void SetFloat(string name, float value) => m_Props[name] = value;
        public float GetFloat(string name) => Get(name, 0f);
        public void SetColor(string name, Color value) => m_Props[name] = value;
        public void SetVector(string name, Vector4 value) => m_Props[name] = value;
        public Color GetColor(string name) => Get(name, Color.white);
        public void SetTexture(string name, Texture value) => m_Props[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public void SetTextureOffset(string name, Vector2 value) => m_Props[name + "_ST.offset"] = value;
        public Vector2 GetTextureOffset(string name) => Get(name + "_ST.offset", Vector2.zero);
        public void SetTextureScale(string name, Vector2 value) => m_Props[name + "_ST.scale"] = value;
        public Vector2 GetTextureScale(string name) => Get(name + "_ST.scale", Vector2.one);
        /// <summary>Nothing is drawn, so every pass is ready.</summary>
        public bool SetPass(int pass) => true;
        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (var p in mat.m_Props) m_Props[p.Key] = p.Value;
            foreach (var k in mat.m_Keywords) m_Keywords.Add(k);
        }
    }

    public struct BoneWeight
    {
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
        public float weight0, weight1, weight2, weight3;
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
    }

    /// <summary>A mesh keeps its vertex arrays and triangles; bounds are computed from the vertices.</summary>
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        readonly List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        public Mesh() { name = ""; }
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = value ?? new Vector3[0]; RecalculateBounds(); } }
        public int vertexCount => m_Vertices.Length;
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get => colors.Select(c => (Color32)c).ToArray(); set => colors = value.Select(c => (Color)c).ToArray(); }
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Vector2[] uv3 { get; set; } = new Vector2[0];
        public Vector2[] uv4 { get; set; } = new Vector2[0];
        public Vector2[] uv5 { get; set; } = new Vector2[0];
        public Vector2[] uv6 { get; set; } = new Vector2[0];
        public Vector2[] uv7 { get; set; } = new Vector2[0];
        public Vector2[] uv8 { get; set; } = new Vector2[0];
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
        public IndexFormat indexFormat { get; set; }
        /// <summary>
        /// Always true here; in Unity it is false for a mesh whose CPU-side copy was not kept.
        /// </summary>
        public bool isReadable => true;
        public Bounds bounds { get; set; }
        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set { while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]); if (value < m_SubMeshes.Count) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value); }
        }
        public int[] triangles
        {
            get => m_SubMeshes.SelectMany(t => t).ToArray();
            set { m_SubMeshes.Clear(); m_SubMeshes.Add(value ?? new int[0]); }
        }
        public void SetTriangles(int[] triangles, int submesh) { subMeshCount = Math.Max(subMeshCount, submesh + 1); m_SubMeshes[submesh] = triangles ?? new int[0]; }
        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds) { SetTriangles(triangles, submesh); if (calculateBounds) RecalculateBounds(); }
        public void SetTriangles(List<int> triangles, int submesh) => SetTriangles(triangles.ToArray(), submesh);
        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void SetVertices(Vector3[] inVertices) => vertices = (Vector3[])inVertices.Clone();
        public void SetNormals(List<Vector3> inNormals) => normals = inNormals.ToArray();
        public void SetNormals(Vector3[] inNormals) => normals = (Vector3[])inNormals.Clone();
        public void SetUVs(int channel, List<Vector2> uvs) => SetUVs(channel, uvs.ToArray());
        public void SetUVs(int channel, Vector2[] uvs)
        {
            var a = (Vector2[])uvs.Clone();
            switch (channel) { case 0: uv = a; break; case 1: uv2 = a; break; case 2: uv3 = a; break; case 3: uv4 = a; break; case 4: uv5 = a; break; case 5: uv6 = a; break; case 6: uv7 = a; break; default: uv8 = a; break; }
        }
        public void Clear()
        {
            m_Vertices = new Vector3[0]; normals = new Vector3[0]; tangents = new Vector4[0]; colors = new Color[0];
            uv = uv2 = uv3 = uv4 = uv5 = uv6 = uv7 = uv8 = new Vector2[0];
            m_SubMeshes.Clear(); m_SubMeshes.Add(new int[0]);
            bounds = default;
        }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
        /// <summary>Each vertex's normal is the normalised sum of its triangles' face normals.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var t in m_SubMeshes)
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    var f = Vector3.Cross(m_Vertices[t[i + 1]] - m_Vertices[t[i]], m_Vertices[t[i + 2]] - m_Vertices[t[i]]);
                    n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
        /// <summary>
        /// Both do nothing here, so tangents stay as last set (empty by default), while Unity
        /// computes them from the normals and the first UV channel.
        /// </summary>
        public void RecalculateTangents() { }
        public void Optimize() { }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set => m_Materials = new[] { value }; }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = value ?? new Material[0]; }
        /// <summary>
        /// This returns the shared material itself, unlike Unity, where reading material first
        /// makes a copy for this renderer alone; so here a change reaches every renderer sharing
        /// it.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
        public Material[] materials { get => sharedMaterials; set => sharedMaterials = value; }
        /// <summary>
        /// Unity computes bounds from the rendered geometry; here the base class gives a zero-size
        /// box at the transform's position.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        /// <summary>
        /// Unity means seen by some camera; here it is only enabled and active in the hierarchy.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                var mesh = GetComponent<MeshFilter>()?.sharedMesh;
                if (mesh == null) return base.bounds;
                var mb = mesh.bounds;
                var b = new Bounds(transform.TransformPoint(mb.center), Vector3.zero);
                var e = mb.extents;
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(mb.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// The shared mesh's arrays are copied as they are, with no bones applied, where Unity
        /// bakes the current skinned pose.
        /// </summary>
        public void BakeMesh(Mesh mesh)
        {
            if (sharedMesh == null) return;
            mesh.vertices = sharedMesh.vertices; mesh.normals = sharedMesh.normals; mesh.uv = sharedMesh.uv;
            mesh.triangles = sharedMesh.triangles;
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Unity gives this filter its own copy of the shared mesh on first access; here the shared
        /// mesh itself is returned, or a new empty one is made and stored as shared.
        /// </summary>
        public Mesh mesh { get => sharedMesh ?? (sharedMesh = new Mesh()); set => sharedMesh = value; }
    }

    public enum LineTextureMode { Stretch, Tile, DistributePerSegment, RepeatPerSegment }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public bool loop { get; set; }
        public LineTextureMode textureMode { get; set; }
        public int numCornerVertices { get; set; }
        public int numCapVertices { get; set; }
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
        /// <summary>
        /// The array is replaced, so positionCount becomes the array's length; in Unity
        /// SetPositions leaves positionCount as it was.
        /// </summary>
        public void SetPositions(Vector3[] positions) { m_Positions = (Vector3[])positions.Clone(); }
    }

    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }
    public enum LightmapBakeType { Realtime = 4, Baked = 2, Mixed = 1 }
    public enum LightShadowCasterMode { Default, NonLightmappedOnly, Everything }

    public struct LightBakingOutput
    {
        public LightmapBakeType lightmapBakeType;
        public bool isBaked;
    }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public float bounceIntensity { get; set; } = 1f;
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
        public float shadowBias { get; set; } = 0.05f;
        public float shadowNormalBias { get; set; } = 0.4f;
        public float shadowNearPlane { get; set; } = 0.2f;
        public int cullingMask { get; set; } = -1;
        public LightBakingOutput bakingOutput { get; set; }
        public LightShadowCasterMode lightShadowCasterMode { get; set; }
        public Flare flare { get; set; }
        public Texture cookie { get; set; }
        public float cookieSize { get; set; } = 10f;
        public float[] layerShadowCullDistances { get; set; } = new float[32];
        public float colorTemperature { get; set; } = 6570f;
        public int shadowCustomResolution { get; set; } = -1;
    }

    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

    /// <summary>The scene's lighting settings, held as set.</summary>
    public static class RenderSettings
    {
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f);
        public static Color ambientEquatorColor { get; set; } = new Color(0.114f, 0.125f, 0.133f);
        public static Color ambientGroundColor { get; set; } = new Color(0.047f, 0.043f, 0.035f);
        public static Color ambientLight { get => ambientSkyColor; set => ambientSkyColor = value; }
        public static float ambientIntensity { get; set; } = 1f;
        public static Color subtractiveShadowColor { get; set; } = new Color(0.42f, 0.478f, 0.627f);
        public static Material skybox { get; set; }
        public static Light sun { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static float reflectionIntensity { get; set; } = 1f;
        public static int reflectionBounces { get; set; } = 1;
        public static int defaultReflectionResolution { get; set; } = 128;
        public static DefaultReflectionMode defaultReflectionMode { get; set; }
        public static float haloStrength { get; set; } = 0.5f;
        public static float flareStrength { get; set; } = 1f;
        public static float flareFadeSpeed { get; set; } = 3f;
    }

    public sealed class Skybox : Behaviour
    {
        public Material material { get; set; }
    }

    public sealed class Flare : Object { }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, ARGBFloat = 11, R8 = 16 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }
    [Flags] public enum RenderTextureMemoryless { None = 0, Color = 1, Depth = 2, MSAA = 4 }
    public enum VRTextureUsage { None, OneEye, TwoEyes, DeviceSpecific }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGBAFloat = 20 }

    public struct RenderTextureDescriptor
    {
        public int width { get; set; }
        public int height { get; set; }
        public int msaaSamples { get; set; }
        public int depthBufferBits { get; set; }
        public UnityEngine.Experimental.Rendering.GraphicsFormat graphicsFormat { get; set; }
        public TextureDimension dimension { get; set; }
        public int volumeDepth { get; set; }
        public VRTextureUsage vrUsage { get; set; }
    }

    public struct RenderBuffer { }

    /// <summary>A render target: its size and format; it holds no pixels.</summary>
    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_Pool = new List<RenderTexture>();
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format; name = "";
        }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }
        public RenderTexture(RenderTextureDescriptor desc) : this(desc.width, desc.height, desc.depthBufferBits) { descriptor = desc; antiAliasing = Math.Max(1, desc.msaaSamples); dimension = desc.dimension; vrUsage = desc.vrUsage; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;
        public RenderTextureDescriptor descriptor { get; set; }
        public RenderTextureMemoryless memorylessMode { get; set; }
        public VRTextureUsage vrUsage { get; set; }
        public TextureDimension dimension { get; set; } = TextureDimension.Tex2D;
        public bool useDynamicScale { get; set; }
        public bool isPowerOfTwo { get; set; }
        /// <summary>
        /// Create reports success without allocating, and Release and DiscardContents do nothing.
        /// </summary>
        public bool Create() => true;
        public void Release() { }
        public void DiscardContents() { }
        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default,
            RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1,
            RenderTextureMemoryless memorylessMode = RenderTextureMemoryless.None, VRTextureUsage vrUsage = VRTextureUsage.None, bool useDynamicScale = false)
        {
            lock (s_Pool)
            {
                // Matching ignores readWrite, memoryless mode, VR usage and dynamic scale.
                var rt = s_Pool.FirstOrDefault(r => r.width == width && r.height == height && r.depth == depthBuffer && r.format == format && r.antiAliasing == antiAliasing);
                if (rt != null) { s_Pool.Remove(rt); return rt; }
            }
            return new RenderTexture(width, height, depthBuffer, format) { antiAliasing = antiAliasing, memorylessMode = memorylessMode, vrUsage = vrUsage };
        }
        public static RenderTexture GetTemporary(RenderTextureDescriptor desc)
        {
            // The format is always Default here; the descriptor's graphicsFormat does not choose
            // it.
            var rt = GetTemporary(desc.width, desc.height, desc.depthBufferBits, RenderTextureFormat.Default, RenderTextureReadWrite.Default, Math.Max(1, desc.msaaSamples), RenderTextureMemoryless.None, desc.vrUsage);
            rt.descriptor = desc; rt.dimension = desc.dimension;
            return rt;
        }
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null) return;
            // Unity frees temporaries left unused for a few frames; here a released texture stays
            // pooled until a GetTemporary with matching size, depth, format and antialiasing takes
            // it.
            lock (s_Pool) if (!s_Pool.Contains(temp)) s_Pool.Add(temp);
        }
    }

    public static class Graphics
    {
        public static RenderBuffer activeColorBuffer => default;
        public static RenderBuffer activeDepthBuffer => default;
        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;
        /// <summary>
        /// This overload leaves RenderTexture.active unchanged, and the Blits copy nothing.
        /// </summary>
        public static void SetRenderTarget(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { }
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    /// <summary>Immediate-mode drawing: every call draws nothing.</summary>
    public static class GL
    {
        public const int LINES = 1;
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    /// <summary>The machine as the stand-in sees it: the .NET runtime's facts, no graphics device.</summary>
    public static class SystemInfo
    {
        public static string deviceName => Environment.MachineName;
        /// <summary>
        /// Built from the machine and user names, so it changes with the account, unlike Unity's
        /// per-device identifier.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName + "-" + Environment.UserName;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string processorType => Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? "";
        /// <summary>
        /// Fixed at 0 here, where Unity reports the real frequency in MHz and memory sizes in MB.
        /// </summary>
        public static int processorFrequency => 0;
        public static int systemMemorySize => 0;
        public static int graphicsMemorySize => 0;
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";
    }

    public class Display
    {
        public static Display[] displays { get; } = { new Display() };
        public int systemWidth => Screen.currentResolution.width;
        public int systemHeight => Screen.currentResolution.height;
        public static Vector3 RelativeMouseAt(Vector3 inputMouseCoordinates) => new Vector3(inputMouseCoordinates.x, inputMouseCoordinates.y, 0);
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox, Custom }
    public enum IndexFormat { UInt16, UInt32 }
    public enum TextureDimension { Unknown = -1, None = 0, Any = 1, Tex2D = 2, Tex3D = 3, Cube = 4, Tex2DArray = 5, CubeArray = 6 }
    public enum CameraEvent
    {
        BeforeDepthTexture, AfterDepthTexture, BeforeDepthNormalsTexture, AfterDepthNormalsTexture, BeforeGBuffer, AfterGBuffer,
        BeforeLighting, AfterLighting, BeforeFinalPass, AfterFinalPass, BeforeForwardOpaque, AfterForwardOpaque,
        BeforeImageEffectsOpaque, AfterImageEffectsOpaque, BeforeSkybox, AfterSkybox, BeforeForwardAlpha, AfterForwardAlpha,
        BeforeImageEffects, AfterImageEffects, AfterEverything, BeforeReflections, AfterReflections, BeforeHaloAndLensFlares,
        AfterHaloAndLensFlares,
    }

    /// <summary>A list of rendering commands that a camera runs at its event; it keeps them and draws nothing.</summary>
    public class CommandBuffer
    {
        internal readonly List<(Mesh mesh, Matrix4x4 matrix, Material material)> m_Draws = new List<(Mesh, Matrix4x4, Material)>();
        public string name { get; set; } = "";
        public void Clear() => m_Draws.Clear();
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material) => m_Draws.Add((mesh, matrix, material));
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { None = 0, R8G8B8A8_SRGB = 8, R8G8B8A8_UNorm = 4, RGBA_DXT1_SRGB = 96 }
    [Flags] public enum TextureCreationFlags { None = 0, MipChain = 1 }
}
