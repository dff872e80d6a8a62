using System.Drawing;
using System.IO;
using UnityEngine;

/// <summary>
/// Cuts the rectangles of a texture sheet out of an image file.
/// </summary>
public static class MultipleTextureProvider
{
    /// <summary>
    /// One texture per rectangle, in the order of infos.
    /// </summary>
    public static Texture[] CutTextures(string file, TextureCutInfo[] infos)
    {
        var textures = new Texture[infos.Length];
        using (var bitmap = new Bitmap(file))
        {
            for (int i = 0; i < infos.Length; i++)
            {
                var info = infos[i];
                using (var cut = bitmap.Clone(new Rectangle(info.x, info.y, info.width, info.height), bitmap.PixelFormat))
                using (var mem = new MemoryStream())
                {
                    cut.Save(mem, System.Drawing.Imaging.ImageFormat.Png);
                    var tex = new Texture2D(1, 1);
                    tex.LoadImage(mem.ToArray());
                    textures[i] = tex;
                }
            }
        }
        return textures;
    }
}
