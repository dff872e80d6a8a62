/*
 * Draws and drives the frame around the selected timeline clip. trace binds the frame to a clip
 * UI, and Update keeps it sized and placed from the clip's times until the clip is deselected. A
 * drag starts either on the frame itself, which picks the part under the pointer, or on a
 * TimelineSelectedBlockTrap child through FromChildBegin. Both paths capture the clip's original
 * times and allowed range. Every OnDrag then recomputes the times from the total pointer offset,
 * writes them to the clip and refreshes its UI, and OnEndDrag finalises the edit and marks the
 * timeline GUI dirty. Two quick clicks on the middle part invoke the double-click response.
 */
using JetBrains.Annotations;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel.Timelines;

namespace PeldaRel.EditorUI
{
    [Alias(prefabName = "GlobalUI/TimelineEditableCaret")]
    internal class TimelineSelectedBlockUI : Interactable
    {
        /// <summary>
        /// Window, in seconds, within which a second middle click counts as a double click.
        /// </summary>
        private const float clickDuratoin = 0.45f;
        [SerializeField]
        private Graphic leftCap;
        [SerializeField]
        private Graphic rightCap;
        [SerializeField]
        private Graphic mainCap;
        private TimelineClip traceClip;
        private TimelineClipUI traceUI;
        /// <summary>
        /// Shortest clip length, in seconds, that a resize may produce.
        /// </summary>
        private const float minLength = 0.1f;
        /// <summary>
        /// Time range the clip may occupy during the current drag, filled by
        /// ComputeMaxMinSpacingForClip.
        /// </summary>
        private float DragMin, DragMax;
        /// <summary>
        /// Start, end and length captured when the drag began. Every drag step is measured from
        /// these, not from the previous step.
        /// </summary>
        private float beginOrigin, endOrigin, beginDuration;

        private TimelineSelectedBlockTrap trap_l;
        private TimelineSelectedBlockTrap trap_r;
        private TimelineSelectedBlockTrap trap_m;

        [SerializeField]
        private TrapPosition onPressLocation;

        private float lastClickTime;
        private IDoubleClickResponsor doubleClickResponse;

        /// <summary>
        /// Finds the trap component on each cap graphic and tells it its owner and which part it
        /// is. Only the middle trap's clicks are listened to.
        /// </summary>
        protected override void Start()
        {
            trap_l = leftCap.RawComponent<TimelineSelectedBlockTrap>();
            trap_r = rightCap.RawComponent<TimelineSelectedBlockTrap>();
            trap_m = mainCap.RawComponent<TimelineSelectedBlockTrap>();
            trap_l.parent = this;
            trap_r.parent = this;
            trap_m.parent = this;
            trap_l.handle = TrapPosition.left;
            trap_r.handle = TrapPosition.right;
            trap_m.handle = TrapPosition.center;
            trap_m.OnBlockClicked.AddListener(onMiddleBlockClicked);
        }

        /// <summary>
        /// Fires the double-click response when this click comes within 0.45 s of the last recorded
        /// one, and otherwise records this click's time. After a double click the time is not
        /// updated, so another click inside the same window fires again.
        /// </summary>
        private void onMiddleBlockClicked()
        {
            if(doubleClickResponse == null)
            {
                EvravelDebug.LogWarning("双击事件未绑定 : 双击时间轴 编辑外壳");
                return;
            }
            if (lastClickTime + clickDuratoin > Time.time)
            {
                Program.SafeRun(doubleClickResponse.OnDoubleClick, "响应双击操作失败");
                return;
            }
            lastClickTime = Time.time;
        }

        private void Update()
        {
            if (traceClip != null && traceClip.IsSelected)
            {
                UpdateSchemedTrans();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        private void UpdateSchemedTrans()
        {
            // The frame shows only while the clip UI is active and still bound to the traced clip.
            // The caps also require the clip to be resizable.
            bool show = traceUI.gameObject.activeInHierarchy && traceUI?.clip == traceClip;
            mainCap.enabled = show;
            leftCap.enabled = show && traceClip.ResizeAble;
            rightCap.enabled = show && traceClip.ResizeAble;            
            var ts = PeldaRelEditor.Editor.TimelineSystem;
            // x comes from the clip's start relative to the visible range start, converted to
            // pixels. Width comes from its duration, with a minimum of 8 pixels. With
            // RepresentStart 2 s, StartTime 5 s and Time2Pixels 100, x is 300, and a 0.05 s clip
            // gives 5 pixels, which is widened to 8.
            float representStart = traceClip.StartTime - ts.RepresentStart;
            float representDur = traceClip.Duration;
            if (traceUI)
            {
                // Copies the clip UI's world position first, then overwrites only the local x
                // below, so y follows the clip UI.
                this.transform.position = traceUI.transform.position;
            }
            float length = representDur * ts.Time2Pixels;
            if (length < 8) length = 8;
            this.Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, length);
            Vector2 p = this.Rect.anchoredPosition;
            p.x = representStart * ts.Time2Pixels;
            this.Rect.anchoredPosition = p;
        }

        /// <summary>
        /// Binds the frame to a clip UI and shows it, while null hides it. The clip UI itself is
        /// preferred as the double-click responder, with the clip as the fallback when it
        /// implements IDoubleClickResponsor.
        /// </summary>
        internal void trace(TimelineClipUI clipui)
        {
            traceUI = clipui;
            traceClip = clipui?.clip;
            bool EditAble = false;
            if (clipui == null)
            {
                gameObject.SetActive(false);
                return;
            }
            if (traceClip != null)
                EditAble = traceClip.ResizeAble;
            leftCap.enabled = EditAble;
            rightCap.enabled = EditAble;
            UpdateSchemedTrans();
            gameObject.SetActive(true);

            try
            {
                doubleClickResponse = traceUI;
                if (doubleClickResponse == null)
                {
                    doubleClickResponse = traceClip as IDoubleClickResponsor;
                }
                // Counts the selection itself as a first click, so one more click on the middle
                // within 0.45 s triggers the double-click response.
                onMiddleBlockClicked();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Reads the traps' PointerStay flags to find the part under the pointer, then captures the
        /// drag start state.
        /// </summary>
        public override void OnBeginDrag(PointerEventData eventData)
        {
            onPressLocation = GetActiveTrap();
            EvravelDebug.TipsError(string.Format("计算到了:{0}", onPressLocation));
            base.OnBeginDrag(eventData);
            onBeginDrag(eventData);
        }

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
            // Total horizontal pixel offset since the press, not the change since the last event.
            // The resize helpers add it to the captured origins.
            float delta = (eventData.position - eventData.pressPosition).x;
            switch (onPressLocation)
            {
                case TrapPosition.left:
                    ResizeLeft(delta);
                    break;
                case TrapPosition.right:
                    ResizeRight(delta);
                    break;
                case TrapPosition.center:
                    DragMove(delta);
                    break;
                case TrapPosition.none:
                default:
                    EvravelDebug.LogError("未知的操作,");
                    break;
            }
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            // Runs OnAfterEdit once more on the final times and marks the timeline GUI for redraw.
            base.OnEndDrag(eventData);
            traceClip.OnAfterEdit();
            PeldaRelEditor.Editor.TimelineGUI.SetDirty();
        }

        /// <summary>
        /// Turns off the drag threshold, asks the timeline editor for the range this clip may
        /// occupy, and records the starting times.
        /// </summary>
        private void onBeginDrag(PointerEventData eventData)
        {
            eventData.useDragThreshold = false;
            PeldaRelEditor.Editor.TimelineEditor.ComputeMaxMinSpacingForClip(traceClip, out DragMin, out DragMax);
            beginOrigin = traceClip.StartTime;
            endOrigin = traceClip.EndTime;
            beginDuration = endOrigin - beginOrigin;
        }

        /// <summary>
        /// Entry point for drags that begin on a trap child, which supplies the part it belongs to.
        /// </summary>
        public void FromChildBegin(PointerEventData eventData, TrapPosition set)
        {
            onPressLocation = set;
            onBeginDrag(eventData);
        }

        /// <summary>
        /// Moves only the end, clamped to DragMax. If that leaves less than minLength, the start is
        /// pulled back, but never below DragMin. For a clip from 2 s to 3 s with Pixel2Time 0.01
        /// and a drag of -150 pixels, the end would be 1.5 s, so the start becomes 1.4 s. If
        /// DragMin is 1.8 s, the clip instead becomes 1.8 s to 1.9 s.
        /// </summary>
        private void ResizeRight(float delta)
        {
            float newStart = beginOrigin;
            // The dragged start plus the original duration equals the original end shifted by the
            // drag.
            float newEnd = GetStartTimeAfterDragging(delta) + beginDuration;
            if (newEnd > DragMax)
            {

                newEnd = DragMax;
            }
            if (newEnd < newStart + minLength)
            {
                newStart = newEnd - minLength;
                if (newStart < DragMin)
                {
                    newStart = DragMin;
                    newEnd = DragMin + minLength;
                }
            }
            after(newStart, newEnd);
        }

        /// <summary>
        /// Mirror of ResizeRight: moves only the start, clamped to DragMin. It pushes the end out
        /// to keep minLength, but never past DragMax.
        /// </summary>
        private void ResizeLeft(float delta)
        {
            float newStart = GetStartTimeAfterDragging(delta);
            float newEnd = endOrigin;
            if (newStart < DragMin)
            {
                newStart = DragMin;
            }
            if (newStart + minLength > newEnd)
            {
                newEnd = newStart + minLength;
                if (newEnd > DragMax)
                {
                    newEnd = DragMax;
                    newStart = DragMax - minLength;
                }
            }
            after(newStart, newEnd);
        }
        /// <summary>
        /// Shifts the whole clip while keeping its original duration. Whichever bound it crosses,
        /// the clip is placed flush against that bound. For a clip from 2 s to 3 s with DragMax 4
        /// s, a drag to a start of 3.5 s is set back to 3 s to 4 s.
        /// </summary>
        private void DragMove(float delta)
        {
            float newStart = GetStartTimeAfterDragging(delta);
            float newEnd = newStart + beginDuration;
            if (newStart < DragMin)
            {
                newStart = DragMin;
                newEnd = newStart + beginDuration;
            }
            else if (newEnd > DragMax)
            {
                newEnd = DragMax;
                newStart = newEnd - beginDuration;
            }
            after(newStart, newEnd);
        }

        /// <summary>
        /// Converts the pixel offset to seconds with Pixel2Time: 50 pixels at 0.01 s per pixel
        /// moves the start by 0.5 s.
        /// </summary>
        private float GetStartTimeAfterDragging(float delta)
        {
            return beginOrigin + delta * PeldaRelEditor.Editor.TimelineSystem.Pixel2Time;
        }

        /// <summary>
        /// Applies each drag step straight to the clip data and redraws its UI, so the edit is
        /// visible while dragging.
        /// </summary>
        private void after(float newStart, float newEnd)
        {
            traceClip.StartTime = newStart;
            traceClip.EndTime = newEnd;
            traceClip.OnAfterEdit();
            traceUI.Refresh();
        }

        /// <summary>
        /// Checks the left cap, then the right cap, then the middle, so a cap wins when flags
        /// overlap. Returns none when the pointer is over no part.
        /// </summary>
        private TrapPosition GetActiveTrap()
        {
            if (trap_l.PointerStay)
                return TrapPosition.left;
            if (trap_r.PointerStay)
                return TrapPosition.right;
            if (trap_m.PointerStay)
                return TrapPosition.center;
            return TrapPosition.none;
        }
    }
}
