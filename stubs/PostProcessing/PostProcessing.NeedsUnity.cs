// Stand-in for Post Processing Stack v2, continued: the members that need the engine's LayerMask
// stand-in (built once stubs/UnityEngine has it; see Stubs.csproj).
namespace UnityEngine.Rendering.PostProcessing
{
    public sealed partial class PostProcessLayer
    {
        /// <summary>The layers whose volumes this camera's layer blends.</summary>
        public LayerMask volumeLayer;
    }
}
