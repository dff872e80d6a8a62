/*
 * Timeline clip view for a particle effect: it labels itself with the clip name, makes its width
 * the clip duration times the timeline's pixels-per-time scale, and ignores timeline refreshes.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityGUIFramework;

using PeldaRel.Common;

namespace PeldaRel.EditorUI
{
    public class TimelineParticleClipUI : TimelineClipUI
    {
        public override string ContentType => "TimelineParticleClipUI";
        protected override void onSetTimelineClip()
        {
            name = "特效-" + clip.ClipName;
            // The Text child is looked up only while TxtLabel is unset, so later calls reuse the
            // cached label.
            if (!TxtLabel) { TxtLabel = GetComponentInChildren<Text>(); }
            if (TxtLabel) { TxtLabel.text = name; }
        }

        protected override void ApplyNewSizeDelta()
        {
            var rect = this.Rect;
            // For example, a duration of 2.5 at a scale of 100 gives a width of 250 pixels.
            var newX = clip.Duration * PeldaRelEditor.Editor.TimelineSystem.Time2Pixels;
            this.Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newX);
        }

        public override void UpdateDisplayWhileTimelineRefresh() { }
    }
}
