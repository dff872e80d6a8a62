using System;
using RenderHeads.Media.AVProMovieCapture;

namespace PeldaRel
{
    /// <summary>
    /// What the export page asks the video output to render.
    /// </summary>
    public class VideoOutputConfig
    {
        public audioType audioType;
        /// <summary>
        /// True once rendering has reached its end.
        /// </summary>
        public Func<bool> endPointChecker;
        public CaptureBase.Resolution resolution;
        public CaptureBase.FrameRate frameRate;
        public VideoFormat videoType;
        public string outputDir;
        public int Width;
        public int Height;
    }
}
