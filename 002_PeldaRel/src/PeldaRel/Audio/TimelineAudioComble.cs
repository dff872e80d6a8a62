/*
 * Declares a read-only wrapper that gives an AudioClip a StateCodeObject identity, and a timeline
 * over such wrappers that only supplies its content type.
 */
using UnityEngine;
using PeldaRel;
using PeldaRel.EditorUI;
using PeldaRel.Timelines;

namespace PeldaRel.Audio
{
    public class AudioClipMajor : StateCodeObject
    {
        public AudioClip Clip { get; }

        public AudioClipMajor(AudioClip clip)
        {
            Clip = clip;
        }
    }
    /// <summary>
    /// timeline创建一个时间线条目
    /// </summary>
    public class TimelineAudioComble : Timeline<AudioClipMajor>
    {

        public override string ContentType => "TimelineAudioComble";
    }
}
