using System;
using QualaDex.R2.PRS.Concat;
using QualaDex.SPI;
using QualaDex.VBS;
using UnityEngine;
using Vision.MovieDirector;
using Sirenix.Utilities;

[Obsolete("不再使用SRT", true)]
public class VisionFileCreateSRT : IVisionFileCreateHandler
{
    /// <summary>
    /// Takes no action on any file.
    /// </summary>
    public void Handle(VisionFile file)
    {
    }
}
