// Stand-in for TextMesh Pro, continued: the members that need the engine's Material and TextCore
// stand-ins (built once stubs/UnityEngine has them; see Stubs.csproj).
using UnityEngine;
using UnityEngine.TextCore.LowLevel;

namespace TMPro
{
    public abstract partial class TMP_Asset
    {
        public Material material { get; set; }
    }

    public partial class TMP_FontAsset
    {
        partial void CreateMaterial()
        {
            material = new Material(Shader.Find("TextMeshPro/Distance Field")) { name = name + " Material", mainTexture = atlas };
        }

        public static TMP_FontAsset CreateFontAsset(Font font, int samplingPointSize, int atlasPadding, GlyphRenderMode renderMode,
            int atlasWidth, int atlasHeight, AtlasPopulationMode atlasPopulationMode = AtlasPopulationMode.Dynamic,
            bool enableMultiAtlasSupport = true) =>
            CreateFontAsset(font, atlasWidth, atlasHeight, atlasPopulationMode);
    }

    public abstract partial class TMP_Text
    {
        Material m_SharedMaterial;
        Material m_InstanceMaterial;

        /// <summary>The material shared with other texts; the font's material unless set.</summary>
        public Material fontSharedMaterial
        {
            get => m_SharedMaterial ?? font?.material;
            set
            {
                m_SharedMaterial = value;
                m_InstanceMaterial = null;
            }
        }

        /// <summary>This text's own copy of the shared material, made on first use.</summary>
        public Material fontMaterial
        {
            get
            {
                if (m_InstanceMaterial == null && fontSharedMaterial != null)
                    m_InstanceMaterial = new Material(fontSharedMaterial);
                return m_InstanceMaterial;
            }
            set => m_InstanceMaterial = value;
        }
    }
}
