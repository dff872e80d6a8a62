using PeldaRel;
using VALVAVAN.Timeline;
using Microsoft.Win32;
using UnityEngine.Networking;
using UnityEngine;
using VALVAVAN.BuildingSystem;
using VALVAVAN;

/// <summary>
/// Currently adds nothing to SoundClip.
/// </summary>
public class LocalAudioClip : SoundClip
{
    
}
