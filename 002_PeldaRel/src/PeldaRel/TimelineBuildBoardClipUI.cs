/*
 * Draws a build board as a timeline clip: one block per board stage, laid end to end, each as wide
 * as its duration in pixels, plus a caret that snaps to the blocks' trailing edges. Update
 * rebuilds the layout when the board's state code or stage count changes, caches the trailing
 * edges in times, then lets UpdateCaretState read clicks and drags. A double click opens the board
 * editor, and a single click seeks into a stage. Pressing off the caret drags the whole clip's
 * start time, while dragging the caret changes one stage's duration. Both drags share record and
 * begin_Drag_posx and turn mouse pixel offsets into times through Pixel2Time.
 */
using CalraRio.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using PeldaRel.Datas;
using PeldaRel.EditorUI;
using static PeldaRelEditor;
using static PeldaRel.TimelineBuildBoard;
using Image = UnityEngine.UI.Image;

namespace PeldaRel
{
    [Alias(prefabName = "EditorUI/Timelines/TimelineBuildBoardClipUI")]
    internal class TimelineBuildBoardClipUI : TimelineClipUI
    {
        public Datas.BuildBoard Board { get => BardData?.Board; }

        public BuildBoardData BardData { get => boardClip?.value; }

        [SerializeField] Graphic example;
        [SerializeField] Graphic outline;
        [SerializeField] Graphic caret;

        /// <summary>
        /// The clip cast to _TimelineClip. Its value is the board data that Board and BardData
        /// read.
        /// </summary>
        private _TimelineClip boardClip;

        private StageBlockUI prefab;
        /// <summary>
        /// Holds blocks in stage order. UpdateDisplay reuses them by index, and Update compares
        /// their count with the stage count to detect added or removed stages.
        /// </summary>
        private List<StageBlockUI> alreadyDisplay = new List<StageBlockUI>();

        private CaretUI caretUI;

        bool isDirty = false;

        bool isDragMoving;

        /// <summary>
        /// Holds the last seen state code of the board data. A mismatch marks the layout dirty.
        /// </summary>
        int updatedStateCode = -1;

        /// <summary>
        /// Holds the trailing-edge x of each displayed block, in clip-local pixels, rebuilt with
        /// the layout. Caret placement, click seeking and hit tests snap to these values.
        /// </summary>
        List<float> times;
        /// <summary>
        /// 开始拖动位置
        /// </summary>
        float begin_Drag_posx;
        /// <summary>
        /// 上一次命中的目标
        /// </summary>
        BoardStage lastTest;

        protected override void Start()
        {
            base.Start();
            example.gameObject.SetActive(false);
            prefab = example.gameObject.AddComponent<StageBlockUI>();
            caretUI = caret.gameObject.AddComponent<CaretUI>();
            caret.raycastTarget = true;
            caretUI.mainGraphic = caret;
            caretUI.Visible = false;
            caretUI.beginDrag = onCaretBeginDrag;
            caretUI.onDraging = onCaretDraging;
            caretUI.endDrag = onCaretEndDrag;
        }

        private void Update()
        {
            if (Board == null) return;
            // Either a new state code or a stage count that no longer matches the block count
            // triggers a rebuild, so added or removed stages appear even when the code repeats.
            if (updatedStateCode != BardData.GetStateCode() || alreadyDisplay.Count != this.Board.Stages.Count)
            {
                updatedStateCode = BardData.GetStateCode();
                isDirty = true;
            }
            if (isDirty)
            {
                isDirty = false;
                UpdateDisplay();
                applyNewLocation();
                // times is rebuilt after the layout steps so that it reads each block's new
                // position and width.
                times = new List<float>();
                times.AddRange(alreadyDisplay.Select(ui => ui.UI_Trail));
            }

            UpdateCaretState();
        }

        /// <summary>
        /// 设置Caret的状态
        /// </summary>
        public void UpdateCaretState()
        {
            // The caret shows only when there are edges to snap to and the clip is highlighted or
            // the caret is mid-drag. This keeps it visible while a drag takes the pointer off the
            // clip.
            bool timesReady = times != null && times.Count > 0;
            bool highlighting = GraphicState != GraphicState.Normal;
            bool caretVisible = timesReady && (highlighting || caretUI.IsDraging);
            caretUI.Visible = caretVisible;

            //判定caret行为
            if (caretVisible)
            {
                // The double-click branch is tested first, so when both clicks report true in one
                // frame, only the editor opens.
                if (UserInputUtility.DoubleClick)
                    Program.SafeRun(openBuildBoardEditorForme);
                else
                if (UserInputUtility.SingleClick)
                    Program.SafeRun(seekToCurrentItemForme);

                // Pressing the left button while the caret is visible, anywhere but over the caret
                // itself, starts moving the whole clip. The caret has its own drag handlers.
                if (UserInputUtility.GetDown((int)MouseButton.Left))
                    if (!caretUI.IsHover)
                    {
                        beginDragMoveClip();
                    }
                updateCaretDisplayLocation();
            }
            //clip拖动逻辑
            if (isDragMoving)
            {
                // Release is checked before hold, so once the drag ends, onTimelineClipDragMove
                // sees isDragMoving false and applies no further move.
                if (isDragMoving && UserInputUtility.GetUp((int)MouseButton.Left))
                {
                    endDragMoveClip();
                }
                if (UserInputUtility.Get((int)MouseButton.Left))
                {
                    onTimelineClipDragMove();
                }
            }
        }

        public void updateCaretDisplayLocation()
        {
            // The caret x snaps to the value FindNearestValue picks from times for the cursor's
            // clip-local x. Making it the last sibling draws it above the blocks.
            var pos = VisionRectTransformTool.GetCursorOffset(Rect);
            var locate = times.FindNearestValue(pos.x);
            caretUI.Rect.anchoredPosition = Vector2.right * locate;
            caretUI.transform.SetAsLastSibling();
        }

        public override void OnSelected()
        { }

        private void openBuildBoardEditorForme() => Editor.BuildBoard.ActiveEditor(this);

        private void seekToCurrentItemForme()
        {
            float locationX = VisionRectTransformTool.GetCursorOffset(Rect).x;
            // The cursor x is snapped to an edge in times first, then matched to a block ending
            // within 5 px, so a click seeks to the stage whose trailing edge it snapped to.
            var target = HittestByCursor(times.FindNearestValue(locationX));
            TrySeekWithTarget(target);
        }

        private void TrySeekWithTarget(BoardStage target)
        {
            if (target != null)
            {
                // Seeks only when the stage spans a non-zero time range and the playhead is
                // outside it, and then jumps to the range's middle. Example: for a span of 4 to
                // 10, a playhead at 12 seeks to 7, while a playhead at 5 stays.
                var startEnds = Board.GetStageStartEnds(target.StageUID);
                if (startEnds.x != startEnds.y)
                {
                    var currentTime = Player.Time.time;
                    if (currentTime < startEnds.x || currentTime > startEnds.y)
                    {
                        Player.Seek((startEnds.x + startEnds.y) * 0.5f);
                    }
                }
            }
        }

        private void beginDragMoveClip()
        {
            begin_Drag_posx = UserInputUtility.MousePosition.x;
            isDragMoving = true;
            float oldTime_start = this.BardData.start;
            float newTime_start = oldTime_start;

            // The record starts with the current start time as both old and new state, paired with
            // renewClipStartTimeAndUpdateClip. Each drag step overwrites NewState and calls Redo.
            record = Editor.History.CreateRecord_AUTO(Board, oldTime_start, newTime_start, renewClipStartTimeAndUpdateClip);
        }

        /// <summary>
        /// Shared by the clip drag and the caret drag. Whichever drag begins sets it, and every
        /// drag step reads it.
        /// </summary>
        private Record record;

        private void endDragMoveClip()
        {
            if (isDragMoving)
            {
                isDragMoving = false;
                record = null;
            }
        }

        private void onTimelineClipDragMove()
        {
            if (isDragMoving)
            {
                // The offset is measured from the press point and added to the record's old state,
                // not summed per frame. Example: 50 px right with Pixel2Time 0.02 makes the new
                // start the old start plus 1.
                var time = (UserInputUtility.MousePosition.x - begin_Drag_posx) * Editor.TimelineSystem.Pixel2Time;
                record.NewState = (float)(record.OldState) + time;

                record.Redo();
                return;
            }
            EvravelDebug.TipsWarning("drag move but reaction is not set.");
        }

        private void onCaretBeginDrag()
        {
            // Ignored while the whole clip is being dragged, so one gesture changes either the
            // start time or a duration, never both.
            if (isDragMoving) return;

            begin_Drag_posx = UserInputUtility.MousePosition.x;
            // The stage under the caret is the one whose block ends within 5 px of the caret's x.
            // That stage's duration is what the drag edits.
            lastTest = HittestByCursor(caretUI.Rect.anchoredPosition.x);
            if (lastTest == null)
                EvravelDebug.LogError("未能匹配到附近的stage对象");

            float oldDuration = lastTest.Duration;
            float newDuration = lastTest.Duration;

            record = Editor.History.CreateRecord_AUTO(lastTest, oldDuration, newDuration, renewClipDurationAndMakeUpdate);
        }

        private BoardStage HittestByCursor(float testPosition)
        {
            // Returns the stage of the first block whose trailing edge is less than 5 px from the
            // position, or null when no block is that close.
            return alreadyDisplay.Find(ui => Mathf.Abs(ui.UI_Trail - testPosition) < 5)?.target;
        }
        /// <summary>
        /// 更新指定值
        /// </summary>
        /// <param name="board"></param>
        /// <param name="beginTime"></param>
        /// <returns></returns>
        private bool renewClipStartTimeAndUpdateClip(Datas.BuildBoard board, float beginTime)
        {
            // Negative start times are clamped to 0, so dragging left past the origin pins the
            // clip there.
            if (beginTime < 0) beginTime = 0;
            board.StartTime = beginTime;
            return true;
        }
        /// <summary>
        /// 更新指定值
        /// </summary>
        /// <param name="stage"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        private bool renewClipDurationAndMakeUpdate(BoardStage stage, float duration)
        {
            // Durations below 0.1 are raised to 0.1. The board editor is then touched with the
            // stage, and the playhead is pulled into the stage's range.
            if (duration < 0.1)
                duration = 0.1f;
            stage.Duration = duration;
            Program.SafeRun(Editor.BuildBoard.Touch, stage);

            TrySeekWithTarget(stage);
            return true;
        }

        private void onCaretDraging()
        {
            if (isDragMoving) return;
            // Uses the same pixel-delta-from-press conversion as the clip drag, applied to the
            // stage duration. Example: a 30 px drag right at Pixel2Time 0.1 adds 3 to the old
            // duration.
            var time = (UserInputUtility.MousePosition.x - begin_Drag_posx) * Editor.TimelineSystem.Pixel2Time;
            record.NewState = (float)(record.OldState) + time;
            record.Redo();
        }

        private void onCaretEndDrag()
        {
            // A stage that implements IBoardAfterEdit has AfterEdit run when the caret drag ends.
            // Any other stage only logs.
            if (lastTest != null)
                if (lastTest is BuildBoard.IBoardAfterEdit target)
                {
                    Program.SafeRun(target.AfterEdit, "检测到AfterEdit接口运行失败");
                    return;
                }
            EvravelDebug.LogError("结束编辑");
        }

        protected override void graphicStateChanged(GraphicState state)
        { }

        public override void UpdateDisplayWhileTimelineRefresh()
        {
            isDirty = true;
        }

        private void UpdateDisplay()
        {
            // Existing blocks are reused by index, missing ones are instantiated and surplus ones
            // destroyed, so after this method the block count equals the stage count.
            var reusable = new List<StageBlockUI>(alreadyDisplay);
            alreadyDisplay.Clear();
            int index = 0;
            var stages = new List<BoardStage>(Board.Stages);
            float totalWidth = 0;
            for (; index < stages.Count; index++)
            {
                StageBlockUI item = null;
                if (index < reusable.Count)
                    item = reusable[index];
                else
                {
                    item = Instantiate(prefab, transform);
                    prepareNewItem(item);
                    item.Parent = this;
                }
                // SetStage returns the block's full pixel length, which becomes the x of the next
                // block. Example: durations 2 and 3 at 100 pixels per unit place blocks at 0 and
                // 200, for a total of 500.
                totalWidth += item.SetStage(stages[index], totalWidth);
                alreadyDisplay.Add(item);
            }
            while (index < reusable.Count)
            {
                var unused = reusable[index];
                index++;
                Destroy(unused.gameObject);
            }
            // The total pixel width sets the clip's width and, through Pixel2Time, its end time,
            // so the clip length follows the sum of stage durations.
            clip.PixelWidth = totalWidth;
            clip.EndTime = totalWidth * Editor.TimelineSystem.Pixel2Time;
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, totalWidth);
        }

        private void prepareNewItem(StageBlockUI item)
        {
            item.gameObject.SetActive(true);
        }

        protected override void onSetTimelineClip()
        {
            // A new clip marks the layout dirty, so the next Update rebuilds it from the new
            // board.
            boardClip = clip as _TimelineClip;
            isDirty = true;
            name = "白板场景：" + boardClip.ClipName;
            EvravelDebug.Tips("ReDraw New white board.");
        }

        protected override void ApplyNewSizeDelta()
        {
            // A resize only flags a rebuild; the layout itself runs in Update.
            isDirty = true;
        }

        #region StageBlockUI

        /// <summary>
        /// Stage块
        /// </summary>
        private class StageBlockUI : RectMonoBehaviour, IPointerClickHandler
        {
            /// <summary>
            /// Sets the pixel inset on each side of a block, so neighbouring blocks show a 4 px
            /// gap.
            /// </summary>
            const int spacing = 2;

            internal BoardStage target;

            internal TimelineBuildBoardClipUI Parent;

            private Image mainGrphic;

            private ScrollTextBlock label;

            private readonly Color videoColor = 10072608.ToColor();

            private readonly Color pictureColor = 2142873.ToColor();

            /// <summary>
            /// Anchored x plus width, taken as the block's trailing edge for caret snapping and hit
            /// tests.
            /// </summary>
            public float UI_Trail { get => Rect.anchoredPosition.x + Rect.rect.width; }

            internal float SetStage(BoardStage v, float posx)
            {
                name = v.Description;
                target = v;
                var LenPixel = v.Duration * PeldaRelEditor.Editor.TimelineSystem.Time2Pixels;
                // The block is drawn 2 px narrower on each side and shifted right by 2, but the
                // full length is returned so layout advances by the unshrunk width. Example: 1.5
                // at 100 px per unit returns 150 and draws 146 px at posx + 2.
                Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, LenPixel - spacing * 2);
                this.Rect.anchoredPosition = Vector2.right * (posx + spacing);
                Program.SafeRun(OnSetNewStageInfo);
                return LenPixel;
            }

            private void OnSetNewStageInfo()
            {
                mainGrphic = transform.GetComponent<Image>();

                bool isvideo = target.Media.Type == BoardGraphicType.Video;
                // Video stages get one fill colour, and every other media type gets the other.
                mainGrphic.color = isvideo ? videoColor : pictureColor;

                // The label is created on first use and reused when the block is bound to another
                // stage.
                if (label == null)
                    createLabelText();
                label.SetText($"No.{target.Index} - [{(isvideo ? "视频" : "图片")}] {target.Description}");
            }

            private void createLabelText()
            {
                label = UIMgr.Load<ScrollTextBlock>(Rect);
                label.Rect.SetAsAlignParentAnchor();

                const int spacing = 5;
                label.SetFontSetting(fontSize: 12, Color.white, align: TextAnchor.MiddleLeft);

                // The label fills the block with a 5 px inset on the left and right.
                label.Rect.offsetMin = Vector2.right * spacing;
                label.Rect.offsetMax = Vector2.left * spacing;
            }

            public void OnPointerClick(PointerEventData eventData)
            {
                EvravelDebug.TipsError("Pointer Click" + name);
            }
        }

        #endregion

        #region CaretUI
        private class CaretUI : RectMonoBehaviour,
            IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
        {
            internal Graphic mainGraphic;

            public float Ratio = 1f;

            public bool IsDraging => isDraging;

            public bool IsHover => pointerStay;

            public bool Visible
            {
                set
                {
                    // An unchanged value returns early so that a running fade is not restarted
                    // every frame. A change fades alpha over 0.125 s, ignoring time scale.
                    if (isVisible == value) return;
                    isVisible = value;
                    setActivedTime = Time.time;
                    mainGraphic.CrossFadeAlpha(value ? 1 : 0, .125f, true);
                }
            }

            bool isVisible = false, pointerStay = false;

            float setActivedTime = 0;
            bool isDraging = false;

            /// <summary>
            /// 开始拖动时
            /// </summary>
            public Action beginDrag;
            /// <summary>
            /// 拖动中时
            /// </summary>
            public Action onDraging;
            /// <summary>
            /// 结束拖动时
            /// </summary>
            public Action endDrag;

            protected override void Start()
            {
                Visible = false;
                // Setting Visible to false does nothing while isVisible is already false, so the
                // alpha is forced to 0 at once here.
                mainGraphic.CrossFadeAlpha(0, 0, true);
            }

            protected override void OnEnable()
            {
                Visible = false;
                // OnEnable runs inside AddComponent, before the owner assigns mainGraphic, hence
                // the null check. Setting Visible to false returns early at that point.
                if (mainGraphic != null)
                    mainGraphic.CrossFadeAlpha(0, 0, true);
            }

            internal void Touch(StageBlockUI lastActive)
            {
                Visible = lastActive != null;
                if (!isVisible) return;

                transform.SetAsLastSibling();

                // Places the caret at the block's trailing edge whatever its pivot. Example: pivot
                // 0 with width 100 adds 100, and pivot 0.5 adds 50.
                var anchorPos = lastActive.Rect.anchoredPosition
                    +
               (1 - lastActive.Rect.pivot.x) * lastActive.Rect.rect.width * Vector2.right;

                Rect.anchoredPosition = anchorPos;
            }

            public void OnBeginDrag(PointerEventData eventData)
            {
                // isDraging is set before the callback so that UpdateCaretState keeps the caret
                // visible for the whole drag.
                isDraging = true;
                if (beginDrag != null)
                    Program.SafeRun(beginDrag);
            }

            public void OnDrag(PointerEventData eventData)
            {
                if (onDraging != null)
                    Program.SafeRun(onDraging);
                else
                    EvravelDebug.TipsError("onDraging is null");
            }

            public void OnEndDrag(PointerEventData eventData)
            {
                isDraging = false;
                if (endDrag != null)
                    Program.SafeRun(endDrag);
            }

            public void OnPointerExit(PointerEventData eventData) => pointerStay = false;

            public void OnPointerEnter(PointerEventData eventData)
            {
                pointerStay = true;
                // Turning off the drag threshold lets a caret drag begin on the first pointer
                // movement.
                eventData.useDragThreshold = false;
            }
        }
        #endregion
    }//class
}//namespace
