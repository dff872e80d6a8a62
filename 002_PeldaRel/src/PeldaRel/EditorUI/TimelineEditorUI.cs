/*
 * Lays out the timeline editing area: a padded, masked layout holding the selection frame, the
 * hover frame and the time cursor marker. Horizontal and vertical scrollbars loaded from resources
 * are added to it. Once the UI has been checked, it registers itself with the editor, which then
 * drives the marker and frames through UpdateMarker, TraceElement and TraceElementHover.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using PeldaRel.Timelines;

namespace PeldaRel.EditorUI
{
    /// <summary>
    ///     一些可视化组件
    /// </summary>
    public class TimelineEditorUI : UGUILayout
    {
        TimelineMarker marker;


        TimelineSelectedBlock selectBlock;
        TimelineHoveredBlock hoverBlock;

        public Scrollbar ScrollX { get; private set; }
        public Scrollbar ScrollY { get; private set; }

        public TimelineEditorUI(string name) : base(name, 
            UGUILayoutOptions.Padding(194, 10, 32+26, 10),
            UGUILayoutOptions.MaskGraphic())
        {
            marker = new TimelineMarker();
            AddElements(selectBlock = new TimelineSelectedBlock(),
                hoverBlock = new TimelineHoveredBlock(),marker);
        }

        protected override IEnumerator CreateElements()
        {
            yield return base.CreateElements();
            // The scrollbars are created only after the base elements, since they are parented to
            // Element.
            ScrollX = Object.Instantiate(ResMgr.Load<Scrollbar>("GlobalUI/ScrollbarX"), Element.transform);
            ScrollY = Object.Instantiate(ResMgr.Load<Scrollbar>("GlobalUI/ScrollbarY"), Element.transform);

            ScrollX.name = "时间轴-水平滚动条";
            ScrollY.name = "时间轴-垂直滚动条";

            // The vertical bar is 6 pixels wide on the right edge and stops 28 pixels short of the
            // top; the horizontal bar is 8 pixels tall along the bottom.
            var rect_y = ScrollY.transform as RectTransform;
            rect_y.pivot = rect_y.anchorMin = Vector2.right;
            rect_y.anchorMax = Vector2.one;
            rect_y.offsetMin = Vector2.zero;
            rect_y.offsetMax = Vector2.down * 28;
            rect_y.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 6);

            var rect_x = ScrollX.transform as RectTransform;
            rect_x.pivot = rect_x.anchorMin = Vector2.zero;
            rect_x.anchorMax = Vector2.right;
            rect_x.offsetMin = Vector2.zero;
            rect_x.offsetMax = Vector2.zero;
            rect_x.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 8);
        }

        protected override IEnumerator AfterCheckUI()
        {
            PeldaRelEditor.Editor.TimelineEditorUI = this;
            marker.Element.name = "时间轴-游标";
            yield return NOD();
        }

        internal void UpdateMarker(float px)
        {
            marker?.UpdateMarker(px);
        }

        internal void TraceElement(TimelineClipUI clipui, bool select)
        {
            // Selecting shows only the select frame on that clip; deselecting clears both frames.
            if (select) // 选中状态下只显示Select边框
            {
                selectBlock.Trace(clipui);
                hoverBlock.Trace(null);
                return;
            }

            selectBlock.Trace(null);
            hoverBlock.Trace(null);
        }

        internal void TraceElementHover(TimelineClipUI clipui, bool isStay)
        {
            // In both branches the hover frame is given the passed clip.
            if (isStay)
            {
                hoverBlock.Trace(clipui);
            }
            else
            {
                hoverBlock.Trace(clipui);
            }
        }
    }
}
