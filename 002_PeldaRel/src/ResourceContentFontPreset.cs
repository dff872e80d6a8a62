/*
 * Keeps its own copy of a TextMeshPro font material and applies that look to new font assets.
 * Either constructor copies the material and stores its shader keywords, comma-joined, as tags.
 * CreateFrom passes the stored copy to CombineWith, which builds an asset from a Font and then
 * overwrites its shader, properties and keywords.
 */
using System.Text;
using TMPro;
using UnityEngine;

public class ResourceContentFontPreset : ResourceContent
{
    public Texture PreviewImage { get; internal set; }

    public Material originMaterial;

    internal FontMaterialInfo Info;
    public string FileSHA1;

    public ResourceContentFontPreset(Material mat)
    {
        originMaterial = new Material(mat);
        originMaterial.shaderKeywords = mat.shaderKeywords;
        Info.tags = GetString(mat.shaderKeywords);
    }

    public ResourceContentFontPreset(Material mat, Texture2D texture)
    {
        PreviewImage = texture;
        originMaterial = new Material(mat);
        originMaterial.shaderKeywords = mat.shaderKeywords;
        Info.tags = GetString(mat.shaderKeywords);
    }
    private string GetString(string[] shaderKeywords)
    {
        StringBuilder stringBuilder = new StringBuilder();

        for (int i = 0; i < shaderKeywords.Length; i++)
        {

            stringBuilder.Append(shaderKeywords[i]);
            // The comma goes only between items, so {"A","B"} gives "A,B" and an empty array gives
            // an empty string.
            if (i != shaderKeywords.Length - 1)
            {
                stringBuilder.Append(',');
            }
        }
        return stringBuilder.ToString();
    }

    public TMP_FontAsset CreateFrom(Font font)
    {
        return CombineWith(font, originMaterial);
    }

    public static TMP_FontAsset CombineWith(Font font, Material originMaterial)
    {
        TMP_FontAsset fontAsset = VisionFontCenter.CreateFont(font);
        // The atlas textures are read before the material is changed and assigned back afterward.
        // The first texture becomes the atlas and the material's main texture, so an empty array
        // would throw.
        Texture2D[] atlasTexturess = fontAsset.atlasTextures;
        fontAsset.material.shader = originMaterial.shader;
        fontAsset.material.CopyPropertiesFromMaterial(originMaterial);
        fontAsset.material.shaderKeywords = originMaterial.shaderKeywords;
        fontAsset.atlasTextures = atlasTexturess;
        fontAsset.atlas = atlasTexturess[0];
        fontAsset.material.mainTexture = fontAsset.atlas;
        return fontAsset;
    }
}
