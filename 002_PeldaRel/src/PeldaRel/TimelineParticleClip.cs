/*
 * Timeline clip for one particle effect. It cannot be resized, and after an edit it writes its new
 * start and end times back into its ParticleClip source.
 */
using UnityEngine.UI;

using PeldaRel.EditorUI;
using PeldaRel.Timelines;
using AssetDatabase = PeldaRel.Common.AssetDatabase;


namespace PeldaRel
{
    public class TimelineParticleClip : TimelineClip<SFXBehaviourParticleSystem>
    {
        public ParticleClip FxSource { get; set; }

        public override bool ResizeAble { get => false; set { } }

        public override void ReloadData()
        {
        }
        protected override void onSetNewValue()
        {
        }
        public override void OnAfterEdit()
        {
            // FxSource is filled in by TimelineParticleSystem.CreateFrom; a clip without it keeps
            // its edits on the timeline only.
            if (FxSource != null)
            {
                FxSource.UpdateNewTime(StartTime, EndTime);
            }
        }


    }
}
