/*
 * Clip UI for a canvas layer's show or hide animation; it polls the clip each frame and redraws
 * when the clip is marked dirty.
 */
using UnityEngine;
using PeldaRel.EditorUI;

namespace PeldaRel.Timelines
{
    internal class TimelineCanvasLayerClipUI : TimelineClipUI
    {
        public TimelineCanvasClipAnim Clip { get { return clip as TimelineCanvasClipAnim; } }
        protected override void Start()
        {
            base.Start();
        }

        protected override void onSetTimelineClip()
        {

        }

        private void Update()
        {
            MonitoringPropertyPanel();

        }

        private void MonitoringPropertyPanel()
        {
            if (Clip.IsDirty)
            {
                Refresh();
                UpdateDisplayWhileTimelineRefresh();
                // Clearing the flag after the refresh gives one redraw per change.
                Clip.IsDirty = false;
            }
        }

        protected override void ApplyNewSizeDelta()
        {
            name = "画布内容片段";
            var size = clip.Duration * PeldaRelEditor.Editor.TimelineSystem.Time2Pixels;
            // Width is duration times pixels per second, at least 10: 0.1 s at 50 px/s gives 5,
            // widened to 10 so short clips stay visible.
            if (size < 10)
            {
                size = 10;
            }
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);
        }

        public override void UpdateDisplayWhileTimelineRefresh()
        {
            // Falls back to a fixed label when the clip or its name is missing or blank.
            var animName = Clip?.DisplayName;
            if (!string.IsNullOrWhiteSpace(animName))
            {
                TxtLabel.text = animName;
            }
            else
            {
                TxtLabel.text = "未知动画片段";
            }
        }
    }
}
