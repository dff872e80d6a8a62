/*
 * Maps a Unity asset's runtime type name, lowercased, to a handler through one lazily created
 * shared instance. The constructor registers handlers for text assets, textures, prefabs and
 * character data objects, and both lookups return the matching handler or null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class VisionCharacterFactory
{
    private static VisionCharacterFactory m_instance= null;
    public static VisionCharacterFactory Util
    {
        get
        {
            if (m_instance== null)
            {
                m_instance = new VisionCharacterFactory();
            }
            return m_instance;
        }
    }

    
    /// <summary>
    /// Keys are lowercased type names, so lookups ignore case.
    /// </summary>
    private Dictionary<string, IVisionCharacterAssetHandler> handlers= new Dictionary<string, IVisionCharacterAssetHandler>();
    private VisionCharacterFactory()
    {
        handlers.Add(typeof(TextAsset).Name.ToLower(), new VCAH_TextAsset());
        handlers.Add(typeof(Texture).Name.ToLower(), new VCAH_Texture());
        handlers.Add(typeof(Texture2D).Name.ToLower(), new VCAH_Texture());
        handlers.Add(typeof(GameObject).Name.ToLower(), new VCAH_GamePrefab());
        handlers.Add(typeof(v3dCharacter.Character.CharacterDataObject).Name.ToLower(), new VCAH_CharacterDataObject());
    }

    public IVisionCharacterAssetHandler GetHandler(Object obj)
    {
        // Unity's bool test treats destroyed objects as null too.
        if (!obj)
        {
            return null;
        }
        // Only exact runtime type names match, so a RenderTexture returns null.
        return GetHandler(obj.GetType().Name);
    }

    public IVisionCharacterAssetHandler GetHandler(string type)
    {
        type = type.ToLower();
        if (handlers.ContainsKey(type))
        {
            return handlers[type];
        }
        return null;
    }
}
