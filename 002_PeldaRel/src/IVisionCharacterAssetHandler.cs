/*
 * Handles a loaded Unity asset together with its ResourceContentCharacter data.
 */
using UnityEngine;
public interface IVisionCharacterAssetHandler
{
	void Handle(UnityEngine.Object asset, ResourceContentCharacter data);
}
