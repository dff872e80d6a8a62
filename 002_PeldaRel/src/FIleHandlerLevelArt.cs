/*
 * Turns non-empty file names ending in "levelart.json" into a SceneConfiguration; the test is on
 * the end of the full path.
 */
using System;
using UnityEngine;
using Vision.MovieDirector;

public class FIleHandlerLevelArt : IFileHandlerFullName
{
    public bool CanHandle(string fileName )
    {
        if (string.IsNullOrEmpty(fileName))
            return false;
       return    fileName.EndsWith("levelart.json") ;
    }

    public VisionFile Generate(string fileName)
    {
        return new SceneConfiguration(fileName);
    }
}
