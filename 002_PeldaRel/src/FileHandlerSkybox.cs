/*
 * Reads files ending in "sky.json" as SkyboxConf through LitJson, applies each through
 * InstantiateDeploy, and returns the configuration.
 */
using System;
using UnityEngine;
using System.IO;
using Vision.MovieDirector;
using LitJson;
public class FileHandlerSkybox : IFileHandlerFullName
{
    public bool CanHandle(string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
            return false;
        return fileName.EndsWith("sky.json");
    }

    public VisionFile Generate(string fileName)
    {
        SkyboxConf sc = JsonMapper.ToObject<SkyboxConf>(File.ReadAllText(fileName));
        sc.InstantiateDeploy();
        return sc;
    }
   
}
