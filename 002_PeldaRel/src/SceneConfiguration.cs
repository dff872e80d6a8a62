/*
 * SceneConfiguration describes a static scene stored as an asset bundle and is saved as JSON
 * holding the name, file, type and base64 bundle bytes. The bundle constructor embeds a file's
 * bytes and adds itself to the editor cache. The file-name constructor reads the JSON and deploys
 * itself to the scene root. GetPrefab loads the bundle on first use, from SceneFile on disk or
 * else from RawData, and caches the bundle's first GameObject.
 */
using LitJson;
using QualaDex;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Vision.MovieDirector;
using static PeldaRelEditor;
using Viewer = HinxCor.Win32.MessageBox;
using XmlElement = System.Xml.Serialization.XmlElementAttribute;

/// <summary>
/// 表示一个Unity3d场景文件的数据结构, 用做静态场景加载.
/// </summary>
[Serializable]
public class SceneConfiguration : VisionFileJsonSerialized
{
    /// <summary>
    /// The file name, matching the Name and Extension set in preinit.
    /// </summary>
    [IgnoreAttribute]
    public const string LEVEL_ART_CFG_NAME = "levelart.json";

    [XmlElement]
    public string SceneName { get; set; }
    [XmlElement]
    public string SceneFile { get; set; }

    [XmlElement]
    public string SceneType { get; set; }

    [XmlElement]
    public string RawData { get; set; }

    /// <summary>
    /// The only SceneType that GetPrefab loads; other types return whatever is already in sceneobj.
    /// </summary>
    private const string _TYPE_ASSETBUNDLE = "assetsbundle";

    /// <summary>
    /// The cached root object, filled by LoadContentFromABundle.
    /// </summary>
    [IgnoreAttribute]
    private object sceneobj;

    #region 魔改版
    /// <summary>
    /// Embeds the bundle bytes as base64, so the scene can still load when SceneFile is missing
    /// later.
    /// </summary>
    public SceneConfiguration(ResourceContentSceneLocalPureAB abcontent)
    {
        preinit();
        SceneName = abcontent.FileName;
        SceneFile = abcontent.FileName;
        SceneType = _TYPE_ASSETBUNDLE;
        RawData = Convert.ToBase64String(File.ReadAllBytes(abcontent.FileName));
        Editor.cache.Root.Add(this);
    }

    #endregion

    /// <summary>
    /// Parameterless constructor for deserialization.
    /// </summary>
    public SceneConfiguration()
    {
        // need serialized.
    }

    public SceneConfiguration(string fileName)
    {
        preinit();
        ReadFile(fileName);
        Editor.SceneRoot.Deploy(this);
    }

    private void preinit()
    {
        Name = "levelart";
        Extension = ".json";
    }

    [IgnoreAttribute]
    public override bool MarkAsDirty
    {
        get
        {
            return false;
        }
    }

    public override void ReadFile(string filename)
    {
        string json = File.ReadAllText(filename);
        onReadFromJson(json);
    }

    public override List<string> ListDependence()
    {
        return new List<string>() { SceneFile };
    }

    /// <summary>
    /// A parse error is logged and handled, and the properties are left unchanged.
    /// </summary>
    protected override void onReadFromJson(string json)
    {
        JsonData jd = null;
        try
        {
            jd = JsonMapper.ToObject(json);

        }
        catch (Exception e)
        {
            EvravelDebug.LogError("从json中读取内容发生了错误, 无法解释静态场景的内容(大地图)");
            Program.HandleException(e);
            return;
        }

        preinit();
        SceneName = (string)jd["SceneName"];
        SceneFile = (string)jd["SceneFile"];
        SceneType = (string)jd["SceneType"];
        RawData = (string)jd["RawData"];
    }

    /// <summary>
    /// An existing file at Path is deleted before the new JSON is written.
    /// </summary>
    public override void Flush(WorkCache.SaveWorkCacheAsync saveWorkCacheAsync = null)
    {
        string json = VisionHelper.ToJson(this, false);
        if (File.Exists(Path))
        {
            File.Delete(Path);
        }
        File.WriteAllText(Path, json);
    }

    internal GameObject GetPrefab()
    {
        string tp = SceneType;
        switch (tp)
        {
            case _TYPE_ASSETBUNDLE: CheckBundleRootObject(); break;
        }

        return sceneobj as GameObject;
    }

    /// <summary>
    /// Returns at once once a GameObject is cached. A file on disk is preferred over RawData, and
    /// invalid base64 is logged and treated as no data.
    /// </summary>
    private void CheckBundleRootObject()
    {
        if (sceneobj != null && sceneobj is GameObject)
        {
            return;
        }

        Byte[] rawData = null;
        if (File.Exists(SceneFile))
        {
            rawData = File.ReadAllBytes(SceneFile);
        }
        else if (!string.IsNullOrEmpty(RawData))
        {
            try
            {
                rawData = Convert.FromBase64String(RawData);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

        }
        if (rawData != null && rawData.Length != 0)
        {
            LoadContentFromABundle(rawData);
        }
        else
        {
            Debug.LogError("Unable Load Scene");
        }
    }

    private void LoadContentFromABundle(Byte[] rawData)
    {
        using (Stream ms = new MemoryStream(rawData))
        {
            AssetBundle abd = AssetBundle.LoadFromStream(ms);
            if (abd == null)
            {
                EvravelDebug.LogError("从设定的bundle中加载场景失败.");
                Viewer.ShowTopMost("场景加载失败, 似乎格式已经过时或者存在错误");
                return;
            }

            GameObject[] ga = abd.LoadAllAssets<GameObject>();
            abd.LoadAllAssets<TextAsset>();

            // The first loaded GameObject becomes the scene root.
            sceneobj = ga[0];
            // Unload(false) releases the bundle but keeps the assets already loaded, so sceneobj
            // stays valid.
            abd.Unload(false);
        }// using内存流
    }


}
