/*
 * AudioMixer subclass whose constructor adds nothing to the base constructor.
 */
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using PeldaRel.Medias.Audio;

namespace PeldaRel.Medias.Audio
{
    public class NAudioAudioMixer : AudioMixer
    {
        public NAudioAudioMixer() : base()
        {

        }
    }
}
