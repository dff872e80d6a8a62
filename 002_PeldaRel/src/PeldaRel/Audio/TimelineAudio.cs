/*
 * Timeline track for one local audio behaviour: it starts with a single AudioSourceMajor wrapping
 * the behaviour's AudioSource and builds clip UI from the behaviour's LocalAudioClip timing.
 */
using PeldaRel;
using PeldaRel.EditorUI;
using PeldaRel.Timelines;

namespace PeldaRel.Audio
{
    public class TimelineAudio : Timeline<AudioSourceMajor>
    {
        AudioBehaviourLocalAudio audioBehaviour;
        System.Collections.Generic.List<AudioSourceMajor> clips;
        public TimelineAudio(AudioBehaviourLocalAudio audioContent)
        {
            audioBehaviour = audioContent;
            // The list must exist before TryUpdateViewVirtual runs, because that call reads it
            // through ListSource.
            clips = new System.Collections.Generic.List<AudioSourceMajor>()
            {
            new AudioSourceMajor(
                audioBehaviour.audioSource
                )
            };
            Name = "音频-" + audioContent.name;
            TryUpdateViewVirtual();
        }

        public override string ContentType => "TimelineAudio";

        public override TimelineClipUI GetPrefab() => PeldaRelEditor.Editor.AudioModule.GetTimelineClipPrefab();

        protected override System.Collections.Generic.List<AudioSourceMajor> ListSource() => clips;

        protected override void DeleteSource(AudioSourceMajor data)
        {
            // Deleting the entry also deletes the whole audio behaviour, not just the list item.
            audioBehaviour.DoDelete();
            clips.Remove(data);
        }

        protected override TimelineClip<AudioSourceMajor> CreateFrom(AudioSourceMajor item)
        {
            LocalAudioClip _source = audioBehaviour.reference;
            // Start, end and source come from the behaviour's reference clip rather than from
            // item; the colour is looked up under the name TimelineClipAudio, and a missing key
            // throws.
            return new TimelineClipAudio()
            {
                Parent = this,
                value = item,
                Duration = VisionHelper.GetDuration(_source),
                ClipName = audioBehaviour.name,
                EndTime = _source.end,
                StartTime = _source.start,
                AudioClipSource = _source,
                GraphicColor = ResMgr.TimelineColors[typeof(TimelineClipAudio).Name]
            };
        }
    }
}
