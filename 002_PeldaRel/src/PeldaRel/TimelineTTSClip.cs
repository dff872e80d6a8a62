/*
 * A timeline node for a TTS clip; after an edit it pushes the new start and end back into the
 * linked `TTSAudioClip`.
 */
using PeldaRel.Timelines;

namespace PeldaRel
{
    public class TimelineTTSClip : TimelineClip<AudioSourceMajor>
    {
        public override void OnAfterEdit()
        {
            // Nodes without a linked clip ignore edits.
            if (AudioClipSource != null)
            {
                AudioClipSource.UpdateNewTime(StartTime, EndTime);
            }
        }

        public override void ReloadData()
        {
        }

        public TTSAudioClip AudioClipSource { get; set; }

        protected override void onSetNewValue()
        {

        }
        public void OnSetNewClip()
        {
        }
    }
}
