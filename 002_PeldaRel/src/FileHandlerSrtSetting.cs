/*
 * Passes the path of a name ending in srt.setting, in any case, to the subtitle module's settings
 * loader, and returns no file object.
 */
using Vision.MovieDirector;
using PeldaRel;
using static PeldaRelEditor;

public class FileHandlerSrtSetting : IFileHandlerFullName
{
    public bool CanHandle(string fileName)
    {
        // Rejects null or empty input before ToLower runs.
        if (string.IsNullOrEmpty(fileName))
            return false;
        return fileName.ToLower().EndsWith("srt.setting");
    }

    public VisionFile Generate(string fileName)
    {
        Editor.Subtitles.LoadSettingsFromFile(fileName);
        return null;
    }
}
