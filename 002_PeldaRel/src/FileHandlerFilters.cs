/*
 * Passes non-empty file names ending in ".filter.json" to the editor's PostProcessingMgr module,
 * which produces the VisionFile.
 */
using System;
using UnityEngine;
using Vision.MovieDirector;
using PeldaRel;

    class FileHandlerFilters : IFileHandlerFullName
    {

    public bool CanHandle(string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
            return false;
        return fileName.EndsWith(".filter.json");
    }

    public VisionFile Generate(string fileName)
    {
        PostProcessingMgr PostProcessingMgr = null;

        // The lookup fills PostProcessingMgr, and the next call uses it directly, so the module
        // must exist in the editor.
        PeldaRelEditor.Editor.TryGetEditorModule<PostProcessingMgr>(out PostProcessingMgr);
        return PostProcessingMgr.ProcessFilterFile(fileName);
    }

}
