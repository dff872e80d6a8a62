/*
 * Builds a particle config from a file ending in .vfx, where case matters, and restores it into
 * the effects module. Exceptions go to Program.HandleException and null is returned.
 */
using System;
using Vision.MovieDirector;
using PeldaRel;
using static PeldaRelEditor;

public class FileHandlerVFX : IFileHandlerFullName
{
    public bool CanHandle(string fileName)
    {
        return fileName.EndsWith(".vfx");
    }

    public VisionFile Generate(string fileName)
    {
        try
        {
            ParticleConfigFile particleFile = ParticleConfigFile.CreateFrom(fileName);
            Editor.FxModule.RestoreFxs(particleFile);
            return particleFile;
        }
        catch (Exception e)
        {
            Program.HandleException(e);
        }

        return null;
    }
}
