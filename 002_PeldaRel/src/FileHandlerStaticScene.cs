/*
 * Handles staticscene.vmap, in any case. It tells the scene root to wait for the VMap loader, then
 * loads the map additively in a coroutine and returns null.
 */
using System.Collections;
using UnityEngine;
using Vision.MovieDirector;
using static PeldaRelEditor;

public class FileHandlerStaticScene : IFileHandlerFullName
{
    public bool CanHandle(string fileName)
    {
        return string.Equals(System.IO.Path.GetFileName(fileName).ToLower(), "staticscene.vmap");
    }

    public VisionFile Generate(string fileName)
    {
        Editor.SceneRoot.WaitVMaploader();
        CoroutineProcessor.Begin(loadSceneAsync(fileName), "");
        return null;
    }

    IEnumerator loadSceneAsync(string file)
    {
        EvravelDebug.Tips("异步恢复文件.");
        while (!PeldaRelEditor.isEditorReady) yield return null;
        yield return new WaitForEndOfFrame();
        VisionStaticObject root;
        // Retries at each frame end until the root tests true. The null-conditional chain lets a
        // missing editor or scene root just count as not ready yet.
        do
        {
            root = Editor?.SceneRoot?.GetSceneRootObject();
            yield return new WaitForEndOfFrame();
        } while (!root);
        yield return SceneLoaderAttribute.GetLoader(SceneSourceType.VMap).loadAdditveStaticSceneAsync(file, root, "");
    }
}
