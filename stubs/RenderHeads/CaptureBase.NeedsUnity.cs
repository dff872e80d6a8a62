// Stand-in for RenderHeads AVPro Movie Capture, continued: the members that need the engine's
// Camera and RenderTexture stand-ins (built once stubs/UnityEngine has them; see Stubs.csproj).
using UnityEngine;

namespace RenderHeads.Media.AVProMovieCapture
{
    public partial class MotionBlur
    {
        /// <summary>The accumulated frame.</summary>
        public RenderTexture FinalTexture { get; internal set; }
    }

    public abstract partial class CaptureBase
    {
        protected Camera[] _motionBlurCameras;

        /// <summary>The anti-aliasing level to render the camera with: the setting, else 1 (none).</summary>
        protected int GetCameraAntiAliasingLevel(Camera camera) => _renderAntiAliasing > 0 ? _renderAntiAliasing : 1;
    }
}
