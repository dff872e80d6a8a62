/*
 * Stores a character bundle asset as the character's data object; an asset that is not a
 * CharacterDataObject stores null.
 */
using UnityEngine;
using v3dCharacter.Character;

public class VCAH_CharacterDataObject : IVisionCharacterAssetHandler
{
    public void Handle(Object asset, ResourceContentCharacter data)
    {
        CharacterDataObject characterDataObject = asset as CharacterDataObject;
        data.Character.m_data_obj = characterDataObject;
    }
}
