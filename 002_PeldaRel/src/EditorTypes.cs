/*
 * Shared editor declarations with no logic of their own: lifecycle states, two sets of copy, paste
 * and delete command codes, a reference-replacement callback, property and 3D animation clip
 * interfaces with their factories, and integer and float min/max pairs.
 */
using System;
using PeldaRel;

public enum EditorState
{
    unknow = -1,
    not_initialized = 0,
    initializing = 1,
    initialized = 2,
    running = 3,
    paused = 4,
    beforeQuit = 5,
    quiting = 6,
    quited = 7,
}

public delegate bool EraseReferenceCallback(CalraRio.Unity.Record record, object oldRef, object newRef);

public interface ExIProperty
{
    string PropertyType { get; }
    int Height { get; }
    int Location { get; set; }
}

[Serializable]
internal struct FontMaterialInfo
{
    public string StyleName;
    public string tags;
    public string thumbnail;
}

public enum HK_CMD
{
    cmd_delete = 0,
    cmd_copy = 1,
    cmd_paste = 2,
}

public enum HotkeyCMD
{
    None = 0,
    Copy = 1,
    Paste = 2,
    Delete = 3,
}

/// <summary>
/// The true argument makes any use of this enum a compile error.
/// </summary>
[Obsolete("不在内置选项中", true)]
public enum HumanFaceEmotion
{
    Peaceful = 1,
    Angry = -1,
    Normal = 0,
    Sad = -2,
    Happy = 2,
}

public interface I3DAnimationClip : IPlayableObject
{
    AnimateInfoClip AnimateClip { get; set; }
    AnimateTransformAnimate Component { get; set; }
    void ReloadParameters();
}

public interface IAnimScReateFactory
{
    I3DAnimationClip Create(string className);
}

public interface ICanvasLayerFactory
{
    ICanvasLayer GetCanvasLayer(string hint = "");
}

/// <summary>
/// Nothing here keeps Min at or below Max.
/// </summary>
[Serializable]
public struct Range
{
    public int Min;
    public int Max;
}

[Serializable]
public struct RangeF
{
    public float Min;
    public float Max;
}
