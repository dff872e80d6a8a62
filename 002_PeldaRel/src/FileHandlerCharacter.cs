/*
 * Loads "Character_"-prefixed files as VisionFileCharacter objects and attaches each to the global
 * cache root before returning it.
 */
using UnityEngine;
using System.IO;
using Vision.MovieDirector;
using PeldaRel;

public class FileHandlerCharacter : IFileHandlerFullName   {
    public bool CanHandle(string fileName)
    {
        return Path.GetFileName(fileName).StartsWith("Character_");
    }

    public VisionFile Generate(string fileName)
    {
        VisionFileCharacter t = VisionFileCharacter.CreateFrom(fileName);

        t.parent = GlobalCacheMgr.cache.Root  ;
        return t;
    }
}
