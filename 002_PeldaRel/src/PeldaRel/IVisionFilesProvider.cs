using System.Collections.Generic;
using Vision.MovieDirector;

namespace PeldaRel
{
    /// <summary>
    /// A module that adds its own files to the project when it is saved.
    /// </summary>
    public interface IVisionFilesProvider
    {
        IEnumerable<VisionFile> GetFilesToSave();
    }
}
