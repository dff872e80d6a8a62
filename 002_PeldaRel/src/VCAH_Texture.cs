/*
 * Accepts only a texture named "thumbnail", in any case, as the character's thumbnail. Other
 * textures are logged as errors, and non-textures are ignored.
 */
using UnityEngine;

public class VCAH_Texture : IVisionCharacterAssetHandler
{
    public void Handle(Object asset, ResourceContentCharacter data)
    {
        // Unity's bool conversion is false for null and for destroyed objects, so a failed cast is
        // skipped.
        if ((bool)(asset as Texture))
        {
            string text = asset.name.ToLower();
            switch (text)
            {
                case "thumbnail":
                    data.thumbnail = (Texture)asset;
                    break;
                default:
                    unableHandleLog("Not Handle :" + text);
                    break;
            }
        }
    }

    private void unableHandleLog(object v)
    {
        Debug.LogError(v);
    }
}
