using QualaDex.R2.PRS.Concat;
using QualaDex.VBS;
using UnityEngine;
using Vision.MovieDirector;

public class VisionFileCreateTTSAudio : IVisionFileCreateHandler
{
    /// <summary>
    /// Takes no action on any file.
    /// </summary>
    public void Handle(VisionFile fff)
    {
    }
}
