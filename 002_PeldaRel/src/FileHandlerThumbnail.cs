/*
 * Recognizes thumbnail PNGs by their suffix, matched case-insensitively so "Scene_Thumbnail.PNG"
 * counts, and represents each as a ThumbnailVisionFile.
 */
using UnityEngine;
using System;
using System.IO;
using Vision.MovieDirector;

public class FileHandlerThumbnail : IFileHandlerFullName
{
    /// <summary>
    /// Carries only a fixed display name: it lists no dependencies, reads and writes nothing, and
    /// MarkAsDirty is always false.
    /// </summary>
    class ThumbnailVisionFile : VisionFile
    {
        public ThumbnailVisionFile():base()
        {
            this.Name = "Thumbnail (Editor)";
        }
        public ThumbnailVisionFile( string fileName):this()
        {
  
        }

        public override System.Collections.Generic.List<string> ListDependence()
        {
            return new System.Collections.Generic.List<string>();
        }

        public override bool MarkAsDirty
        {
            get;
        }

        public override void CopyThisTo(Stream s)
        {
          
        }

        public override void ReadFrom(Stream s)
        {
  
        }
    }
    public bool CanHandle(string fileName)
    {
        return fileName.ToLower().EndsWith("thumbnail.png");
    }
    public VisionFile Generate(string fileName)
    {
        return new ThumbnailVisionFile(fileName);
    }
}
