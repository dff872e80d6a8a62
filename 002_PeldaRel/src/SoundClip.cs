using System;
using UnityEngine;

/// <summary>
/// An audio clip on the timeline: the sound file it plays (by MD5 in the scene's assets, or by
/// path), its display name and its playback settings.
/// </summary>
[Serializable]
public class SoundClip : ClipRange
{
    public string md5;

    public string ReferenceSoundFile;

    public string AudioName;

    public float length;

    public float volume = 1;

    public float pitch = 1;

    public bool loop;

    public AudioType type;
}
