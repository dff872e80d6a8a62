using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Vision.MovieDirector;
using PeldaRel;
using static PeldaRelEditor;


public class FileHandlerTTSFile : IFileHandler
{
    public bool CanHandle(string fileName)
    {
        // The prefix match is case-sensitive and applies to the file name only, with any
        // extension.
        return Path.GetFileName(fileName).StartsWith("tts_");
    }


    public VisionFile Generate(string fileName)
    {
        // The parsed entry is handed to the TTS module to restore, then returned.
        var audioFile = VisionHelper.ToObject<Audio_TTS_File>(File.ReadAllText(fileName));
        Editor.TTSModule.RestoreOldTTSFile(audioFile);
        return audioFile;
    }


    /// <summary>
    /// JSON-serialized TTS audio entry: source reference, clip and AudioSource settings.
    /// </summary>
    public class Audio_TTS_File : VisionFileJsonSerialized
    {
        public AudioSourceConfig AudioConfig;
        public string sourceMD5;
        public TTSAudioClip clip;

        /// <summary>
        /// Forwards to clip. It throws if clip is null, for example when the JSON set clip to null.
        /// </summary>
        public string content
        {
            get { return clip.content; }
            set { clip.content = value; }
        }

        /// <summary>
        /// Every construction, including one made during deserialization, draws a new random name
        /// before any field is read.
        /// </summary>
        public Audio_TTS_File()
        {
            recomputeNameForThisFile();
            AudioConfig = new AudioSourceConfig();
            clip = new TTSAudioClip();
        }

        public override List<string> ListDependence()
        {
            // The list always holds exactly one entry, sourceMD5, even when that value is null.
            return new List<string>() { sourceMD5 };
        }

        protected override void onReadFromJson(string json)
        {
            // Parses into a temporary instance and copies only these three fields, so this object
            // keeps its own Name and Extension. The name drawn by the temporary's constructor is
            // discarded.
            Audio_TTS_File a = VisionHelper.ToObject<Audio_TTS_File>(json);
            clip = a.clip;
            sourceMD5 = a.sourceMD5;
            AudioConfig = a.AudioConfig;
            a = null;
        }

        internal void recomputeNameForThisFile()
        {
            Extension = ".json";
            // Uses the same "tts_" prefix that FileHandlerTTSFile.CanHandle matches.
            Name = "tts_" + UidGenerator.GetRamString(16);
        }
    }


    /// <summary>
    /// Plain snapshot of AudioSource settings so they can be stored as JSON. ReadFrom and WriteTo
    /// mirror each other property for property. A property added here must be added to both, or it
    /// will either not be captured or not be applied.
    /// </summary>
    public class AudioSourceConfig
    {
        /// AudioSource 设置

        //
        // 摘要:
        //     Is the audio clip looping?
        public bool loop { get; set; }
        //
        // 摘要:
        //     When set, the listener's volume property will not have any effect on the sources.
        public bool ignoreListenerVolume { get; set; }
        //
        // 摘要:
        //     Stereo pan (only set when the AudioSource has been initialized with "AddAudio").
        //     At the moment of this writing, it was not clear what the difference is between
        //     AudioSource.panStereo and AudioSource.panLevel.
        public float panStereo { get; set; }
        //
        // 摘要:
        //     Sets how much this AudioSource is affected by 3D spatialisation calculations
        //     (attenuation, doppler etc). 0.0 makes the sound full 2D, 1.0 makes it full 3D.
        public float spatialBlend { get; set; }
        //
        // 摘要:
        //     Enables or disables spatialization.
        public bool spatialize { get; set; }
        //
        // 摘要:
        //     Enables or disables spatial reverb for this AudioSource.
        public bool spatializePostEffects { get; set; }
        //
        // 摘要:
        //     Sets the amount by which the signal from the AudioSource will be mixed into
        //     the global reverb associated with the Reverb Zones.
        public float reverbZoneMix { get; set; }
        //
        // 摘要:
        //     The bypassEffects flag is a callback for the OnAudioFilterRead function. If set,
        //     this filter is removed from the effect chain. See notes.
        public bool bypassEffects { get; set; }
        //
        // 摘要:
        //     If set, a low pass, high pass or distortion filter can be applied to the listener
        //     after mixing the signal from all audio sources in the scene.see notes.
        public bool bypassListenerEffects { get; set; }
        //
        // 摘要:
        //     Determines if the Reverb Zones mix from this AudioSource is applied or not.See
        //     notes.
        public bool bypassReverbZones { get; set; }
        //
        // 摘要:
        //     Sets the scale of the doppler effect that is applied for velocity differences
        //     between listener and AudioSource.
        public float dopplerLevel { get; set; }
        //
        // 摘要:
        //     Sets the spread angle (in degrees) of a 3d stereo or multichannel sound in speaker
        //     space.
        public float spread { get; set; }
        //
        // 摘要:
        //     Sets the priority of the AudioSource.
        public int priority { get; set; }
        //
        // 摘要:
        //     When set, mutes the output signal completely.
        public bool mute { get; set; }
        //
        // 摘要:
        //     Within the Min distance the AudioSource will cease to grow louder in volume.
        public float minDistance { get; set; }
        //
        // 摘要:
        //     (Logarithmic rolloff) MaxDistance is the distance a sound stops attenuating at.
        //     Anything between $$min$$ and $$max$$ is used to specifically define the volume
        //     between this range.
        public float maxDistance { get; set; }
        //
        // 摘要:
        //     Sets or gets the current playback time position of the audio in samples even
        //     if it is still only streamed and not fully available. For streams you can set
        //     the play position within the range [0 .. loaded data size]. This is particularly
        //     useful when you need to synchronize a streaming audio clip with playback of the
        //     image.
        public int timeSamples { get; set; }
        //
        // 摘要:
        //     The pitch of the audio source.
        public float pitch { get; set; }
        //
        // 摘要:
        //     The volume of the audio source (0.0 to 1.0).
        public float volume { get; set; }

        /// <summary>
        /// Copies the same 19 properties that WriteTo applies.
        /// </summary>
        public void ReadFrom(AudioSource audio)
        {
            loop = audio.loop;
            ignoreListenerVolume = audio.ignoreListenerVolume;
            panStereo = audio.panStereo;
            spatialBlend = audio.spatialBlend;
            spatialize = audio.spatialize;
            spatializePostEffects = audio.spatializePostEffects;
            reverbZoneMix = audio.reverbZoneMix;
            bypassEffects = audio.bypassEffects;
            bypassListenerEffects = audio.bypassListenerEffects;
            bypassReverbZones = audio.bypassReverbZones;
            dopplerLevel = audio.dopplerLevel;
            spread = audio.spread;
            priority = audio.priority;
            mute = audio.mute;
            minDistance = audio.minDistance;
            maxDistance = audio.maxDistance;
            // timeSamples is the playback position, so the snapshot records where playback was
            // when it was taken.
            timeSamples = audio.timeSamples;
            pitch = audio.pitch;
            volume = audio.volume;
        }
        public void WriteTo(AudioSource audio)
        {
            audio.loop = loop;
            audio.ignoreListenerVolume = ignoreListenerVolume;
            audio.panStereo = panStereo;
            audio.spatialBlend = spatialBlend;
            audio.spatialize = spatialize;
            audio.spatializePostEffects = spatializePostEffects;
            audio.reverbZoneMix = reverbZoneMix;
            audio.bypassEffects = bypassEffects;
            audio.bypassListenerEffects = bypassListenerEffects;
            audio.bypassReverbZones = bypassReverbZones;
            audio.dopplerLevel = dopplerLevel;
            audio.spread = spread;
            audio.priority = priority;
            audio.mute = mute;
            audio.minDistance = minDistance;
            audio.maxDistance = maxDistance;
            // Writing timeSamples moves the target source's playback position to the saved sample.
            audio.timeSamples = timeSamples;
            audio.pitch = pitch;
            audio.volume = volume;
        }
    }
}
