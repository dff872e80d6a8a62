/*
 * Parses a file named sky.json, in any letter case, into a SkyboxConf and returns it right away. A
 * coroutine applies it to the skybox module later.
 */
using LitJson;
using System.Collections;
using System.IO;
using Vision.MovieDirector;
using PeldaRel;
using PeldaRel.SaveAndLoad;
using static PeldaRelEditor;

public class FileHandlerJsonSkyboxConfig : IFileHandlerFullName
{
    public bool CanHandle(string fileName)
    {
        string fileNameonly = Path.GetFileName(fileName).ToLower();
        return string.Equals("sky.json", fileNameonly);
    }

    public VisionFile Generate(string fileName)
    {
        var setting = JsonMapper.ToObject<SkyboxConf>(File.ReadAllText(fileName));
        CoroutineProcessor.Begin(waitEditorInitFinishLoadSkybox(setting), "");
        return setting;
    }

    IEnumerator waitEditorInitFinishLoadSkybox(SkyboxConf file)
    {
        EvravelDebug.Tips("准备加载天空盒子", "#1F6");
        while (PeldaRelEditor.isEditorReady == false) yield return new UnityEngine.WaitForEndOfFrame();
        while (GlobalCacheMgr.cacheReady == false) yield return new UnityEngine.WaitForEndOfFrame();
        Editor.SkyboxModule.ReloadFrom(file);
        EvravelDebug.Tips("加载天空盒子完毕", "#1F6");
    }
}
