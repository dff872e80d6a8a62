/*
 * Matches StaticScene.json regardless of case. It logs a warning that holds the file's full text
 * without processing it, and returns null.
 */
using System.IO;
using Vision.MovieDirector;

public class FileHandlerStaticSceneJson : IFileHandlerFullName
{
    public static string STATIC_SCENE_JSON_FILENAME => "StaticScene.json";

    public bool CanHandle(string fileName)
    {
        return string.Equals(
            System.IO.Path.GetFileName(fileName).ToLower(),
            STATIC_SCENE_JSON_FILENAME.ToLower());
    }

    public VisionFile Generate(string fileName)
    {
        EvravelDebug.LogWarning("从" + STATIC_SCENE_JSON_FILENAME + "中获取到内容, 但是没有做处理," + File.ReadAllText(fileName));
        return null;
    }
}
