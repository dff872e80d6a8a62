/*
 * Presents the module's subtitles as a timeline track: each Subtitle becomes a
 * TimelineSubtitleClip carrying its text, start and end, and deleting a clip removes the subtitle
 * from the module. The track also supplies an add-button time from ClipRangeHelper.TestCreatePoint
 * plus 0.05, cached and refreshed through a key, and clicking inserts a clip there. The module
 * field must be set before the track lists or deletes anything.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using PeldaRel.EditorUI;
using PeldaRel.Module;
using PeldaRel.Timelines;
using PeldaRel.UI;

using static PeldaRelEditor;

namespace PeldaRel
{
    internal class TimelineSubtitle : Timeline<Subtitle>, AddableBehaviour, IPanelObserver
    {
        internal SubtitlesModule module;

        TimelineSubtitleClipUI prefab;

        public override string ContentType => "TimelineSubtitle";

        protected virtual bool ShouldCreateAddButton => UserInputUtility.MousePosition.y < Editor.UI.BottomPanelHeigh;

        public TimelineSubtitle()
        {
            Name = "全局字幕";
        }

        public override TimelineClipUI GetPrefab()
        {
            // The clip prefab is created once under the timeline rect and kept inactive as a
            // template.
            if (!prefab)
            {
                RectTransform Parent = Editor.TimelineGUI.Rect;
                prefab = GenericTimelineClipUI.Create<TimelineSubtitleClipUI>(Parent, "");
                prefab.gameObject.SetActive(false);
            }

            return prefab;

        }

        protected override TimelineClip<Subtitle> CreateFrom(Subtitle item)
        {
            TimelineSubtitleClip tmc = new TimelineSubtitleClip();

            tmc.value = item;
            tmc.Parent = this;
            tmc.Duration = VisionHelper.GetDuration(item);
            tmc.ClipName = item.content;
            tmc.StartTime = item.start;
            tmc.EndTime = item.end;

            tmc.GraphicColor = ResMgr.TimelineColors[nameof(TimelineSubtitleClip)];

            return tmc;
        }

        protected override void DeleteSource(Subtitle data)
        {
            module.Remove(data);

        }
        internal TimelineSubtitleClip GetClip(Subtitle subtitle)
        {
            // Clips are matched by reference to the Subtitle, not by content; null is returned
            // when no clip holds it.
            List<TimelineSubtitleClip> clips = TimelineClips.Select(clip => clip as TimelineSubtitleClip).ToList();
            for (int i = 0, count = clips.Count; i < count; i++)
            {
                if (subtitle == clips[i].value) return clips[i];
            }
            return null;
        }
        protected override List<Subtitle> ListSource()
        {
            return module.GetSubtitles();
        }

        int lastVeryId;
        float preferAddItemTime;

        float AddableBehaviour.Time
        {
            get
            {

                // When the pointer is not below the bottom panel height, 99999 is returned instead
                // of a computed point.
                if (!ShouldCreateAddButton) return 99999;
                List<Subtitle> srts = module.GetSubtitles();
                int count = 0;
                if (srts != null) count = srts.Count;
                // Key mixing a fifth-of-a-second tick with the subtitle count by bitwise OR; e.g.
                // at 2.0 s the tick is 10, and with 5 subtitles the key is 10|5 = 15. The point is
                // searched again only when the key changes.
                int vareId = (int)(Time.time * 5) | count;
                if (vareId != lastVeryId)
                {
                    lastVeryId = vareId;
                    //获取可以直接创建 的位置。。。。
                    preferAddItemTime = ClipRangeHelper.TestCreatePoint<Subtitle>(srts, 0.2f) + 0.05f;
                }
                return preferAddItemTime;
            }
        }

        public void AddButtonClick()
        {
            // Uses the cached time rather than recomputing, so the clip is inserted where the
            // button was placed.
            Editor.Subtitles.InsertClipAt(preferAddItemTime, 1.5f, 0.1f);
        }

        public void RefreshPanel()
        {
            UpdateVirtualView();
        }
    }
}
