using UnityEngine;

public class VCAH_GamePrefab : IVisionCharacterAssetHandler
{
    /// <summary>
    /// Only an object named "Character" or "character" becomes the model; other named objects are
    /// ignored without a log.
    /// </summary>
    public void Handle(Object asset, ResourceContentCharacter data)
    {
        GameObject gameObject = asset as GameObject;
        string text = gameObject?.name;
        if (string.IsNullOrEmpty(text))
        {
            EvravelDebug.Log("Character Bundle Contains un named asset (GO)");
        }
        else if (text == "Character" || text == "character")
        {
            data.Character.Character = gameObject;
        }
    }
}
