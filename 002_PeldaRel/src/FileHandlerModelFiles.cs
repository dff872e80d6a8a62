/*
 * Deserializes model JSON into a ModelFile3DFBX, parents it under the global cache root and queues
 * it on the scene root for loading.
 */
using System;
using System.IO;
using LitJson;
using static PeldaRelEditor;
using Vision.MovieDirector;
using PeldaRel;

public class FileHandlerModelFiles : IFileHandlerFullName
{
    public const string FileExtension = ".vinf";

    public bool CanHandle(string fileName)
    {
        fileName = Path.GetFileName(fileName);
        // Only the name part is tested, and case matters, so "a.VINF" fails while "_3dobj_x" with
        // no extension passes.
        return fileName.EndsWith(FileExtension) ||
            fileName.StartsWith("_3dobj_");
    }

    public VisionFile Generate(string filename)
    {
        var modelfile = JsonMapper.ToObject<ModelFile3DFBX>(File.ReadAllText(filename));
        modelfile.parent = GlobalCacheMgr.cache.Root;
        Editor.SceneRoot.MarkAsToLoad(modelfile);
        return modelfile;
    }
}
