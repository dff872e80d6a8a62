/*
 * Draws a graphic clip as a bar on the timeline. Every frame, Update copies clip times changed
 * elsewhere, such as by dragging on the timeline, into the start/end editor and refreshes the
 * property panel. It also picks up the isDirty flag set by the clip's edit handlers.
 * ApplyNewSizeDelta sizes the bar from the clip duration and pads both ends by the lengths of the
 * show and hide animations.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.EditorUI;
using PeldaRel.Properties.Core;

namespace PeldaRel
{
    // UI 绘制的时候会用到这个类型
    [Alias(prefabName = "TimelineUI/TimelineCanvasGraphicClipUI")]
    public class TimelineCanvasGraphicClipUI : TimelineClipUI
    {

        [SerializeField] RectTransform padding_left;
        [SerializeField] RectTransform padding_right;

        

        public TimelineCanvasClipGraphic ClipData => clip as TimelineCanvasClipGraphic;

        void Update()
        {
            // This check runs only when the times differ from the editor, so the panel refreshes
            // once per change and not on every frame.
            if (ClipData.p_start_end.Value.x != ClipData.StartTime || ClipData.p_start_end.Value.y != ClipData.EndTime)
            {
                ClipData.p_start_end.Value = new Vector2(ClipData.StartTime, ClipData.EndTime);
                PeldaRelEditor.Editor.PropertiesDrawer.RefreshPanel();
            }

            if (ClipData.isDirty)
            {
                Refresh();
                UpdateDisplayWhileTimelineRefresh();
                // The flag is cleared after redrawing, so each edit causes one refresh.
                ClipData.isDirty = false;
            }
        }

        protected override IProperty[] GetProperties()
        {
            return base.GetProperties();
        }

        public override void UpdateDisplayWhileTimelineRefresh()
        {
            // 我们直显示名字, 别的没什么好显示
            string name = ClipData?.Source?.name;
            if (!string.IsNullOrEmpty(name))
            {
                TxtLabel.text = name;
            }
        }

        protected override void onSetTimelineClip()
        {
        }
        protected override void ApplyNewSizeDelta()
        {
            name = "图形内容片段";
            float durace = clip.Duration;
            float p2t = PeldaRelEditor.Editor.TimelineSystem.Time2Pixels;
            // Duration times pixels per time unit gives the bar width. For example, 2 × 100 gives
            // 200 px, while 0.05 × 100 = 5 is raised to the 10 px minimum.
            float length = durace * p2t;
            if (length < 10) length = 10;
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, length);

            var source = ClipData?.Source;
            if (source)
            {
                var je = source.ShowGraphicAnim.Length;
                var chuChang = source.HideGraphicAnim.Length;

                var len_je = je * p2t;
                var len_chuChang = chuChang * p2t;
                padding_left.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, len_je);
                padding_right.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, len_chuChang);

                RectTransform t_label = TxtLabel.rectTransform;
                Vector2 min = t_label.offsetMin;
                Vector2 max = t_label.offsetMax;
                // The label sits 5 px inside both paddings. For example, a 0.5 show animation at
                // 100 px per unit gives a 50 px left padding and a label left edge at 55 px.
                min.x = len_je + 5;
                max.x = -5 - len_chuChang;
                t_label.offsetMin = min;
                t_label.offsetMax = max;
            }
        }
    }
}
