/*
 * Lazily builds one shared texture sheet by decoding the embedded Base64 data to bytes and passing
 * them, with the embedded meta text, to TextureMeta.CutTextures, whose dictionary of cut textures
 * is exposed to callers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Medias.Textures
{
    public partial class VisionMovieDirectorTextureSheet
    {
        private static VisionMovieDirectorTextureSheet sheet;
        private static readonly string meta = @"";
        private static readonly string base64str = @"";
        public static VisionMovieDirectorTextureSheet Instance
        {
            get
            {
                // The first access constructs the sheet and later accesses return the cached
                // instance, so the decoding runs only once through this property.
                if (sheet == null) sheet = new VisionMovieDirectorTextureSheet();
                return sheet;
            }
        }
        public Dictionary<TextureCutInfo, Texture> CutTextures { get; }
        public VisionMovieDirectorTextureSheet()
        {
            var str = base64str;
            var m = meta;
            // Convert.FromBase64String throws FormatException on malformed input, which would
            // surface from the first Instance access.
            var bytes = Convert.FromBase64String(str);
            CutTextures = TextureMeta.CutTextures(m, bytes);
        }

    }
}
