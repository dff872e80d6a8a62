/*
 * Plays a local audio clip in step with the Player timeline. SetReference supplies the audio
 * content and SetClip the clip data, and both are needed before InitAudioBehaviour adds the
 * AudioSource. Update then calls seek every frame, and seek starts or stops the sound based on
 * where the player time falls in the clip's window. OnSaveFlush copies the live AudioSource
 * settings back into the clip data for saving. The destroy and restore hooks unregister the object
 * from AudioModule and register it again.
 */
using UnityEngine;
using static PeldaRelEditor;
using Vision.MovieDirector;
using System;
namespace PeldaRel.Audio
{
    public class AudioBehaviourLocalAudio : VisionAudioBehaviour
    {
        internal const string type = "localaudioclip";


        private AudioSource source;
        private FileHandlerAudio.AudioFile File;
        /// <summary>
        /// Lazily resolves the AudioSource: the cached one, else one already on the GameObject,
        /// else a newly added one.
        /// </summary>
        public AudioSource audioSource
        {
            get
            {
                if (!source)
                {
                    source = GetComponent<AudioSource>();
                }
                if (!source)
                {
                    source = gameObject.AddComponent<AudioSource>();
                }
                return source;
            }
        }
        public LocalAudioClip reference { get; private set; }
        public ResourceContentAudio Source { get; private set; }

        /// <summary>
        /// Seconds since the clip's start on the player timeline, for example player time 12.5 with
        /// reference.start 10 gives 2.5; the value is negative before the clip begins.
        /// </summary>
        private float relativeTime
        {
            get
            {
                return Player.Time.time - reference.start;
            }
        }

        /// <summary>
        /// Reads Source.AudioClip, so SetReference must come first; volume is copied only if
        /// SetClip has already set reference.
        /// </summary>
        internal void InitAudioBehaviour()
        {
            if (name == "GameObject")
            {
                name = "audioclip#" + UidGenerator.GetShortId();
            }
            source = gameObject.AddComponent<AudioSource>();
            source.clip = Source.AudioClip;

            if (reference != null)
            {
                source.volume = reference.volume;
            }

            Transform mountPoint = PeldaRelEditor.Editor.SceneRoot.Audios;
            transform.SetParent(mountPoint.transform);
        }

        /// <summary>
        /// When the player is stopped but audio is still sounding, playback is halted and seek is
        /// skipped for this frame.
        /// </summary>
        void Update()
        {
            // 这里是直接对Player操作， 不走command
            if (!Player.isPlaying && audioSource.isPlaying)
            {
                audioSource.Stop();
                return;
            }

            seek();
        }

        /// <summary>
        /// The same reference object becomes File.Clip, and its md5 field receives the dependency
        /// file name; placeholder names (prefix __empty or .tmp extension) are recomputed.
        /// </summary>
        public override void OnSaveFlush()
        {
            EvravelDebug.Log("写入[" + name + "]的数据到音频数据文件");
            if (File == null) File = new FileHandlerAudio.AudioFile();
            if (audioSource == null)
            {
                EvravelDebug.LogError("AudioSource为空");
                return;
            }

            SyncAudioData();
            File.Clip = reference;
            File.Clip.md5 = GetDependence();
            if (File.Name.StartsWith("__empty") || File.Extension == ".tmp")
            {
                File.recomputeNameForThisFile();
            }
        }

        /// <summary>
        /// Failures are logged, not thrown, so the save continues with whatever fields were copied
        /// before the error.
        /// </summary>
        private void SyncAudioData()
        {
            try
            {
                reference.AudioName = source.name;
                reference.length = source.clip.length;
                reference.volume = source.volume;
                reference.pitch = source.pitch;
                reference.loop = source.loop;
            }
            catch (Exception e)
            {
                EvravelDebug.LogError(string.Format("同步音频数据失败，错误详情如下\n{0}", e));
            }

        }

        internal override SoundClip GetClip()
        {
            if (source && reference != null)
            {
                reference.volume = source.volume;
            }
            else
            {
                EvravelDebug.LogWarning("Accessing an none audio object");
            }
            return this.reference;
        }
        internal override VisionFile GetConfigFile()
        {
            return File;
        }

        /// <summary>
        /// Yields null when Source.Source is not a ContentSource_AudioFile; that case is only
        /// logged.
        /// </summary>
        internal override string GetDependence()
        {
            string fileName = (Source.Source as ContentSource_AudioFile)?.FileName;
            if (string.IsNullOrEmpty(fileName))
            {
                EvravelDebug.LogError("Cannot find file while audio load dependence");
            }
            return fileName;
        }

        /// <summary>
        /// Audio plays only inside [reference.start, reference.end]. If the clip isn't loaded yet,
        /// Source is asked to prepare it, and later frames retry.
        /// </summary>
        private void seek()
        {
            if (MarkAsDestroyed) return;

            if (Player.isPlaying)
            {
                if (relativeTime < 0 || Player.Time.time > reference.end)
                {
                    stopIfAudioPlaying();
                    return;
                }

                if (source.clip == null)
                {
                    if (Source.AudioClip == null)
                    {
                        Source.PrepareAudio();
                        return;
                    }
                    source.clip = Source.AudioClip;
                }
                audioSource.pitch = Player.ElapseSpeed;
                if (!audioSource.isPlaying)
                {
                    // No new playback starts while video output is rendering.
                    if (VideoOutputUtil.isVideoRendering) return;
                    // Start position wraps by clip length: relative time 75 s on a 30 s clip
                    // starts at 15 s.
                    audioSource.time = relativeTime % (float)Source.Length.TotalSeconds;
                    audioSource.Play();
                    Debug.LogWarning("Play " + name);
                    return;
                }
            }
            else
            {
                stopIfAudioPlaying();
            }
        }

        public override void Seek(float time)
        {
            Debug.LogWarning("SEEK");
            seek();
        }

        private void stopIfAudioPlaying()
        {
            if (audioSource.isPlaying)
            {
                audioSource.Stop();
                Debug.LogWarning("Stop " + name);
            }
        }

        /// <summary>
        /// Discards any previous AudioFile; volume reaches the AudioSource only if one already
        /// exists.
        /// </summary>
        public void SetClip(LocalAudioClip clip)
        {
            reference = clip;
            File = new FileHandlerAudio.AudioFile();
            if (source != null)
                source.volume = reference.volume;
        }

        protected override void onMarkAsRestore()
        {
            base.onMarkAsRestore();
            PeldaRelEditor.Editor.AudioModule.Create(this);
        }

        protected override void onMarkAsDetroyed()
        {
            base.onMarkAsDetroyed();
            PeldaRelEditor.Editor.AudioModule.Destroy(this);
        }

        internal void SetReference(ResourceContentAudio reference)
        {
            this.Source = reference;
        }

        private void setVolume(float obj)
        {
            audioSource.volume = obj;
        }

        private float getVolume()
        {
            return audioSource.volume;
        }
    }
}
