/*
 * Accepts file names starting with "canvaslayer_", builds a CanvasLayerProfile from the file and
 * registers it with the editor's canvas module before returning it.
 */
using System;
using UnityEngine;
using System.IO;
using Vision.MovieDirector;
/// <summary>
/// 处理文件：
/// canvaslayer_txt_chat_1
/// </summary>
public class FileHandlerCanvaslayer : IFileHandlerFullName
{
    public bool CanHandle(string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
            return false;
        return Path.GetFileName(fileName).StartsWith("canvaslayer_" ); 
    }

    public VisionFile Generate(string fileName)
    {
        CanvasLayerProfile r = CanvasLayerProfile.CreateFromFile(fileName);
        PeldaRelEditor.Editor.CanvasModule.RegisterCanvasFile(r);
        return r;
    }
}
