/*
 * Declares an empty TextureMapper subclass that can be created as an asset from the TriLib/Evravel
 * Create menu.
 */
using TriLibCore.SFB;
using UnityEngine;

namespace TriLibCore.Mappers {
	[CreateAssetMenu(menuName = "TriLib/Evravel/none type text mapper")]
	public class NoneTypeTextureMapper : TextureMapper {

	}
}
