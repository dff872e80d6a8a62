/*
 * Declares LocalAudioClip, a SoundClip subtype that adds no members.
 */
using PeldaRel;
using Microsoft.Win32;
using UnityEngine.Networking;
using UnityEngine;

public class LocalAudioClip : SoundClip
{
    
}
