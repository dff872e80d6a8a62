/*
 * Wraps one particle effect as its own timeline track. The constructor seeds the source list with
 * that effect, names the track after it and refreshes the view. CreateFrom turns an effect's
 * ParticleClip into a TimelineParticleClip. Every track shares FxModule's hidden clip-view
 * template.
 */
using System.Collections.Generic;

using UnityGUIFramework.Core;

using PeldaRel.EditorUI;
using PeldaRel.SaveAndLoad;
using PeldaRel.Timelines;

namespace PeldaRel
{
    /// <summary>
    /// 特效工程
    /// 在时间轴系统上做的统筹
    /// </summary>
    public class TimelineParticleSystem : Timeline<SFXBehaviourParticleSystem>
    {

        public TimelineParticleSystem(SFXBehaviourParticleSystem xfs)
        {
            fx = xfs;
            this.clips = new List<SFXBehaviourParticleSystem>();
            this.clips.Add(fx);
            this.Name = fx.name;
            TryUpdateViewVirtual();
        }

        private SFXBehaviourParticleSystem fx;
        public override string ContentType => "TimelineParticleClipUI";

        public override TimelineClipUI GetPrefab()
        {
            return PeldaRelEditor.Editor.FxModule.GetTimelineClipPrefab();
        }



        private List<SFXBehaviourParticleSystem> clips;


        protected override TimelineClip<SFXBehaviourParticleSystem> CreateFrom(SFXBehaviourParticleSystem item)
        {
            var fxdata = item.GetClip();
            return new TimelineParticleClip()
            {
                Parent = this,
                value = item,
                Duration = fxdata.GetDuration(),
                ClipName = (fx.name),
                EndTime = fxdata.end,
                StartTime = fxdata.start,
                FxSource = fxdata,
                GraphicColor = ResMgr.TimelineColors[nameof(TimelineClipAudio)],
            };
        }

        /// <summary>
        /// Calls DoDelete on the effect this track was built with, then removes data from the
        /// source list that the constructor seeded with that effect.
        /// </summary>
        protected override void DeleteSource(SFXBehaviourParticleSystem data)
        {
            fx.DoDelete();
            clips.Remove(data);
        }

        protected override List<SFXBehaviourParticleSystem> ListSource()
        {
            return clips;
        }
    }


}
