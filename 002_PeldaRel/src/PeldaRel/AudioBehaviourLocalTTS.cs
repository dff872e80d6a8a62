/*
 * Plays one text-to-speech voice clip in the scene and keeps it in step with the editor's playback
 * clock. `Reference` holds the timeline data (start, end, volume) and `Source` holds the loaded
 * audio resource. `SetReference` and `SetClip` supply these. `InitAudioBehaviour` then adds the
 * AudioSource and parents the object under the scene's TTS container. Each frame, `Update` and
 * `Seek` start the sound at the right offset while the player time is inside the clip, and stop it
 * otherwise. `OnSaveFlush` fills an `Audio_TTS_File` that `GetConfigFile` returns, and writes the
 * AudioSource's volume, pitch and loop back into `Reference`.
 */
using static FileHandlerTTSFile;
using UnityEngine;
using Vision.MovieDirector;

using PeldaRel.Common;

namespace PeldaRel
{
    /// <summary>
    /// 本地配音的data数据的class 存储stream路径的同时 存储timeline态数据
    /// </summary>
    public class AudioBehaviourLocalTTS : VisionAudioBehaviour
    {
        /// <summary>
        /// Filled by the `audioSource` getter or by `InitAudioBehaviour`; `Seek` reads
        /// `source.clip` directly, so one of them must have run before playback.
        /// </summary>
        private AudioSource source;
        /// <summary>
        /// Save record, created by `SetClip` or lazily in `OnSaveFlush`; `GetConfigFile` returns it
        /// as is, so it is null before either has run.
        /// </summary>
        private Audio_TTS_File file;
        public AudioSource audioSource
        {
            get
            {
                // The Unity bool test also treats a destroyed component as missing, so a destroyed
                // source is looked up or re-added here.
                if (!source)
                {
                    source = GetComponent<AudioSource>();
                }

                if (!source)
                {
                    //重新创建一个音频的组件
                    source = gameObject.AddComponent<AudioSource>();
                }
                return source;
            }
        }

        public TTSAudioClip Reference { get; private set; }
        public ResourceContentAudio Source { get; private set; }

        /// <summary>
        /// Seconds into the clip: with the player at 12.5 and the clip starting at 10 this is 2.5,
        /// and it is negative before the clip starts.
        /// </summary>
        float relativeTime => Player.Time.time - Reference.start;

        /// <summary>
        /// While the player is paused this only stops the sound and skips `Seek`; otherwise every
        /// frame goes through `Seek`.
        /// </summary>
        private void Update()
        {
            if (!Player.isPlaying && audioSource.isPlaying)
            {
                audioSource.Stop();
                return;
            }
            Seek();
        }
        /// <summary>
        /// The argument is ignored; the position is always derived from the player clock.
        /// </summary>
        public override void Seek(float time)
        {
            Seek();
        }

        /// <summary>
        /// 设置时间轴数据
        /// </summary>
        /// <param name="clip"></param>
        public void SetClip(TTSAudioClip clip)
        {
            this.Reference = clip;
            // A fresh file replaces any earlier one, so save data built before a new clip is set
            // is dropped.
            file = new Audio_TTS_File();

            // Volume is applied only when the source already exists; `InitAudioBehaviour` applies
            // it again when it creates the source.
            if (source != null)
            {
                source.volume = Reference.volume;
            }
        }

        /// <summary>
        /// `Source` must be set through `SetReference` first, since its AudioClip is read here; a
        /// new AudioSource is added even if one exists.
        /// </summary>
        internal void InitAudioBehaviour()
        {
            source = gameObject.AddComponent<AudioSource>();
            source.clip = Source.AudioClip;
            if (Reference != null)
            {
                source.volume = Reference.volume;
            }

            // The short id makes each object name distinct; the play and stop tips log this name.
            base.name = "TTSaudioclip#" + UidGenerator.GetShortId();
            var tts = PeldaRelEditor.Editor.SceneRoot.TTSAudios;
            transform.SetParent(tts.transform);
        }

        /// <summary>
        /// Pulls the live AudioSource volume into `Reference` before returning it; after the
        /// warning it still returns `Reference`, which may be null.
        /// </summary>
        internal override SoundClip GetClip()
        {
            if (source && Reference != null)
            {
                Reference.volume = source.volume;
            }
            else
            {
                EvravelDebug.LogWarning("Accessing an none audio object");
            }
            return Reference;
        }

        public override void OnSaveFlush()
        {
            if (file == null)
            {
                file = new Audio_TTS_File();
            }

            file.clip = this.Reference;
            if (audioSource != null)
            {
                // Copies the AudioSource settings into the file's audio config.
                file.AudioConfig.ReadFrom(audioSource);
            }
            else
            {
                EvravelDebug.LogError("TTS的AudioSource为空");
            }

            if (source == null)
            {
                EvravelDebug.LogError("TTS的资源引用为空");
            }
            else
            {
                file.sourceMD5 = GetDependence();
            }

            // Files still carrying a placeholder name ("__empty" prefix or ".tmp" extension) get a
            // real name computed before saving.
            if (file.Name.StartsWith("__empty") || file.Extension == ".tmp")
            {
                file.recomputeNameForThisFile();
            }

            if (!string.IsNullOrEmpty(file.sourceMD5))
            {
                // Looks up the scene resource by the stored id and writes the two returned values
                // into the clip's sound-file fields.
                Common.AssetDatabase.CurrentScene.tryGetResource(file.sourceMD5, out string guid, out string md5);
                Reference.ReferenceSoundFile = md5;
                Reference.md5 = guid;
            }
            else
            {
                EvravelDebug.LogError(
                    "TTS的资源引用为空, 无法进行片段更新操作");
            }

            // Any exception while copying volume, pitch and loop is only reported as a tip, so the
            // rest of the save is not interrupted.
            try
            {
                Reference.volume = source.volume;
                Reference.pitch = source.pitch;
                Reference.loop = source.loop;
            }
            catch
            {
                EvravelDebug.TipsError("跟新tts属性失败");

            }
        }
        internal override VisionFile GetConfigFile()
        {
            return file;
        }

        /// <summary>
        /// Takes the file name only when the source is an audio-file source; after logging a
        /// missing name it still performs the lookup, and the first out value is returned.
        /// </summary>
        internal override string GetDependence()
        {
            var fileName = (Source.Source as ContentSource_AudioFile)?.FileName;

            if (string.IsNullOrEmpty(fileName))
            {
                EvravelDebug.LogError("Cannot find file while audio load dependence");
            }

            Common.AssetDatabase.CurrentScene.tryGetResource(fileName, out string guid, out fileName);
            
            return guid;
        }

        internal void SetReference(ResourceContentAudio reference)
        {
            this.Source = reference;
        }

        /// <summary>
        /// Decides each frame whether the sound should play, and from where, using only the player
        /// time and `Reference.start` and `Reference.end`.
        /// </summary>
        void Seek()
        {
            if (MarkAsDestroyed)
            {
                return;
            }

            if (Player.isPlaying)
            {
                // Outside the clip's [start, end] window the sound is stopped; both bounds are
                // inclusive for playing.
                if (relativeTime < 0 || Player.Time.time > Reference.end) //小于
                {
                    StopIfAudioPlaying();
                    return;
                }

                if (Player.Time.time > Reference.end) //大于
                {
                    StopIfAudioPlaying();
                    return;
                }

                // If the audio resource is not loaded yet, loading is requested and playback is
                // retried on a later frame; otherwise the loaded clip is attached.
                if (source.clip == null)
                {
                    if (Source.AudioClip == null)
                    {
                        Source.PrepareAudio();
                        return;
                    }
                    else
                    {
                        source.clip = Source.AudioClip;
                    }
                }

                // Pitch follows the player speed, so audio runs faster or slower with the
                // timeline.
                audioSource.pitch = Player.ElapseSpeed;
                if (audioSource.isPlaying == false)
                {
                    // 视频导出的时候是不需要启动音频的，一来浪费CPU，二来是由于目前导出线程和Unity实际使用的主循环线程是不匹配的
                    if (VideoOutputUtil.isVideoRendering)
                    {
                        return;
                    }

                    // The offset wraps on the clip length: 7 s into the window with a 5 s file
                    // starts at 2 s.
                    audioSource.time = relativeTime % (float)Source.Length.TotalSeconds;
                    // Play is only called when not already playing, so calling this every frame
                    // does not restart the sound.
                    audioSource.Play();
                    EvravelDebug.Tips("Play " + name);
                }
            }
            else
            {
                StopIfAudioPlaying();
            }


        }

        void StopIfAudioPlaying()
        {

            if (audioSource.isPlaying)
            {
                audioSource.Stop();
                EvravelDebug.Tips("Stop " + name);
            }

        }

        /// <summary>
        /// Marking the object destroyed removes its clip from the TTS timeline display.
        /// </summary>
        protected override void onMarkAsDetroyed()
        {

            //从时间轴显示上移除片段
            PeldaRelEditor.Editor.TTSModule.DeleteTimeline(this);
        }

        /// <summary>
        /// Restoring the object puts its clip back on the TTS timeline display.
        /// </summary>
        protected override void onMarkAsRestore()
        {
            //在时间轴显示上恢复片段
            PeldaRelEditor.Editor.TTSModule.RestoreTimeline(this);
        }
    }
}
