/*
 * Keeps a scrollable timeline panel in step with the timeline system and shows one pooled row view
 * for each timeline that is in view. Start registers two monitors whose callbacks only raise
 * flags. Update applies those flags to the scrollbars, handles the mouse wheel (Alt scrolls
 * horizontally; otherwise it scrolls vertically with eased motion) and rebuilds the rows when the
 * panel is dirty. FixedUpdate marks the panel dirty when a hash of the view state changes. Rows
 * leave the view into per-type stacks and are reused or instantiated from templates that Init
 * builds and registers, so Init must run before any rebuild.
 */
using QualaDex.Serializable;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using PeldaRel.Common;
using PeldaRel.Timelines;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.EditorUI
{
    /// <summary>
    /// 该类是时间轴UI的管理器,
    /// </summary>
    [AddComponentMenu("__hide__/时间轴管理器")]
    public class TimelineGUIManager : Interactable
    {

        #region Field

        /// <summary>
        /// 主图形组件
        /// </summary>
        Image mainGraphic;

        /// <summary>
        /// 时间轴背景
        /// </summary>
        Sprite backgroundSprite;

        /// <summary>
        /// 上锁按钮
        /// </summary>
        Sprite lockIcon;

        /// <summary>
        /// 显示/隐藏 按钮
        /// </summary>
        Sprite visibleIcon;

        /// <summary>
        /// Rows currently shown, one per visible timeline. In this code rows leave this list only
        /// by being pushed into the pool.
        /// </summary>
        List<TimelineUI> alreadyDisplayedTime = new List<TimelineUI>();

        /// <summary>
        /// Idle rows keyed by content type. A stack makes the most recently recycled row the first
        /// one reused.
        /// </summary>
        Dictionary<string, Stack<TimelineUI>> pool = new Dictionary<string, Stack<TimelineUI>>();

        /// <summary>
        /// 时间轴名称匹配. 外键是类型.
        /// </summary>
        Dictionary<string, TimelineUI> prefabMaps = new Dictionary<string, TimelineUI>();
        /// <summary>
        /// Total height of all timelines, each with spacing added after it. It is computed in
        /// UpdateTimelineGUI and feeds both the scroll range and panelKeyValueHash.
        /// </summary>
        float virtualPanelHeight;
        bool canUpdateTimelineGUI = true;
        /// <summary>
        /// Largest vertical offset in pixels; 0 means there is nothing to scroll.
        /// </summary>
        private float m_ScrollRangeY;
        /// <summary>
        /// Horizontal range in seconds: the total time minus the visible time span.
        /// </summary>
        private float m_ScrollRangeSecX;
        /// <summary>
        /// Target vertical offset in pixels. The wheel, the scrollbar and SendFocusTo write it, and
        /// m_ScrollY eases toward it.
        /// </summary>
        private float ClampY;
        /// <summary>
        /// Horizontal start time in seconds; the wheel handler keeps it within [0,
        /// m_ScrollRangeSecX].
        /// </summary>
        private float ClampX = 0;
        /// <summary>
        /// Resolved through the editor on every access; the null-conditional chain yields null when
        /// the editor or its timeline UI is absent.
        /// </summary>
        private UnityEngine.UI.Scrollbar ScrollY => PeldaRelEditor.Editor?.TimelineEditorUI?.ScrollY;

        private UnityEngine.UI.Scrollbar ScrollX => PeldaRelEditor.Editor?.TimelineEditorUI?.ScrollX;
        /// <summary>
        /// Animated vertical offset that is actually pushed to the timeline system; it follows
        /// ClampY over several frames.
        /// </summary>
        private float m_ScrollY;
        private bool isDirty;
        /// <summary>
        /// View-state hash taken at the last successful rebuild; FixedUpdate compares against it.
        /// </summary>
        private long updatedTimelineSnap;
        private bool updateScrollableInfo = false;

        /// <summary>
        /// y轴的滚动范围.
        /// </summary>
        private float ScrollRangeY
        {
            get => m_ScrollRangeY;
            // Shrinking the range also pulls the target down. Example: ClampY 420 with a new range
            // of 300 makes ClampY 300. A negative ClampY is not raised.
            set
            {
                m_ScrollRangeY = value;
                if (ClampY > value)
                {
                    ClampY = value;
                }
            }
        }
        /// <summary>
        /// Palette and colors are reloaded on every CreateGenericTimeline call and copied onto each
        /// template.
        /// </summary>
        ColorProfile colors;
        Color backgroundNormal;
        Color backgroundSelected;
        Color itemNormal;
        Color itemSelected;
        Color normalTextColor;
        /// <summary>
        /// 开启了水平滚动. 所以需要支持一个水平方向.
        /// </summary>
        private bool updateHorizonInfo = true;

        #endregion

        #region UnityMessages

        protected override void OnEnable()
        {
            // Resetting the snapshot makes the next FixedUpdate see a different hash, unless the
            // state hash is 0, and so forces a rebuild after re-enabling.
            updatedTimelineSnap = 0;
        }
        TimelineSystem sys;

        protected override void Start()
        {
            // The callbacks only set flags. The scrollbar work happens in the next Update, through
            // UpdateScrollView.
            DataStatusMonitor.Monitoring(panelKeyValueHash, () =>
            {
                updateScrollableInfo = true;
            }, "监测时间轴面板高度");
            DataStatusMonitor.Monitoring(computeTimeStates, () =>
            {
                updateHorizonInfo = true;
            }, "监测时间轴长度");
            // Scrollbars are used without a null check, so the editor's timeline UI must exist by
            // Start.
            ScrollY.onValueChanged.AddListener(OnScrollYChanged);
            ScrollX.onValueChanged.AddListener(OnScrollXChanged);
        }
        void Update()
        {
            // The system is fetched lazily. Until it exists, no scrolling or rebuilding happens.
            if (sys == null) sys = PeldaRelEditor.Editor.TimelineSystem;
            if (sys == null) return;
            // Scroll info is refreshed first so the wheel handlers use current ranges. The
            // vertical animation runs before the rebuild so the rebuild uses this frame's
            // m_ScrollY.
            UpdateScrollView();
            UpdateHorizontalScrollAnimation();
            UpdateVerticalScrollAnimation();
            if (isDirty)
            {
                UpdateTimelineGUI();
            }
        }
        void FixedUpdate()
        {
            if (sys == null) sys = PeldaRelEditor.Editor.TimelineSystem;
            if (sys == null) return;
            // Only detects the change here; the rebuild itself runs in Update.
            if (ComputeGUIViewState() != updatedTimelineSnap)
            {
                isDirty = true;
            }
        }

        #endregion

        #region MonoBehaviours

        /// <summary>
        /// 更新两种滚动条.
        /// </summary>
        private void UpdateScrollView()
        {
            if (updateScrollableInfo)
            {
                UpdateScrollableInfo();
            }
            if (updateHorizonInfo)
            {
                UpdateHorizonScrollInfo();
            }
        }
        /// <summary>
        /// 更新水平滚动动画.
        /// </summary>
        private void UpdateHorizontalScrollAnimation()
        {
            if (m_ScrollRangeSecX <= 0) return;
            // 如果没有鼠标在上方.则直接退出,不需要执行任何方法.
            if (!this.GraphicState.HasFlag(GraphicState.Hovering)) return;
            // The wheel is negated and scaled to pixels, then converted to seconds. Example: a
            // wheel of 0.1 gives -32 px, which moves ClampX back by 32 × Pixel2Time.
            var delta = -UserInputUtility.GetMouseWheel();
            if (delta != 0)
            {
                delta *= 320;
                // 不能直接更改滚动条.而是更改滚动条后的变化.
                // 不允许滚轮完成所有滚动事件.
                // 并且需要修正Offset值.
                if (UserInputUtility.Alt)
                {
                    // Writes RepresentStart directly and then syncs the scrollbar. If the value
                    // changes, OnScrollXChanged recomputes the same start from it.
                    var OffsetTime = delta * sys.Pixel2Time;
                    ClampX += OffsetTime;
                    ClampX = Mathf.Clamp(ClampX, 0, m_ScrollRangeSecX);
                    sys.RepresentStart = ClampX;
                    ScrollX.value = ClampX / m_ScrollRangeSecX;
                }
            }

        }
        
        /// <summary>
        /// 更新滚动条滚动事件.
        /// </summary>
        private void UpdateVerticalScrollAnimation()
        {
            // With no range the animation is skipped as well; UpdateScrollableInfo zeroes
            // m_ScrollY for that case.
            if (ScrollRangeY <= 0) return;

            // 如果没有鼠标在上方.则直接退出,不需要执行任何方法.
            if (!this.GraphicState.HasFlag(GraphicState.Hovering)) return;

            // 处理鼠标滚动.
            var delta = UserInputUtility.GetMouseWheel();

            if (delta != 0)
            {
                // Example: a wheel of 0.1 becomes 32 px, and ClampY drops by 32, moving toward the
                // top offset of 0.
                delta *= 320;
                // 滚动条移动增量.
                // 如果Alt被按下时表示为进行水平缩放.否则则为垂直滚动
                if (!UserInputUtility.Alt)
                {
                    ClampY -= delta;
                    ClampY = Mathf.Clamp(ClampY, 0, ScrollRangeY);
                    // Setting the value can fire OnScrollYChanged, which derives ClampY back as
                    // range × value, the same number.
                    ScrollY.value = ClampY / ScrollRangeY;
                }
            }

            // 处理滚动动画.
            if (ClampY != m_ScrollY)
            {
                // Closes one eighth of the gap each frame. Example: from 0 toward 200 it goes 25,
                // 46.9, 66.0 and so on, and it snaps once within 1 px. The speed depends on frame
                // rate.
                m_ScrollY = Mathf.Lerp(m_ScrollY, ClampY, .125f);

                // 直达值.
                if (Mathf.Abs(m_ScrollY - ClampY) < 1)
                {
                    m_ScrollY = ClampY;
                }
            }
        }

        /// <summary>
        /// 寻找并且设置某时间轴可见.
        /// </summary>
        /// <param name="timeline">目标时间轴</param>
        public void SendFocusTo(Timeline timeline)
        {
            if (PeldaRelEditor.Editor.TimelineSystem.ListTimelines().Contains(timeline))
            {
                // Only the target ClampY changes here; the vertical animation moves the view.
                // Example: view 400 and ClampY 100; a row spanning 600–680 ends below 500, so
                // ClampY becomes 280. A row spanning 150–230 is already visible and is aligned to
                // the top, so ClampY becomes 150.
                var scrollFieldHeight = this.Rect.rect.height;
                var topPosition = GetTimelinePositionOnVirtualView(timeline);
                var bottomPosition = topPosition + timeline.Height;
                if (topPosition < ClampY)
                {
                    ClampY = topPosition;
                }
                else if (bottomPosition > ClampY + scrollFieldHeight)
                {
                    ClampY = bottomPosition - scrollFieldHeight;
                }
                else
                {
                    ClampY = topPosition;
                }
            }
            else
            {
                // The null-conditional keeps the message buildable for a null timeline.
                EvravelDebug.TipsError("时间轴注册中不存在" + timeline?.Name + ",无法自适应位置.");
            }

        }

        /// <summary>
        /// 将当前面板标记为脏.
        /// </summary>
        public void SetDirty()
        {
            isDirty = true;
        }

        /// <summary>
        /// Sets the start time and marks the panel dirty. If the scrollbar value changes,
        /// OnScrollXChanged writes RepresentStart from it; with a zero range the value is forced to
        /// 0.
        /// </summary>
        internal void HorizontalScroll(float time)
        {
            ClampX = time;
            ScrollX.value = m_ScrollRangeSecX > 0 ? time / (m_ScrollRangeSecX) : 0;
            isDirty = true;
        }
        /// <summary>
        /// 更新水平方向滚动条信息.
        /// </summary>
        private void UpdateHorizonScrollInfo()
        {
            var targetSys = PeldaRelEditor.Editor.TimelineSystem;
            if (targetSys == null) return;
            // Example: 10 s visible of 60 s gives a range of 50 s, a handle size of about 0.167,
            // and a start of 20 s maps to a value of 0.4.
            var representLength = targetSys.RepresentEnd - targetSys.RepresentStart;
            var timeLength = Player.Time.Max;
            m_ScrollRangeSecX = timeLength - representLength;

            if (m_ScrollRangeSecX <= 0)
            {
                m_ScrollRangeSecX = 0;
                ScrollX.value = 0;
                ScrollX.size = 1;
                ScrollX.gameObject.SetActive(false);
                ClampX = 0;
            }
            else
            {
                var targetSize = representLength / timeLength;
                // Keeps the handle grabbable. Example: 1 s of 100 s gives 0.01, which is raised to
                // 0.05.
                targetSize = Mathf.Clamp(targetSize, .05f, 1);
                ScrollX.size = targetSize;
                var targetNormalizedValue = targetSys.RepresentStart / m_ScrollRangeSecX;
                targetNormalizedValue = Mathf.Clamp01(targetNormalizedValue);
                ScrollX.value = targetNormalizedValue;
                ScrollX.gameObject.SetActive(true);
            }

            // Cleared only here, so the early return for a missing system leaves the flag set and
            // the work is retried.
            updateHorizonInfo = false;
        }
        private void UpdateScrollableInfo()
        {

            if (!ScrollY) return;
            // 有两种滚动方式.
            // 一种是鼠标滚轮,另一种是滚动条.
            // 还需要更改大小.
            // 获取视野高度.

            var fieldHeight = Rect.rect.height;

            // A panel that is not laid out yet (10 px or less) returns before the flag is cleared,
            // so it is retried next frame.
            if (fieldHeight <= 10) return;

            updateScrollableInfo = false;

            // 虚拟高度
            var panelHeight = virtualPanelHeight;

            // The content fits in the view, so the vertical scrollbar is hidden and all offsets
            // reset.
            if (panelHeight < fieldHeight)
            {
                // 不需要滚动.
                ScrollRangeY = 0;
                m_ScrollY = 0;
                ScrollY.value = 0;
                ScrollY.size = 1;
                ScrollY.gameObject.SetActive(false);
            }
            else
            {
                // 更新滚动值.
                ScrollRangeY = panelHeight - fieldHeight;
                // Example: panel 1000, view 400 gives a range of 600 and a size of 0.4. An
                // m_ScrollY of 700 clamps to 600, giving a value of 1.
                ClampY = Mathf.Clamp(m_ScrollY, 0, ScrollRangeY);
                ScrollY.size = fieldHeight / panelHeight;
                ScrollY.value = ClampY / ScrollRangeY;
                EvravelDebug.Tips("更新滚动Y.并且不触发事件.");
                ScrollY.gameObject.SetActive(true);
            }
        }

        private void OnScrollXChanged(float scrollValue)
        {
            // Maps the normalized scrollbar value to seconds and writes both ClampX and the
            // visible start.
            sys.RepresentStart = ClampX = scrollValue * m_ScrollRangeSecX;
        }

        private void OnScrollYChanged(float scrollValue)
        {
            if (float.IsNaN(scrollValue)) return;
            // Example: a range of 600 at value 0.25 gives ClampY 150.
            ClampY = ScrollRangeY * scrollValue;
        }

        private void UpdatePanelHeight(float height)
        {
            virtualPanelHeight = height;
            // Runs on each rebuild and overwrites the range that UpdateScrollableInfo set, using a
            // different formula.
            UpdateScrollable();
        }
        private void UpdateScrollable()
        {
            var viewHeight = this.Rect.rect.height;
            if (viewHeight < 1)
            {
                // Only warns; the computation continues with the small height.
                EvravelDebug.LogWarning("面板高度小于1,不宜计算");
            }

            var timelineSpacing = 120f;
            // Adds 120 px beyond the stacked height. Example: panel 1000, view 400 gives a maximum
            // of 720 and a size of 400/1120, about 0.357.
            var maximum = virtualPanelHeight - viewHeight + timelineSpacing;
            if (virtualPanelHeight <= viewHeight) maximum = 0;
            if (maximum < 0) maximum = 0;
            ScrollRangeY = maximum;
            ScrollY.gameObject.SetActive(maximum > 0);
            ScrollY.size = viewHeight / (virtualPanelHeight + timelineSpacing);
        }

        private long panelKeyValueHash()
        {
            // Returns a constant 0 until the editor is ready.
            if (!PeldaRelEditor.isEditorReady) return 0;
            if (Rect)
            {
                // Mixes the content height with the view height so that a change in either raises
                // updateScrollableInfo.
                return MixHashUtil.MixHash(virtualPanelHeight.GetHashCode(), (Rect).rect.height.GetHashCode());
            }
            else
            {
                return virtualPanelHeight.GetHashCode();
            }
        }

        /// <summary>
        /// 获取当前时间轴的相对于虚拟视图的偏移值.
        /// 拿到这个目标.在Scrool的时候需要减去这个值.以保证对目标的显示.
        /// </summary>
        /// <param name="timeline"></param>
        /// <returns></returns>
        private float GetTimelinePositionOnVirtualView(Timeline timeline)
        {
            var timelines = PeldaRelEditor.Editor.TimelineSystem.ListTimelines();
            if (!timelines.Contains(timeline))
            {
                EvravelDebug.LogWarning($"不存在时间轴: {timeline?.Name}, 无法找到其所在位置.");
                // A missing timeline falls back to the current target, which needs no scroll.
                return ClampY;
            }
            // Sums the heights plus spacing of the timelines before the target, in list order.
            // Example: heights 60 and 80 with spacing 4 place the third timeline at 148.
            float stacked = 0;
            float spacing = PeldaRelEditor.Editor.TimelineSystem.TimelineSpacing;
            foreach (var tl in timelines)
            {
                if (tl == timeline) break;
                stacked += tl.Height;
                stacked += spacing;
            }
            return stacked;
        }
        private void UpdateTimelineGUI()
        {
            if (!canUpdateTimelineGUI) return;
            // Pushes the animated offset to the system before the timeline positions are read
            // below.
            PeldaRelEditor.Editor.TimelineSystem.UpdateOffset(m_ScrollY);
            var panelHeight = Rect.rect.height;
            var allTimelines = PeldaRelEditor.Editor.TimelineSystem.ListTimelines();
            float stacked = 0;
            float spacing = PeldaRelEditor.Editor.TimelineSystem.TimelineSpacing;
            // Spacing is added after every timeline, including the last.
            foreach (var item in allTimelines)
            {
                stacked += item.Height;
                stacked += spacing;
            }


            UpdatePanelHeight(stacked);
            // Visibility test. Example: panel 400, a timeline at PositionY -100 with height 60
            // gives -160 < 5 and -100 > -400, so it is kept. PositionY 50 with height 40 gives 10,
            // which is not under 5, so it is dropped.
            var allTimelinesCache = allTimelines.Where(tl => tl.PositionY - tl.Height < 5 && tl.PositionY > -panelHeight).ToList();
            // Starts as every shown timeline. After the RemoveAll below, only the ones that left
            // the view remain, and those are recycled.
            var displayedTimelines = alreadyDisplayedTime.Select(ui => ui.Timeline).ToList();
            var forAppend = allTimelinesCache.Where(t => !displayedTimelines.Contains(t)).ToList();
            var isOk = true;
            // RemoveAll returns a count of 0 or more, so this term never clears isOk; its effect
            // is narrowing the list.
            isOk &= displayedTimelines.RemoveAll(allTimelinesCache.Contains) >= 0;
            // Recycling before appending lets the rows freed here be reused for new timelines of
            // the same type.
            isOk &= RecycleTimelines(displayedTimelines);
            isOk &= AppendTimeline(forAppend);
            isOk &= RefreshAlreadyDisplayedTimelines();

            // If a template was missing, the panel stays dirty and the snapshot is not updated, so
            // the rebuild repeats every frame.
            if (isOk)
            {
                isDirty = false;
                updatedTimelineSnap = ComputeGUIViewState();
            }

        }

        private long computeTimeStates()
        {
            if (!PeldaRelEditor.isEditorReady) return 0;
            var thisSys = PeldaRelEditor.Editor?.TimelineSystem;
            if (thisSys == null) return 0;
            // Mixes the scale, the rect and the total time; a change in any of them raises
            // updateHorizonInfo.
            return MixHashUtil.MixHash(MixHashUtil.MixHash(thisSys.TimelineScale, Rect.RectViewHash()), Player.Time.Max);
        }

        private long ComputeGUIViewState()
        {
            // Mixes the snapshot, the animated offset, the start, the scale and the rect. While
            // m_ScrollY eases, each frame differs and triggers a rebuild.
            return MixHashUtil.MixHash(
                MixHashUtil.MixHash(
                    MixHashUtil.MixHash(
                        MixHashUtil.MixHash(PeldaRelEditor.Editor.TimelineSystem.TimelineSnap, m_ScrollY + 592)
                        , sys.RepresentStart + 255),
                    sys.TimelineScale + 255)
                , Rect.RectViewHash());
        }
        private bool RefreshAlreadyDisplayedTimelines()
        {
            // Visible start converted to pixels. Example: 12 s × 50 px per second gives 600, which
            // is passed to every row.
            var viewStart = sys.RepresentStart * sys.Time2Pixels;
            var len = alreadyDisplayedTime.Count;
            for (int i = 0; i < len; i++)
            {
                var item = alreadyDisplayedTime[i];
                item.Refresh(viewStart);
            }
            return true;
        }
        private bool AppendTimeline(List<Timeline> timelines)
        {
            var len = timelines.Count;
            bool _hasError = false;
            for (int i = 0; i < len; i++)
            {
                var item = timelines[i];
                // Errors accumulate without stopping the loop, so the other timelines still get
                // rows.
                CreateReferenceTimeline(item, ref _hasError);
            }
            return !_hasError;
        }
        private void CreateReferenceTimeline(Timeline tl, ref bool hasError)
        {
            var type = tl.ContentType;
            if (!prefabMaps.ContainsKey(type))
            {
                // A content type without a registered template gets no row and marks the batch as
                // failed.
                EvravelDebug.LogError($"无法为{type}绘制时间轴, 因为没有相关的时间轴预设");
                hasError = true;
                return;
            }
            var ui = GetTimelineFreeToUse(type);
            // The row is listed before SetTimeline runs through SafeRun.
            alreadyDisplayedTime.Add(ui);
            Program.SafeRun(ui.SetTimeline, tl, "初始化时间轴的时候发生了错误,(" + ui?.name + ")");
        }

        private TimelineUI GetTimelineFreeToUse(string contentType)
        {
            EnsurePoolStack(contentType);
            // Pooled rows are popped and prepared. Otherwise a copy of the template is
            // instantiated under this panel with its scale reset to one.
            if (pool[contentType].Count > 0)
            {
                var timeline = pool[contentType].Pop();
                timeline.Prepare();
                return timeline;
            }
            var freeTimeline = Instantiate(prefabMaps[contentType], this.transform);
            freeTimeline.transform.localScale = Vector3.one;
            freeTimeline.Prepare();
            return freeTimeline;
        }
        private bool RecycleTimelines(List<Timeline> timelines)
        {
            if (timelines == null || timelines.Count == 0) return true;
            // ToList takes a copy, so removing from alreadyDisplayedTime inside the loop is
            // allowed.
            var checkNeedsRecycle = alreadyDisplayedTime.Where(ui => timelines.Contains(ui.Timeline)).ToList();
            foreach (var ui in checkNeedsRecycle)
            {
                ui.Recycle();
                alreadyDisplayedTime.Remove(ui);
                // ui.Timeline is read after Recycle to pick the pool key.
                var contentType = ui.Timeline.ContentType;
                EnsurePoolStack(contentType);
                pool[contentType].Push(ui);
            }
            return true;
        }
        private void EnsurePoolStack(string contentType)
        {
            if (!pool.ContainsKey(contentType))
            {
                pool.Add(contentType, new Stack<TimelineUI>());
            }
        }

        #endregion

        #region Initialization
        internal void Init()
        {
            // A fully transparent Image draws nothing visible but, with Unity's default
            // raycastTarget, can still receive pointer raycasts.
            mainGraphic = gameObject.AddComponent<Image>();
            mainGraphic.color = new Color(1f, 1f, 1f, 0f);
            // Registers itself on the editor before the templates are built.
            PeldaRelEditor.Editor.TimelineGUI = this;
            RegisterTimelines();
        }
        private void RegisterTimelines()
        {
            // Each template is keyed by the GameObject name given here, which must equal the
            // ContentType of its timelines. Dictionary.Add throws on a duplicate key, so a second
            // Init call fails.
            RegisterTimeline(this.CreateGenericTimeline<GenericTimeline>("Generic"));
            RegisterTimeline(this.CreateGenericTimeline<TimelineCameraUI>("TimelineCamera"));
            RegisterTimeline(this.CreateGenericTimeline<TimelineSubtitleUI>("TimelineSubtitle"));
            RegisterTimeline(this.CreateGenericTimeline<TimelineAudioUI>("TimelineAudio"));
            RegisterTimeline(this.CreateGenericTimeline<TimelineTTSUI>("TimelineTTS"));
            RegisterTimeline(this.CreateGenericTimeline<TimelineParticleUI>("TimelineParticleClipUI"));
            RegisterTimeline(this.CreateGenericTimeline<TimelineCanvasLayerUI>("TimelineCanvasLayer"));
            RegisterTimeline(this.CreateGenericTimeline<TimelineCanvasGraphicUI>("TimelineCanvasGraphic"));
            RegisterTimeline(this.CreateGenericTimeline<TimelineBuildBoardUI>("ZalnefenBuildBoard"));
            // This template is loaded rather than built, and is keyed by the loaded object's name.
            RegisterTimeline(UIMgr.Load<TimelineCharacterUI>(Rect));
        }
        private void RegisterTimeline(TimelineUI timeline, string timelineType = "")
        {
            // Templates stay inactive, so only instantiated copies are used as rows.
            timeline.gameObject.SetActive(false);
            if (string.IsNullOrEmpty(timelineType))
            {
                timelineType = timeline.name;
            }
            prefabMaps.Add(timelineType, timeline);
        }
        private T CreateGenericTimeline<T>(string prefabName) where T : TimelineUI
        {
            // Sprites and colors are loaded on each call; the fields hold whatever the last call
            // loaded.
            backgroundSprite = ResMgr.Load<Sprite>("rectangle_r4");
            lockIcon = ResMgr.Load<Sprite>("timeline_lock");
            visibleIcon = ResMgr.Load<Sprite>("timeline_visible");

            colors = ResMgr.TimelineColors;
            // Header width in pixels. The clip view and the operation mask start at x = 185, to
            // the right of the header.
            var headerWidth = 185;

            backgroundNormal = colors[@"时间轴背景"];
            backgroundSelected = colors[@"时间轴选中"];
            itemNormal = colors[@"按钮常规"];
            itemSelected = colors[@"按钮激活"];
            normalTextColor = colors[@"时间轴普通文本"];
            var go = new GameObject(prefabName);
            go.transform.SetParent(transform);
            var rect = go.AddComponent<RectTransform>();
            go.transform.localScale = Vector3.one;
            go.transform.localRotation = Quaternion.identity;
            rect.SetAsDefaultValue();
            var ui = go.AddComponent<T>();
            // 创建Header对象.
            var header = new GameObject("Header");
            header.transform.SetParent(go.transform);
            header.transform.localScale = Vector3.one;
            header.transform.localEulerAngles = Vector3.zero;
            rect = header.RawComponent<RectTransform>();
            rect.SetAsDefaultValue();
            // Anchored to the left edge and stretched over the full height, then sized to 185 px
            // wide.
            rect.anchorMin = rect.pivot = Vector2.zero;
            rect.anchorMax = Vector2.up; // x-0, y-1
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, headerWidth);

            var title = new GameObject("Title");
            title.transform.SetParent(rect);
            rect = title.AddComponent<RectTransform>();
            rect.SetAsDefaultValue();
            rect.pivot = rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            // The title is inset 15 px on the left and 105 px on the right, which leaves room for
            // the feature controls.
            rect.offsetMin = new Vector2(15, 2);
            rect.offsetMax = new Vector2(-105, -2);
            ui.TitleText = (rect).gameObject.AddComponent<Text>();
            // 处理Title
            ui.TitleText.SetAsDefaultValue();
            ui.TitleText.horizontalOverflow = HorizontalWrapMode.Wrap;
            ui.TitleText.verticalOverflow = VerticalWrapMode.Truncate;
            ui.TitleText.alignment = TextAnchor.MiddleLeft;
            ui.TitleText.color = normalTextColor;
            EvravelDebug.TODO("考虑使用输入框或者可滚动文字替代,");
            var feature = new GameObject("Features");
            feature.transform.SetParent(header.transform);
            feature.transform.localScale = Vector3.one;
            feature.transform.localEulerAngles = Vector3.zero;
            rect = feature.RawComponent<RectTransform>();
            rect.SetAsDefaultValue();
            rect.pivot = rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            // The feature area starts 96 px from the header's left edge and ends 15 px short of
            // its right edge.
            rect.offsetMin = new Vector2(96, 2);
            rect.offsetMax = new Vector2(-15, 2);
            ui.featureCtrol = feature.AddComponent<TimelineFeatureControlUI>();

            // 创建剪辑显示视图.
            var clipView = new GameObject("Clips Container");
            clipView.transform.SetParent(go.transform);
            var viewRect = clipView.RawComponent<RectTransform>();
            viewRect.SetAsDefaultValue();
            viewRect.pivot = viewRect.anchorMin = Vector2.zero;
            viewRect.anchorMax = Vector2.one;
            viewRect.localScale = Vector3.one;
            viewRect.offsetMin = Vector2.right * headerWidth;
            viewRect.offsetMax = Vector2.zero;
            // RectMask2D clips the clip content to the area right of the header.
            var viewMask = clipView.AddComponent<RectMask2D>();


            // 操纵区域遮罩.
            var operationMask = new GameObject("Operation Mask");
            operationMask.transform.SetParent(go.transform);
            rect = operationMask.AddComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = new Vector2(185, 0);
            rect.offsetMax = Vector2.zero;
            var operationMaskImage = operationMask.AddComponent<Image>();
            // A half-transparent gray overlay over the clip area; it starts hidden.
            operationMaskImage.color = new Color(70f / 255, 70f / 255, 75f / 255, .5f);
            operationMask.SetActive(false);
            ui.mainGraphic = (go).AddComponent<Image>();
            ui.mainGraphic.sprite = backgroundSprite;
            ui.mainGraphic.type = Image.Type.Sliced;
            ui.normalColor = backgroundNormal;
            ui.activeColor = backgroundSelected;
            ui.timelineClipViewUI = clipView.AddComponent<TimelineClipViewUI>();
            ui.timelineClipViewUI.Mask = viewMask;
            ui.operationMask = operationMaskImage;
            // The template is returned inactive, and RegisterTimeline deactivates it again.
            ui.gameObject.SetActive(false);
            return ui;
        }
        #endregion
    }
}
