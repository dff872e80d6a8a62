/*
 * Accepts every file name and wraps the file as a raw data link. The link is registered with the
 * current scene's asset database.
 */
using System.IO;
using Vision.MovieDirector;
using PeldaRel;
using PeldaRel.Common;
using PeldaRel.ExAssets;
using static PeldaRelEditor;

/// <summary>
/// 从任意文件转换成原始数据文件,把包含在这里的数据视为一个资源数据进行处理
/// </summary>
public class FileHandlerRawData : IFileHandler
{
    public bool CanHandle(string fileName)
    {
        return true;
    }

    public VisionFile Generate(string fileName)
    {
        var rawAssetFile = new VisionRawDataLink()
        {
            md5 = Path.GetFileNameWithoutExtension(fileName),
            originFileName = fileName
        };
        AssetDatabase.CurrentScene.Register(rawAssetFile);
        return rawAssetFile;
    }
}
