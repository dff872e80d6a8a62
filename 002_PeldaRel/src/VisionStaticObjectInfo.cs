/*
 * Builds a tree of plain records for static scene content, each with a name, a source hash, a
 * transform and a type. Element records come from a loaded FBX model file or from an exposed
 * transform in the scene. Stage records have an empty hash and gather one child per item in their
 * Elements list. Every constructor starts with an empty child list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VisionStaticObjectInfo
{
    public string Name;
    public string md5;
    public TransformData transform;
    public List<VisionStaticObjectInfo> children;

    public VisionStaticObjectType Type;

    public VisionStaticObjectInfo()
    {
        children = new List<VisionStaticObjectInfo>();
    }

    public VisionStaticObjectInfo(ModelFile3DFBX info)
    {
        children = new List<VisionStaticObjectInfo>();

        md5 = info.Source.md5Name;
        Name = info.Source.NickName;
        transform = info.transform;
        Type = VisionStaticObjectType.Element;
    }

    public VisionStaticObjectInfo(ExposedTransform obj, VisionStaticObject root) : this()
    {
        Type = VisionStaticObjectType.Element;
        Name = obj.name;
        md5 = obj.GetSourceMD5();
        transform = TransformData.FromTransform(obj.transform);
    }

    public VisionStaticObjectInfo(VisionStaticScenePart stage, VisionStaticObject root) : this()
    {
        Type = VisionStaticObjectType.Stage;
        Name = stage.name;
        md5 = string.Empty;
        var t = stage.Elements;
        // Each element becomes a child built with the same root, while the stage's own transform
        // stays unset.
        for (int i = 0, count = stage.Elements.Count; i < count; i++)
        {
            children.Add(new VisionStaticObjectInfo(stage.Elements[i], root));
        }

    }



}
