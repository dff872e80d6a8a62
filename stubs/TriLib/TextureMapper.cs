// Stand-in for TriLib 2's texture mapper asset base (TriLibCore.Mappers.TextureMapper), which the
// program subclasses; the stand-in reads textures itself and asks no mapper.
using UnityEngine;

namespace TriLibCore.Mappers
{
    public abstract class TextureMapper : ScriptableObject
    {
    }
}
