/*
 * Texture resource record holding a display name, identifier and Unity texture.
 */
using UnityEngine;

public class ResourceContentTexture : ResourceContent
{
    public string DisplayName;
    public string TextureID;
    public Texture texture;
}
