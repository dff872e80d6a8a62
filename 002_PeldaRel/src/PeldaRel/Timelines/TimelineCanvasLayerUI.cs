/*
 * Row UI for a canvas layer timeline; it reacts to the layer's lock state changes.
 */
using UnityGUIFramework.Core;
using PeldaRel.EditorScene;
using PeldaRel.EditorUI;
using UnityEngine;

namespace PeldaRel.Timelines
{
    internal class TimelineCanvasLayerUI : TimelineUI
    {
        private TimelineCanvasLayer canvasTimeline;
        public const string ContentType = "TimelineCanvasLayer";

        protected override void Start()
        {
            // Depends on onSetNewtimeline having set canvasTimeline before Start runs.
            canvasTimeline.OnLockStateChanged.AddListener(OnLockStateChanged);
        }


        public override TimelineClipUI GetPrefab()
        {
            return base.GetPrefab();
        }


        protected override void onSetNewtimeline()
        {
            name = "画布时间轴-" + Timeline.Name;
            base.onSetNewtimeline();
            // Null if the timeline is not a TimelineCanvasLayer.
            canvasTimeline = this.Timeline as TimelineCanvasLayer;
        }

        void OnLockStateChanged(bool isLocked)
        {
            onCustomFeaturesChanged(lockState);
        }
    }
}
