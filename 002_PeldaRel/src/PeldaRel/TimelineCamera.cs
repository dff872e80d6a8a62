/*
 * Shows the camera keys as clips on one timeline track. The source list is a copy of the module's
 * flags, and each key becomes a zero-length clip that starts at the key's time. Deleting a clip
 * removes its key from the module's list. UpdateView rebuilds the clips and numbers them in order
 * of key time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using PeldaRel.Timelines;
using static PeldaRelEditor;

namespace PeldaRel
{
    public class TimelineCamera : Timeline<CameraFrame>
    {
        public CameraModule module;
        public override string ContentType => "TimelineCamera";

        public TimelineCamera()
        {
            Name = "镜头";
            Height = 94f;
        }

        public override EditorUI.TimelineClipUI GetPrefab()
        {
            return module.GetTimelineUIPrefab();
        }
        /// <summary>
        /// Returns a new list, so changes the base class makes to it leave the module's flags
        /// alone.
        /// </summary>
        protected override List<CameraFrame> ListSource()
        {
            return new List<CameraFrame>(module.flags);
        }

        protected override void DeleteSource(CameraFrame data)
        {
            module.flags.Remove(data);
        }
        protected override TimelineClip<CameraFrame> CreateFrom(CameraFrame item)
        {
            return new TimelineClipCamera()
            {
                value = item,
                ClipName = "CameraKeyFrame",
                StartTime = item.time,
                PixelWidth = 1,
                Duration = 0,
                Parent = this
            };
        }

        /// <summary>
        /// After the base refresh, the mapping keys are sorted by time and each clip's index is set
        /// to its rank. Keys at times 5, 1 and 3 get indices 2, 0 and 1.
        /// </summary>
        public void UpdateView()
        {
            TryUpdateViewVirtual();
            var mkeys = GetMappingKeys();
            mkeys.Sort(sortCameraFlagByItsIndex);
            var count = mkeys.Count;
            for (int i = 0; i < count; i++)
            {
                var id = GetMappingID(mkeys[i]);
                var clip = GetTimelineClipByUID(id) as TimelineClipCamera;
                clip.index = i;
            }
        }

        /// <summary>
        /// A clip stays visible while a 200-pixel icon starting at its time overlaps the shown
        /// range. With 0.01 s per pixel the icon spans 2 s, so a clip at 8 s is still shown when
        /// the range starts at 9.5 s.
        /// </summary>
        protected override bool displayConditionRiched(TimelineClip<CameraFrame> item)
        {
            var tlsys = PeldaRelEditor.Editor.TimelineSystem;
            float timeMin = tlsys.RepresentStart;
            float timeMax = tlsys.RepresentEnd;
            var iconWidth = 200;
            var iconTimeDuration = tlsys.Pixel2Time * iconWidth;
            if (item.StartTime + iconTimeDuration < timeMin)
            {
                return false;
            }
            if (item.StartTime > timeMax)
            {
                return false;
            }
            return true;
        }

        int sortCameraFlagByItsIndex(CameraFrame x, CameraFrame y)
        {
            return x.time.CompareTo(y.time);
        }
    }

}
