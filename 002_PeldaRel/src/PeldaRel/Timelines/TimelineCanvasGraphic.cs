/*
 * Timeline row for a canvas graphic, built around one main clip whose animation info is refreshed
 * from the source graphic before each draw. Subclasses call SetNewClip to swap the default clip
 * for a specific one.
 */
using System.Collections.Generic;
using UnityEngine;
using PeldaRel.EditorUI;
using PeldaRel.Module.Core;
using PeldaRel.Properties.Core;
using PeldaRel.UI;

namespace PeldaRel.Timelines
{
    /// <summary>
    /// 画布组件时间轴
    /// </summary>
    public class TimelineCanvasGraphic : Timeline
    {
        protected VisionGraphicBehaviour source;

        protected TimelineCanvasClipGraphic mainClip;
        protected List<TimelineClip> _clips = new List<TimelineClip>();

        public TimelineCanvasGraphic()
        {
            SetNewClip(new TimelineCanvasClipGraphic());
        }

        public override string ContentType { get { return TimelineCanvasGraphicUI.ContentType; } }
        public override List<TimelineClip> TimelineClips { get { return _clips; } }

        protected void SetNewClip(TimelineCanvasClipGraphic clip)
        {
            // Afterwards the list holds only the new clip; the default clip from the constructor
            // is discarded.
            mainClip = clip;
            mainClip.Parent = this;
            _clips.Clear();
            _clips.Add(clip);
        }

        public override List<TimelineClip> ComputeNeedToDrawItem()
        {
            // Refreshing before returning makes the drawn clip match the source's current
            // animation.
            mainClip.UpdataAnimInfo(source);

            return _clips;
        }

        public override void Delete(TimelineClip clip)
        {
            EvravelDebug.Log($"删除{Name}时间轴片段","#F00");
            _clips.Remove(clip);
            // Deleting the clip also deletes the source graphic itself.
            source.DoDelete();
        }

        /// 获取预制体 - 获取动画片段预制体
        public override TimelineClipUI GetPrefab()
        {
            return PeldaRelEditor.Editor.CanvasModule.GetGraphicPrefab();
        }

        public override void Select(TimelineClip clip)
        {

        }

        public IProperty[] GetClipProperties()
        {
            return mainClip.Properties;
        }
    }
}
