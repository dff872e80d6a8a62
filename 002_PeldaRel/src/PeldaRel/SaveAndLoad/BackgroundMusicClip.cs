/*
 * A SoundClip with an extra bgmName string. MovieDirectorProject keeps instances of it in its
 * background music list.
 */
using UnityEngine;

namespace PeldaRel.SaveAndLoad
{
    public class BackgroundMusicClip : SoundClip
    {
        public string bgmName { get; set; }
    }
}
