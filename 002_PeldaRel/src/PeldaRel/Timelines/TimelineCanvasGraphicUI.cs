/*
 * Row UI for canvas graphic timelines; it names the row after the timeline and uses the canvas
 * module's graphic clip prefab.
 */
using UnityEngine;
using PeldaRel.EditorUI;

namespace PeldaRel.Timelines
{
    internal class TimelineCanvasGraphicUI : TimelineUI
    {
        public const string ContentType = "TimelineCanvasGraphic";
        protected override void onSetNewtimeline()
        {
            name = "画布子时间轴-" + Timeline.Name;
            base.onSetNewtimeline();
        }

        public override TimelineClipUI GetPrefab()
        {
            return PeldaRelEditor.Editor.CanvasModule.GetGraphicPrefab();
        }
    }
}
