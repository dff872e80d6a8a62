/*
 * Builds and caches TextMeshPro font assets keyed by a path or name string, and offers reverse
 * lookups from a font back to its key. Every asset created here falls back to ResMgr's default
 * font. CreateFontByFontRefer resolves a reference through the current scene's resources and
 * returns the default font whenever that resolution fails.
 */
using System.Linq;
using UnityEngine;
using System.IO;
using TMPro;
using System.Collections.Generic;
using PeldaRel.Common;
using UnityEngine.Rendering;
using UnityEngine.TextCore.LowLevel;

using PeldaRel;

public class VisionFontCenter
{
    internal static TMP_FontAsset DefaultFont
    {
        get
        {
            return ResMgr.DefaultFont;

        }
    }
    /// <summary>
    /// Creates at most one asset per distinct key string, and later calls return the cached
    /// instance.
    /// </summary>
    internal static TMP_FontAsset GetTMProFont(string fontFilePath)
    {


        if (!fontMaps.ContainsKey(fontFilePath))
        {
            var tmpFont = CreateFont(new Font(fontFilePath));
            fontMaps.Add(fontFilePath, tmpFont);

        }

        return fontMaps[fontFilePath];
    }

    /// <summary>
    /// Looks up DisplayName first, then SourceFile, but stores new assets only under SourceFile.
    /// The DisplayName check therefore hits only when some other call used that name as a key.
    /// </summary>
    internal static TMP_FontAsset GetTMProFont(UnityFontInfo info)
    {
        if (fontMaps.ContainsKey(info.DisplayName))
        {
            return fontMaps[info.DisplayName];
        }
        if (fontMaps.ContainsKey(info.SourceFile))
        {
            return fontMaps[info.SourceFile];
        }

        var fontfile = info.SourceFile;
        var font_asset = CreateFont(new Font(fontfile) { name = info.DisplayName });
        fontMaps.Add(fontfile, font_asset);
        return font_asset;
    }

    /// <summary>
    /// 返回字体的路径
    /// </summary>
    /// <returns></returns>
    internal static string GetFontRefer(Font font)
    {
        if (font == null)
        {
            return string.Empty;
        }
        // Matches by reference on each asset's source font. With no match, FirstOrDefault yields a
        // default pair whose Key is null, not an empty string.
        return fontMaps.Where(kvp => ReferenceEquals(kvp.Value.sourceFontFile, font)).FirstOrDefault().Key;
    }

    /// <summary>
    /// 返回字体的路径
    /// </summary>
    /// <returns></returns>
    internal static string GetFontRefer(TMP_FontAsset font)
    {
        // Returns an empty string when the asset was not created through this cache.
        if (fontMaps.ContainsValue(font))
        {
            return fontMaps.Where(kvp => ReferenceEquals(kvp.Value, font)).FirstOrDefault().Key;

        }

        return string.Empty;
    }



    /// <summary>
    /// A single static cache shared by every lookup here; nothing in this class removes entries.
    /// </summary>
    static Dictionary<string, TMP_FontAsset> fontMaps = new Dictionary<string, TMP_FontAsset>();


    internal static TMP_FontAsset CreateFont(Font ufont)
    {


        // Uses sampling size 68, padding 10 and SDF anti-aliased rendering into 1024x2048 atlases
        // that fill dynamically, with multiple atlas textures enabled.
        var tmp_fontAsset = TMP_FontAsset.CreateFontAsset(ufont, 68, 10, GlyphRenderMode.SDFAA, 1024, 2048, AtlasPopulationMode.Dynamic, true);
        tmp_fontAsset.name = ufont.name;
        // Replaces the fallback list with only the default font, so missing glyphs are taken from
        // it.
        tmp_fontAsset.fallbackFontAssetTable = new List<TMP_FontAsset>() { DefaultFont };
        return tmp_fontAsset;

    }


    internal static TMP_FontAsset CreateFontByFontRefer(string fontRefer)
    {
        if (string.IsNullOrEmpty(fontRefer))
        {
            Debug.LogWarning("未指定字体,将使用默认的字体");
            return DefaultFont;
        }
        if (AssetDatabase.CurrentScene.tryGetResource(fontRefer, out string _, out string fontFilePath))
        {

            if (File.Exists(fontFilePath))
            {
                return GetTMProFont(fontFilePath);
            }
        }

        // Also reached when the lookup returns false or the resolved file does not exist.
        return DefaultFont;
    }



}
