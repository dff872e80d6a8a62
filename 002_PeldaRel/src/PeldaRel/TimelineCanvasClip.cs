/*
 * Timeline clips that expose editable properties for canvas content. The base clip names its panel
 * from ItemName, falling back to a fixed label, and offers a single screen-coordinate property.
 * TimelineCanvasClipAnim wraps an ICanvasAnimate whose start and end times it reads and writes
 * directly. Its name and time-range properties mark the clip dirty when edited. Edits to the time
 * range flow into the animation, while UpdateAnim and OnAfterEdit push the animation's times back
 * into the property.
 */
using System;
using UnityEngine;
using PeldaRel.Datas;
using PeldaRel.Timelines;
using static PeldaRelEditor;
using PeldaRel.Properties.Core;
using PeldaRel.Properties;

namespace PeldaRel
{
    public class TimelineCanvasClip : TimelineClip, IPropertiesProvider
    {
        protected string ItemName;

        public string PropertyPanelName {
            get {
                if (!string.IsNullOrEmpty(ItemName))
                    return ItemName;
                return "画布片段";
            }
        }

        public IProperty[] Properties {
            get {
                return GetGraphicProperties();
            }
        }

        public virtual void OnActivePropertiesPanel() {
            EvravelDebug.NotImplementedException();
        }

        public virtual void OnDeactivedPropertiesPanel() {
            EvravelDebug.NotImplementedException();
        }

        public object TargetObject => this;

        protected virtual IProperty[] GetGraphicProperties() {
            // The default property ranges from 0 to 100.
            return new IProperty[] {
                new Property_Vector2("屏幕坐标", "X", "Y", 0, 100)
            };
        }

    }

    internal class TimelineCanvasClipAnim : TimelineCanvasClip
    {
        private ICanvasAnimate m_AnimReference;
        private IProperty[] properties;
        private Property_NameField p_name;
        private Property_Vector2 timeRange;

        private UnityEngine.Events.UnityEvent onAnimationTimeRangeChanged;

        public TimelineCanvasClipAnim(ICanvasAnimate animationEntity) {
            m_AnimReference = animationEntity;
            ItemName = "画布时间轴动画";
            p_name = new Property_NameField(GetAnimationName, SetAnimationName);
            // The time range is limited to 0..65535, and its changes go through
            // OnChangedTimeRange.
            timeRange = new Property_Vector2("片段起始", "开始", "结束", 0, 65535);
            timeRange.onValueChanged.AddListener(OnChangedTimeRange);
            properties = new IProperty[] {
                p_name, timeRange
            };
        }

        public string DisplayName => m_AnimReference?.DisplayName;

        bool isDirty = false;

        internal bool IsDirty {
            get {
                return isDirty;
            }
            set {
                isDirty = value;
            }
        }

        public override float StartTime { get { return m_AnimReference.StartTime; } set { m_AnimReference.StartTime = value; } }

        /// <summary>
        /// EndTime is stored as a duration measured from the current start, so StartTime must be
        /// set first. Example: start 2 and EndTime 5 give SetDuration(3).
        /// </summary>
        public override float EndTime { get { return m_AnimReference.End; } set { m_AnimReference.SetDuration(value - StartTime); } }

        internal UnityEngine.Events.UnityEvent OnAnimationTimeRangeChanged {
            get {
                // Created on first access; OnChangedTimeRange invokes the event only if something
                // has asked for it.
                if (onAnimationTimeRangeChanged == null) {
                    onAnimationTimeRangeChanged = new UnityEngine.Events.UnityEvent();
                }
                return onAnimationTimeRangeChanged;
            }
        }

        internal Property_Vector2 TimeRange => timeRange;

        protected override IProperty[] GetGraphicProperties() {
            // Falls back to the base property list only if none were built; the constructor always
            // builds two.
            if (properties == null || properties.Length == 0) {
                return base.GetGraphicProperties();
            }
            return properties;
        }

        internal void UpdateAnim(ICanvasAnimate anim) {
            // Copies the timing of the given animation into this clip, which writes it through to
            // the wrapped animation, and then syncs the time-range property.
            ClipName = anim.DisplayName;
            ItemName = "画布时间轴动画-" + ItemName;
            StartTime = anim.StartTime;
            EndTime = anim.End;
            Duration = anim.Duration;
            timeRange.Value = new Vector2(StartTime, EndTime);
        }

        private string GetAnimationName() {
            return ItemName;
        }

        private void SetAnimationName(string name) {
            ItemName = name;
            IsDirty = true;
        }

        private void OnChangedTimeRange(UnityEngine.Vector2 duration) {

            // Start is written before end because EndTime turns the end into a duration using the
            // new start; e.g. (1,4) stores start 1 and duration 3.
            StartTime = duration.x;
            EndTime = duration.y;
            onAnimationTimeRangeChanged?.Invoke();
            IsDirty = true;
            // The clip is flagged dirty and reported to the editor after the listeners run.
            Editor.Touch();
        }

        public override void OnAfterEdit() {
            // Brings the property back in line with the animation's current times, then redraws
            // the panel.
            timeRange.Value = new Vector2(StartTime, EndTime);
            Editor.PropertiesDrawer.RefreshPanel();
        }
    }
}
