/*
 * Runs for names ending in subtitle.json, where case matters. It gets or creates a cached subtitle
 * file keyed by the path, then reads it and loads it into the subtitle module.
 */
using Vision.MovieDirector;
using PeldaRel;
using static PeldaRelEditor;

/// <summary>
/// 从文本类型，转换到字幕控制的文件
/// </summary>
public class FileHandlerSubtitle : IFileHandlerFullName
{
    public bool CanHandle(string fileName)
    {
        return fileName.EndsWith("subtitle.json");
    }

    public VisionFile Generate(string fileName)
    {
        VisionFileSrt file = null;
        Program.SafeRun(() =>
        {
            file = GlobalCacheMgr.cache.GetOrCreate<VisionFileSrt>(fileName);
            file.ReadFile(fileName);
            Editor.Subtitles.LoadFromFile(file);
        }, "配置字幕文件发生了错误");
        return file;
    }
}
