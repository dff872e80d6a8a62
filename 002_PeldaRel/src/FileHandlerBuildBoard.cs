/*
 * File names starting with "boarddata_" are restored by the editor's BuildBoard module; Generate
 * returns no VisionFile for them.
 */
using System;
using UnityEngine;
using System.IO;
using Vision.MovieDirector;
class FileHandlerBuildBoard : IFileHandlerFullName
{
    public bool CanHandle(string fileName)
    {
        return Path.GetFileName(fileName).StartsWith("boarddata_") ;
    }

    public VisionFile Generate(string fileName)
    {
        PeldaRelEditor.Editor.BuildBoard.RestoreFile(fileName);
        return null;
    }
}
