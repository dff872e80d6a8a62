/*
 * Timeline-editing module that forwards clip selection and hover states to the editor's timeline
 * UI. It also computes the free gap a clip can move within, bounded by its neighbours on the same
 * timeline.
 */
using PeldaRel.EditorUI;
using PeldaRel.Module.Core;
using PeldaRel.Timelines;

namespace PeldaRel
{
    public class TimelineEditor : EditorModule
    {
        public TimelineEditor()
        {
            ModuleName = "时间轴编辑器";
        }

        internal void MarkSelect(TimelineClipUI clip, bool select = true)
        {
            Editor.TimelineEditorUI.TraceElement(clip, select);
        }

        internal void MarkHover(TimelineClipUI clip, bool isStay)
        {
            Editor.TimelineEditorUI.TraceElementHover(clip, isStay);
        }

        /// <summary>
        /// min becomes the latest end among other clips that end at or before this clip's start.
        /// max becomes the earliest start among those that begin at or after its end. Overlapping
        /// clips are ignored. Example: clip 5–8 with neighbours 0–3, 2–4 and 10–12 gives min 4 and
        /// max 10. With no parent, no clips or only itself, the defaults of 0 and float.MaxValue
        /// are kept.
        /// </summary>
        internal void ComputeMaxMinSpacingForClip(TimelineClip clip, out float min, out float max)
        {
            min = 0;
            max = float.MaxValue;

            var timeline = clip.Parent;
            if (null == timeline)
            {
                EvravelDebug.TipsError("时间轴不存在无法计算");
                return;
            }
            var timelineClips = timeline.TimelineClips;
            if (null == timelineClips || timelineClips.Count == 0)
            {
                EvravelDebug.TipsError("有时间轴,但是没有任何内容");
                return;
            }
            if (timelineClips.Count == 1)
            {
                EvravelDebug.Tips("仅有自身, 可以随意移动");
                return;
            }
            foreach (var item in timelineClips)
            {
                if (clip == item) continue;
                var start = item.StartTime;
                var end = item.EndTime;
                if (end <= clip.StartTime)
                {
                    min = min < end ? end : min;
                }
                if (start >= clip.EndTime)
                {
                    max = max > start ? start : max;
                }
            }
        }
    }
}
