/*
 * Reads a file named project.json, in any case, into a project file. It hands that file to the
 * save-and-load module, then applies its light settings.
 */
using System;
using System.IO;
using Vision.MovieDirector;
using PeldaRel.SaveAndLoad;
using static PeldaRelEditor;

public class FileHandlerMDProject : IFileHandlerFullName
{
    public bool CanHandle(string fileName)
    {
        return string.Equals("project.json", Path.GetFileName(fileName).ToLower());
    }

    public VisionFile Generate(string fileName)
    {
        var file = new PeldaRel.SaveAndLoad.MovieDirectorProjectJsonFile();
        file.ReadFile(fileName);
        // The lighting module reference is taken before OnLoadProject runs, and that same
        // reference gets UpdateLightSetting afterwards.
        var lightmodule = Editor.LightingModule;
        Editor.SaveAndLoad.OnLoadProject(file);
        lightmodule.UpdateLightSetting(file);
        return file;
    }
}
