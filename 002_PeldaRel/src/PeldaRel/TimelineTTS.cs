/*
 * A timeline track for one TTS voice. It holds a single `AudioSourceMajor` built from the
 * behaviour's AudioSource and is named from the clip's text. Its clip node takes start, end and
 * duration from the behaviour's `TTSAudioClip`, and deleting the node also deletes the behaviour.
 */
using Evravel.TTS.Data.Task;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

using PeldaRel.Common;
using PeldaRel.EditorUI;
using PeldaRel.Timelines;
using PeldaRel.UI.TTS;

namespace PeldaRel
{
    public class TimelineTTS : Timeline<AudioSourceMajor>
    {

        public override string ContentType
        {
            get { return "TimelineTTS"; }
        }

        AudioBehaviourLocalTTS audioBehaviour;
        List<AudioSourceMajor> clips;

        /// <summary>
        /// The behaviour's `Reference` must already be set, since its content names the track;
        /// reading `audioSource` adds the component if it is missing.
        /// </summary>
        public TimelineTTS(AudioBehaviourLocalTTS audioContent)
        {
            this.audioBehaviour = audioContent;
            clips = new List<AudioSourceMajor>() { new AudioSourceMajor(audioBehaviour.audioSource) };
            Name = "语音-" + audioContent.Reference.content;
            TryUpdateViewVirtual();
        }
        public TimelineTTS(AudioBehaviourLocalTTS audioContent, TTSData data)
        {

        }

        public override TimelineClipUI GetPrefab()
        {
            var element = PeldaRelEditor.Editor.TTSModule.GetTimelineClipPrefab();
            // The clip UI gets the generated TTS data of this voice.
            element.data = audioBehaviour.Reference.data;
            return element;
        }

        /// <summary>
        /// Times come from the behaviour's `TTSAudioClip`, not from `item`; the colour is looked up
        /// by the clip class's name.
        /// </summary>
        protected override TimelineClip<AudioSourceMajor> CreateFrom(AudioSourceMajor item)
        {
            TTSAudioClip clip = audioBehaviour.Reference;
            TimelineClip<AudioSourceMajor> clipNode = new TimelineTTSClip()
            {
                Parent = this,
                value = item,
                Duration = clip.GetDuration(),
                ClipName = audioBehaviour.name,
                EndTime = clip.end,
                StartTime = clip.start,
                AudioClipSource = clip,
                GraphicColor = ResMgr.TimelineColors[typeof(TimelineTTSClip).Name]

            };
            return clipNode;
        }

        protected override void DeleteSource(AudioSourceMajor data)
        {
            clips.Remove(data);
            // Removing the only source also deletes the behaviour behind it.
            audioBehaviour.DoDelete();
        }

        protected override List<AudioSourceMajor> ListSource()
        {
            return clips;
        }
    }
}
