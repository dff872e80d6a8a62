/*
 * JSON-serialised save file for a canvas layer, holding its guid, transform snapshot, image and
 * text clip data, component name and background settings. SetSourceReference binds it to a live
 * layer. Flush pulls the current clip profiles from that layer and stamps each with the layer
 * guid. It then lets the layer write its own fields and writes the whole object as JSON to Path,
 * but only when the layer's change counter differs from the last flushed version. ListDependence
 * gathers the unique image IDs and font references the clips need.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Vision.MovieDirector;
using PeldaRel;

public class CanvasLayerProfile : VisionFileJsonSerialized
{
    [NonSerialized, IgnoreAttribute] private ICanvasLayer canvasLayer;

    [IgnoreAttribute] public ICanvasLayer Component => canvasLayer;
    public string guid;
    public TransformData snap;
    public RawImageClip[] images;
    public TextClip[] texts;
    public string ComponentName;
    public Color BackGroundColor = new Color(0.2235294f, 0.3774648f, 0.9490196f, 0.2f);
    public bool BackGroundActived = false;

    [NonSerialized, IgnoreAttribute]
    private int fileVersion = -1;
    [IgnoreAttribute]
    public override bool MarkAsDirty => fileVersion != canvasLayer.changes;

    protected override void onReadFromJson(string json)
    {
        EvravelDebug.LogError("NotImplementedException");
    }

    /// <summary>
    /// Also refreshes the images and texts fields from the layer as a side effect. Image IDs are
    /// deduplicated but not filtered for empty values; empty font references are skipped. texts
    /// must be non-null. Example: images with IDs A and B plus a text using font A give [A, B].
    /// </summary>
    public override List<string> ListDependence()
    {
        var ret = new List<string>();
        images = canvasLayer.GetImagetProfiles();
        if (images != null)
        {
            foreach (var img in images)
            {
                if (!ret.Contains(img.ExtraData.ImageID))
                {
                    EvravelDebug.Tips("ImgDep:" + img.ExtraData.ImageID);
                    ret.Add(img.ExtraData.ImageID);
                }
            }
        }

        texts = canvasLayer.GetTextProfiles();
        foreach (var item in texts)
        {
            var fref = item.ExtraData.FontRefer;
            if (!string.IsNullOrEmpty(fref))
            {
                if (!ret.Contains(fref))
                {
                    ret.Add(fref);
                }
            }
        }

        EvravelDebug.Tips($"Canvas Profile Dependece ({ret.Count}) :{this.Name}\n" + string.Join("\n", ret), "#059");
        return ret;
    }

    /// <summary>
    /// Returns early with a warning when no layer is bound, which is the state right after
    /// CreateFromFile.
    /// </summary>
    public override void Flush(WorkCache.SaveWorkCacheAsync saveWorkCacheAsync = null)
    {
        if (canvasLayer == null)
        {
            EvravelDebug.LogWarning("Canvas layer is null.");
            return;
        }
        if (MarkAsDirty)
        {
            images = canvasLayer.GetImagetProfiles();
            texts = canvasLayer.GetTextProfiles();

            // The version is recorded before writing; guid, name and transform snapshot are copied
            // from the layer, and snap must already exist.
            fileVersion = canvasLayer.changes;
            this.guid = canvasLayer.guid;
            ComponentName = canvasLayer.name;
            snap.ReadFromTransform(canvasLayer.transform);

            foreach (var item in images)
            {
                item.CanvasGUID = guid;
            }
            foreach (var item in texts)
            {
                item.CanvasGUID = guid;
            }

            // The layer writes its own fields, such as the background settings, before ToJson so
            // they are included; WriteAllText replaces any existing file at Path.
            canvasLayer.OnSaveFlush();
            var json = JsonMapper.ToJson(this);
            System.IO.File.WriteAllText(Path, json);
        }
    }

    public override void ReadFile(string filename)
    {
    }

    internal void SetSourceReference(ICanvasLayer source)
    {
        this.canvasLayer = source;
    }

    internal static CanvasLayerProfile CreateFromFile(string fileName)
    {
        // Name becomes the file name with its extension; no layer is bound, so Flush does nothing
        // until SetSourceReference is called.
        var ret = JsonMapper.ToObject<CanvasLayerProfile>(System.IO.File.ReadAllText(fileName));
        ret.Name = System.IO.Path.GetFileName(fileName);
        return ret;
    }
}
