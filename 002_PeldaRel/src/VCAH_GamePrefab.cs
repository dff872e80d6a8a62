/*
 * Takes the GameObject named "Character" or "character" from a character bundle as the character
 * prefab. Unnamed or non-GameObject assets are logged, and other names are ignored.
 */
using UnityEngine;

public class VCAH_GamePrefab : IVisionCharacterAssetHandler
{
    public void Handle(Object asset, ResourceContentCharacter data)
    {
        GameObject prefab = asset as GameObject;
        string assetName = prefab?.name;
        if (string.IsNullOrEmpty(assetName))
        {
            EvravelDebug.Log("Character Bundle Contains un named asset (GO)");
        }
        else if (assetName == "Character" || assetName == "character")
        {
            data.Character.Character = prefab;
        }
    }
}
