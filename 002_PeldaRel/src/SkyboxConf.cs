/*
 * Keeps a skybox's content hash, title and thumbnail file name in a JSON file. ReadFile takes the
 * name and extension from the given path. It then either creates the file at Path with placeholder
 * values, or reads it back through onReadFromJson. Flush writes the current fields to Path again,
 * and AsignSkyData fills them from a source file whose hash the current scene computes.
 */
using LitJson;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Vision.MovieDirector;
using PeldaRel;
using PeldaRel.Common;

public class SkyboxConf : VisionFileJsonSerialized
{
    public string md5;
    public string Title;
    public string thumbnailFile;
    [IgnoreAttribute]
    object obj;
    public SkyboxConf()
    {
        Name = "sky";
        Extension = ".json";
    }

    public override bool MarkAsDirty => false;

    public override void ReadFile(string filename)
    {
        var filnam = System.IO.Path.GetFileName(filename);
        // Name becomes everything before the first dot and Extension everything from it on, so
        // "sky.day.json" gives Name "sky" and Extension ".day.json"; a name without a dot keeps
        // the constructor defaults.
        if (filnam.Contains("."))
        {
            var fi = filnam.IndexOf('.');
            Name = filnam.Substring(0, fi);
            Extension = filnam.Substring(fi, filnam.Length - fi);
        }


        var fp = Path;
        if (!File.Exists(fp))
        {
            using (StreamWriter sw = File.CreateText(fp))
            {
                Title = "unset_skybox_title";
                thumbnailFile = "";
                var str = PrettyJsonMapper.ToPrettyJson(this);
                sw.Write(str);
                sw.Flush();
            }
        }
        else
        {
            var cont = File.ReadAllText(fp);
            onReadFromJson(cont);
        }
    }

    protected override void onReadFromJson(string json)
    {
        // Deserializes into a separate instance and copies only the three data fields, so Name,
        // Extension and any other state on this object stay as they are.
        var dat = JsonMapper.ToObject<SkyboxConf>(json);

        md5 = dat.md5;
        Title = dat.Title;
        thumbnailFile = dat.thumbnailFile;
    }

    public override List<string> ListDependence()
    {
        // The hash is the only dependency reported; it is null until assigned or read.
        return new List<string>()
        {
            md5
        };
    }

    public override void Flush(WorkCache.SaveWorkCacheAsync saveWorkCacheAsync = null)
    {
        var str = JsonMapper.ToJson(this);
        File.WriteAllText(Path, str);
    }
    internal void InstantiateDeploy()
    {
        EvravelDebug.LogError("InstantiateDeploy");
    }

    public void AsignSkyData(string location,string title,string thumbnail)
    {
        md5 = AssetDatabase.CurrentScene.CheckMD5ForFile(location);
        Title = title;
        thumbnailFile = thumbnail; 
    } 
}
