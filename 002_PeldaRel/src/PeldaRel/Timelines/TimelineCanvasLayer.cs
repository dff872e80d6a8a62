/*
 * Timeline for a canvas layer with two clips, one for the show animation and one for the hide
 * animation. It also owns the list of timelines grouped under the layer, which starts with itself;
 * adding or removing entries marks the timeline GUI dirty. Whenever either clip's time range
 * changes, the layer receives the show start, the hide end and both durations.
 */
using System.Collections.Generic;
using UnityEngine;
using PeldaRel.EditorUI;
using PeldaRel.Module.Core;
using PeldaRel.UI;
using QualaDex.Events;
namespace PeldaRel.Timelines
{
    public class TimelineCanvasLayer : Timeline, ITimelinePopup
    {
        private ICanvasLayer canvasLayer;
        private List<Timeline> timelines;
        private  TimelineCanvasLayerClipUI prefab;
        private TimelineCanvasClipAnim showCanvas;
        private TimelineCanvasClipAnim hideCanvas;
        private bool isLocked;
        private UnityBoolEvent onLockStateChanged;

        public TimelineCanvasLayer(ICanvasLayer canvasLayer)
        {
            TimelineClips = new List<TimelineClip>();
            this.canvasLayer = canvasLayer;
            timelines = new List<Timeline>();
            timelines.Add(this);
            // The range starts at the player's current time and runs to the capture length.
            StartTime = Player.Time.time;
            EndTime = Player.CaptureMaxLength;
            Height = 35;
            Space = 5;
            // A null object name becomes an empty string.
            Name = canvasLayer.gameObject.name ?? "";
            // Show is added before hide, so TimelineClips[0] is show and [1] is hide.
            TimelineClips.Add(CreateShowAnimationClip());
            TimelineClips.Add(CreateHideAnimationClip());
        }

        public override List<TimelineClip> TimelineClips { get; }
        public int Space { get; }
        public float StartTime { get; set; }
        public float EndTime { get; set; }
        public override string ContentType { get { return TimelineCanvasLayerUI.ContentType; } }
        internal bool IsLocked
        {
            get
            {
                return isLocked;
            }
            set
            {
                // Raises the event on every set, even when the value is unchanged, and only once
                // someone has read OnLockStateChanged.
                isLocked = value;
                onLockStateChanged?.Invoke(value);
            }
        }

        internal UnityBoolEvent OnLockStateChanged
        {
            get
            {
                // Created on first access so listeners can subscribe before any state change.
                if (onLockStateChanged == null)
                {
                    onLockStateChanged = new UnityBoolEvent();
                }
                return onLockStateChanged;
            }
        }


        private TimelineClip CreateHideAnimationClip()
        {
            // Cached, so repeated calls return the same clip and the listener is added only once.
            if (hideCanvas == null)
            {
                hideCanvas = new TimelineCanvasClipAnim(canvasLayer.CanvasHide);
                hideCanvas.OnAnimationTimeRangeChanged.AddListener(OnUpdateAnimationInfo);

            }
            return hideCanvas;
        }

        private TimelineClip CreateShowAnimationClip()
        {
            if (showCanvas == null)
            {
                showCanvas = new TimelineCanvasClipAnim(canvasLayer.CanvasShown);
                showCanvas.OnAnimationTimeRangeChanged.AddListener(OnUpdateAnimationInfo);

            }
            return showCanvas;
        }

        public override List<TimelineClip> ComputeNeedToDrawItem()
        {
            // Re-reads both animations from the layer so the drawn clips match its current
            // settings.
            showCanvas.UpdateAnim(canvasLayer?.CanvasShown);
            hideCanvas.UpdateAnim(canvasLayer?.CanvasHide);
            return TimelineClips;
        }

        public override void Delete(TimelineClip clip)
        {
        }

        public override TimelineClipUI GetPrefab()
        {
            // Built once under the timeline GUI rect, kept hidden and returned again on later
            // calls.
            if (!prefab)
            {
                var rect = PeldaRelEditor.Editor.TimelineGUI.Rect;
                prefab = GenericTimelineClipUI.Create<TimelineCanvasLayerClipUI>(rect, "");
                prefab.gameObject.SetActive(false);
            }
            
            return prefab;
        }

        public List<Timeline> ListTimelines()
        {
            return timelines;
        }

        public void AddTimeline(Timeline timeline)
        {
            timelines.Add(timeline);
            PeldaRelEditor.Editor.TimelineGUI.SetDirty();
        }

        public void RemoveTimeline(Timeline timeline)
        {
            timelines.Remove(timeline);
            PeldaRelEditor.Editor.TimelineGUI.SetDirty();
        }

        public override void Select(TimelineClip clip)
        {
        }

        internal void SetDirty()
        {
            PeldaRelEditor.Editor.TimelineGUI.SetDirty();
        }

        void OnUpdateAnimationInfo()
        {
            // The start comes from the show clip and the end from the hide clip, e.g. show
            // starting at 1 s and hide ending at 5 s gives the layer the range 1..5.
            canvasLayer.UpdateAnimateInfo(showCanvas.StartTime, hideCanvas.EndTime, showCanvas.Duration, hideCanvas.Duration);
        }

        internal void SetMarkAsDestroyed(bool v)
        {
            EvravelDebug.TipsWarning("SetMarkAsDestroyed");
        }

        internal void SetVisible(bool visible)
        {
            EvravelDebug.TipsWarning("SetVisible");
        }
    }
}
