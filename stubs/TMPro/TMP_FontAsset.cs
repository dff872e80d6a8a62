// Stand-in for TextMesh Pro's font assets (TMPro.TMP_Asset, TMPro.TMP_FontAsset): a font asset made
// from a font keeps that font and its settings; no atlas is rendered.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public enum AtlasPopulationMode { Static, Dynamic }

    public abstract partial class TMP_Asset : ScriptableObject
    {
    }

    public partial class TMP_FontAsset : TMP_Asset
    {
        public Font sourceFontFile { get; private set; }
        public AtlasPopulationMode atlasPopulationMode { get; set; }
        public List<TMP_FontAsset> fallbackFontAssetTable { get; set; } = new List<TMP_FontAsset>();

        /// <summary>The glyph atlas pages; a new asset has one blank page.</summary>
        public Texture2D[] atlasTextures { get; set; }

        /// <summary>The first atlas page, which the material shows.</summary>
        public Texture2D atlas { get; set; }

        /// <summary>Makes the asset's material, showing the atlas (where the engine stand-in has materials).</summary>
        partial void CreateMaterial();

        public static TMP_FontAsset CreateFontAsset(Font font) =>
            CreateFontAsset(font, 1024, 1024, AtlasPopulationMode.Dynamic);

        static TMP_FontAsset CreateFontAsset(Font font, int atlasWidth, int atlasHeight, AtlasPopulationMode populationMode)
        {
            if (font == null) return null;
            var asset = CreateInstance<TMP_FontAsset>();
            asset.name = font.name;
            asset.sourceFontFile = font;
            asset.atlasPopulationMode = populationMode;
            asset.atlas = new Texture2D(atlasWidth, atlasHeight) { name = font.name + " Atlas" };
            asset.atlasTextures = new[] { asset.atlas };
            asset.CreateMaterial();
            return asset;
        }
    }
}
