// Stand-in for TriLib 2's texture mapper asset base (TriLibCore.Mappers.TextureMapper), which the
// program subclasses; with no model importer, nothing asks a mapper for textures.
using UnityEngine;

namespace TriLibCore.Mappers
{
    public abstract class TextureMapper : ScriptableObject
    {
    }
}
