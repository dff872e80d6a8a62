/*
 * Holds a loaded AudioClip with playback settings for volume, looping and fades; volume and loop
 * time default to 1.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace PeldaRel.Audio
{
    public class VisionAudioClip
    {

        public AudioClip clip;
        [System.SerializableAttribute]
        private class AudioSourceConfig
        {
            public bool Mute{get;set;}
            public float Pitch { get; set; }
            public float Stereo { get; set; }
            public float Spatial { get; set; }
            public float ReverbZone { get; set; }

            public float Volume { get; set; } = 1;
        }

        public bool is2DSource { get; set; }
        public bool LoopPlay { get; set; }
        public float LoopTime { get; set; } = 1;

        public float Volume { get; set; } = 1;

        public bool FadeIn { get; set; }
        public bool FadeOut { get; set; }

        /// <summary>
        /// A looping clip reports length 0; otherwise this reads clip.length, so clip must be set
        /// first.
        /// </summary>
        public float Length { get
            {
                if (LoopPlay)
                    return 0;
                else
                    return this.clip.length;
            }
        }
    }
}
