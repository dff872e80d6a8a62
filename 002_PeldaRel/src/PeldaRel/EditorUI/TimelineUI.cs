/*
 * Defines the pooled row UI for one timeline track and the toolbar above the timeline. TimelineUI
 * binds to a Timeline through SetTimeline and takes its height, vertical position, title, clips
 * and feature toggles from it. On Refresh it scrolls its clip view and recolours itself. Lock and
 * visible toggles come back from TimelineFeatureControlUI through onFeaturesUpdated, flip the
 * row's own state and rebuild the toggle row. TitleContainer lays out the undo, redo, speech,
 * subtitle, locate and delete buttons and hosts TimelineTitleBar. TimelineTitleBar adds the zoom
 * and duration controls and polls the button states every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PeldaRel.Timelines;
using PeldaRel.UI;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.EditorUI {
    /// <summary>
    /// 时间轴作为资源的 UI ,可以被回收
    /// 
    /// 它们依赖于 <see cref="Timeline"/> 这个数据结构来得到自己需要显示的大部分数据
    /// </summary>
    public abstract class TimelineUI : UnityGUIFramework.Essential.Interactable , IRecyclable , IObjectPoolObject , IMenuDataProvider {
        public TimelineFeatureControlUI featureCtrol;
        /// <summary>
        ///控制Timeline
        /// </summary>
        public TimelineClipViewUI timelineClipViewUI;

        /// <summary>
        /// 这个图形组件作为这个时间轴的主要的形象界面 <see cref="activeColor"/>
        /// </summary>
        public Image mainGraphic;
        /// <summary>
        /// 操作遮罩组件 ， 用于禁用时间轴的操作
        /// </summary>
        public Image operationMask;
        /// <summary>
        /// 普通状态下的颜色
        /// </summary>
        public Color normalColor;
        /// <summary>
        /// 激活状态下的颜色
        /// </summary>
        public Color activeColor;
        /// <summary>
        /// 标题文本
        /// </summary>
        public Text TitleText;


        /// <summary>
        /// 关联到的时间轴
        /// </summary>
        public Timeline Timeline { get; private set; }
        /// <summary>
        /// 指示当前是否选择的是这个时间轴， 有点点行为类似<see cref="UnityEngine.EventSystems.EventSystem.currentSelectedGameObject"/>
        /// </summary>
        public virtual bool isSelected { get; set; }
        /// <summary>
        /// 时间轴的互动状态
        /// 当为假的时候,它操作的对象可能会失效 , 请在 <see cref="Timeline"/> 中使用
        /// </summary>
        public virtual bool Interactable { get; set; } = true;
        /// <summary>
        /// 时间轴的显示状态
        /// 当为假的时候,它操作的对象可能会失效, 请在 <see cref="Timeline"/> 中使用
        /// </summary>
        public virtual bool objVisible { get; set; } = true;
        protected float marktime;//记录每次的时间，
        /// <summary>
        /// Each access to LockableFeature or VisibleFeature builds a new object, so every row owns
        /// its own lock and visible flags.
        /// </summary>
        protected KnownTimelineFeatures lockState = LockableFeature;
        protected KnownTimelineFeatures visible = VisibleFeature;
        /// <summary>
        /// Built once by getTimelineFeatures and then reused, so its entries are the same objects
        /// as lockState and visible.
        /// </summary>
        protected KnownTimelineFeatures[] genericFeatures;
        private bool hasAddListeners;//是否已经添加过

        #region Instruction
        protected override void OnEnable() {
            onSelectStateChanged();//抹除组件状态
            if (!hasAddListeners) {//如果没有说明需要订阅，添加订阅
                hasAddListeners = true;
                // OnEnable runs on every activation, including each Prepare from the pool, so the
                // flag keeps this listener from being added more than once.
                featureCtrol.onFeaturesUpdated.AddListener(onCustomFeaturesChanged);
            }
        }

        protected void onCustomFeaturesChanged(KnownTimelineFeatures feature) {
            handleGenericFeatures(feature);
        }

        /// <summary>
        /// Ignores the incoming feature's Enabled value and flips the row's own state instead. It
        /// then writes that state back onto both features and rebuilds the buttons. Clicking lock
        /// on an interactable row makes it non-interactable, sets lockState.Enabled to true and
        /// shows the timeline_lock icon. Keywords other than lock and visible only trigger the
        /// resync and rebuild.
        /// </summary>
        protected virtual void handleGenericFeatures(KnownTimelineFeatures feature) {
            if(Timeline is TimelineCharacterMain) {//展开角色收到特殊处理
                return;
            }
            switch (feature.Keyword) {
                case "lock":
                    Interactable = !Interactable;
                    onTimelineSetInteractable();
                    break;
                case "visible":
                    objVisible = !objVisible;
                    onTimelineSetVisible();
                    break;
            }
            // Resyncs after the flip, so the icons and colours match the row's real state.
            lockState.Enabled = !Interactable;
            visible.Enabled = objVisible;
            featureCtrol.UpdateUI(getTimelineFeatures());//更新UI
        }

        /// <summary>
        /// Subclasses may override this to return more features. The base version builds the lock
        /// and visible pair only when no array exists, and after that returns the same array
        /// without resyncing it.
        /// </summary>
        protected virtual KnownTimelineFeatures[] getTimelineFeatures() {
            if (genericFeatures == null || genericFeatures.Length == 0) {//没有实例化额外的功能，初始化基础功能
                lockState.Enabled = !Interactable;
                visible.Enabled = objVisible;
                genericFeatures = new KnownTimelineFeatures[] {lockState, visible};
            }
            //返回功能
            return genericFeatures;
        }

        protected virtual void onSelectStateChanged() {
            // The colour is applied from a coroutine that waits until mainGraphic is assigned.
            StartCoroutine(waitGraphicUpdateMainColor());
        }
        #endregion
        /// <summary>
        /// 设置时间轴的数据结构关联
        /// </summary>
        /// <param name="timeline"></param>
        public void SetTimeline(Timeline timeline) {
            Timeline = timeline;
            // A top-left pivot and anchors spanning the parent's top edge, with zero offsets, make
            // the row full-width with its top at the parent's top. UpdateHeightAndLocation then
            // moves it down.
            Rect.pivot = Vector2.up;
            Rect.anchorMin = Vector2.up;
            Rect.anchorMax = Vector2.one;
            Rect.offsetMin = Vector2.zero;
            Rect.offsetMax = Vector2.zero;
            // Must run after Timeline is assigned, because it reads Height and PositionY.
            // onSetNewtimeline likewise reads the new Timeline.
            UpdateHeightAndLocation();
            onSetNewtimeline();
            // The resulting name has the form [ 时间轴 - ContentType ] - (Name), joining this prefix
            // with GetTimelineDisplayName.
            name = "[ 时间轴 - " + GetTimelineDisplayName();
        }

        /// <summary>
        /// Delegates to the bound Timeline, as GetPrefab does, so both need SetTimeline to have run
        /// first.
        /// </summary>
        public virtual List<TimelineClip> ComputeNeedToDrawItem() {
            return Timeline.ComputeNeedToDrawItem();
        }
        public virtual TimelineClipUI GetPrefab() {
            return Timeline.GetPrefab();
        }

        public virtual void Prepare() {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Deactivates the row and clears its clip view. The Timeline binding stays until the next
        /// SetTimeline.
        /// </summary>
        public virtual void Recycle() {
            gameObject.SetActive(false);
            /* 回收了时间轴上的面板 */
            AccessTimelineClipViewUI()?.Clear();
        }

        /// <summary>
        /// Does nothing while the row is inactive, so recycled rows are not updated.
        /// </summary>
        public virtual void Refresh(float offset) {
            if (!gameObject.activeInHierarchy) return;
            /* 处理位置，切换到正确的显示 */
            AccessTimelineClipViewUI()?.UpdateOffset(offset); // 移动小片段
            UpdateHeightAndLocation();// UI层跟随Timeline层
            if (Timeline != null && Timeline.UseSelectableColor) {// 刷新时间轴颜色 (需要使用时才刷新)
                UpdateBackgroundColor();
            }
        }

        /// <summary>
        /// Uses the Timeline's own colours and selection state. waitGraphicUpdateMainColor instead
        /// uses this UI's normalColor, activeColor and isSelected.
        /// </summary>
        protected virtual void UpdateBackgroundColor() {
            var color = Timeline.IsSelected ? Timeline.activeColor : Timeline.normalColor;
            mainGraphic.color = color;
            EvravelDebug.Tips("更新时间轴选中颜色");
        }
        /// <summary>
        /// The base version only logs; subclasses apply the visibility change.
        /// </summary>
        protected virtual void onTimelineSetVisible() {//这里是Timeline/Timeline ui中可以控制可见性的地方
            EvravelDebug.LogError(string.Format("{0} + {1}", name, visible));
        }

        /// <summary>
        /// Shows operationMask while the row is not interactable, then clears both the editor
        /// selection and the timeline clip selection.
        /// </summary>
        protected virtual void onTimelineSetInteractable() {//这里是Timeline/Timeline ui中可以控制交互的地方
            EvravelDebug.Log(string.Format("设置{0}的交互状态为{1}", name, Interactable), "#0f0");
            operationMask.gameObject.SetActive(!Interactable);
            var editor = PeldaRelEditor.Editor;
            //取消某些{Timeline}的选择状态
            editor.Selection.Select(null);
            editor.TimelineEditor.MarkSelect(null, true);
        }

        /// <summary>
        /// Falls back to " ? " when no Timeline is bound.
        /// </summary>
        public override string ToString() {
            return Timeline != null ? Timeline.Name : " ? ";
        }
        /// <summary>
        /// 时间轴实例化之后调用
        /// </summary>
        public virtual void OnInstantiate() {
            EvravelDebug.TODO("时间轴生成的时候, 建议检查下资源是否存在丢失");
        }
        /// <summary>
        /// Fills the title and clip view, then hands the same feature array to both the Timeline,
        /// through Renew, and the toggle row.
        /// </summary>
        protected virtual void onSetNewtimeline() {
            SetTitle(Timeline.Name);
            AccessTimelineClipViewUI()?.UpdateView(Timeline, this);
            var featuresObj = getTimelineFeatures();
            Timeline.Renew(featuresObj);
            featureCtrol.UpdateUI(featuresObj);
        }

        protected virtual string GetTimelineDisplayName() {
            return Timeline?.ContentType + " ] - (" + Timeline?.Name + ")";
        }
        #region Event

        //这个方法扩展了<code>Interactable</code>的对<code>PointerDown</code>的典型处理方式
        //点击交由时间轴系统统一分发
        protected override void onPointerDown() {
            // Sends every press to TimelineSystem.Click: as a right-button press when
            // UserInputUtility.Get(1) is true, and as a left-button press otherwise.
            PointerEventData.InputButton inputButton = PointerEventData.InputButton.Left;
            //右键
            if (UserInputUtility.Get(1)) {
                inputButton = PointerEventData.InputButton.Right;
            }
            PeldaRelEditor.Editor.TimelineSystem.Click(this, inputButton);
        }
        #endregion
        /// <summary>
        /// Uses the Unity object test, so a destroyed or unassigned view counts as absent. In that
        /// case it logs and returns null, which callers handle with the null-conditional operator.
        /// </summary>
        protected TimelineClipViewUI AccessTimelineClipViewUI() {
            if (timelineClipViewUI) return timelineClipViewUI;
            EvravelDebug.LogError("没有显示时间轴小片段的控制器, 但是访问了它(" + name + ")");
            return null;
        }
        /// <summary>
        /// Sets the height from Timeline.Height and places the row's top at PositionY, with x set
        /// to 0. With the top-left pivot and top anchors, a PositionY of -40 puts the row's top 40
        /// pixels below the parent's top.
        /// </summary>
        protected virtual void UpdateHeightAndLocation() {
            if (Timeline == null) {
                EvravelDebug.LogError("这是不正确的, 没办法获取到Timeline " + name);
                return;
            }
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Timeline.Height);
            Rect.anchoredPosition = Vector2.up * Timeline.PositionY;
        }
        /// <summary>
        /// Each feature property returns a fresh object that starts disabled. Features without
        /// icon_Deactived keep the same icon when off and differ only in colour.
        /// </summary>
        protected static KnownTimelineFeatures LockableFeature {
            get {
                return new KnownTimelineFeatures {
                    Enabled = false,
                    icon = "timeline_lock",
                    icon_Deactived = "timeline_unlock",
                    Keyword = "lock",
                    feature_tips = "锁定时间轴操作 (防误触)"
                };
            }
        }
        protected static KnownTimelineFeatures MuteableFeature {
            get {
                return new KnownTimelineFeatures {
                    Enabled = false,
                    icon = "timeline_muteaudio",
                    icon_Deactived = "timeline_unmuteaudio",
                    Keyword = "mute",
                    feature_tips = "静音当前时间轴"
                };
            }
        }

        protected static KnownTimelineFeatures VisibleFeature {
            get {
                return new KnownTimelineFeatures {
                    Enabled = false,
                    icon = "timeline_3dvisible",
                    icon_Deactived = "timeline_3dinvisible",
                    Keyword = "visible",
                    feature_tips = "设置元素可见性"
                };
            }
        }

        protected static KnownTimelineFeatures AddableFeature {
            get {
                return new KnownTimelineFeatures {
                    Enabled = false,
                    icon = "timeline_addable",
                    Keyword = "addable",
                    feature_tips = "可选新建元素"
                };
            }
        }
        protected static KnownTimelineFeatures syncCameraFeature {
            get {
                return new KnownTimelineFeatures {
                    Enabled = false,
                    icon = "timeline_synccam",
                    Keyword = "synccam",
                    feature_tips = "激活以在时间轴拖动的时候同步镜\n头移动,否则镜头将不会自动同步,\n以提升编辑视角下的工作效率"
                };
            }
        }

        protected static KnownTimelineFeatures AutoGenBlinkFeature {
            get {
                return new KnownTimelineFeatures {
                    Enabled = false,
                    icon = "timeline_autoGenBlink",
                    Keyword = "autoblink",
                    feature_tips = "自适应补全眨眼动画"
                };
            }
        }
        /// <summary>
        /// Waits at each end of frame until mainGraphic is assigned, then applies the selected or
        /// normal colour once.
        /// </summary>
        IEnumerator waitGraphicUpdateMainColor() {
            while (!mainGraphic) { yield return new WaitForEndOfFrame(); }
            EvravelDebug.TODO("这不是一个合适的方案");
            mainGraphic.color = isSelected ? activeColor : normalColor;
        }
        void SetTitle(string title) {
            if (TitleText) TitleText.text = title;
        }

        /// <summary>
        /// No menu entries by default.
        /// </summary>
        public virtual IEnumerable<popupmenudata> GetMenu() {
            yield break;
        }
    }

    /// <summary>
    /// Concrete row that keeps only the base behaviour.
    /// </summary>
    public class GenericTimeline : TimelineUI {
    }
    /// <summary>
    /// Element behind TitleContainer. Init places the zoom and duration controls at its right edge,
    /// and Update polls the owner's button states every frame while Source is set.
    /// </summary>
    class TimelineTitleBar : UnityGUIFramework.Core.UIElement {
        internal TitleContainer Source;
        TimelineScalingBlock TimeScaleControl;
        TimelineTimeSettingField TimeInputField;
        /// <summary>
        /// Replaces the base OnEnable with an immediate return.
        /// </summary>
        protected override void OnEnable() {
            return;
        }
        private void Update() {
            if (Source != null) Program.SafeRun(Source.UpdateButtonState, "无关紧要");
        }

        internal void Init() {
            var prefab2 = ResMgr.TimelineUI.Load<TimelineTimeSettingField>("TimelineTimeTextLabel");
            var prefab = ResMgr.TimelineUI.Load<TimelineScalingBlock>("TimelineScale");
            TimeScaleControl = Instantiate(prefab, transform);
            TimeInputField = Instantiate(prefab2, transform);
            TimeScaleControl.name = "时间轴缩放";
            float width;
            // (0.5, 0.5) + (0.5, 0) = (1, 0.5), so the pivot and anchors sit at the right-middle
            // and the zoom control is flush against the right edge.
            TimeScaleControl.Rect.pivot = Vector2.one * 0.5f + Vector2.right * 0.5f;
            TimeScaleControl.Rect.anchorMin = TimeScaleControl.Rect.anchorMax = Vector2.one * 0.5f + Vector2.right * 0.5f;
            TimeScaleControl.Rect.anchoredPosition = Vector2.zero;
            // Read after placement. The duration field is shifted left by this width plus 10
            // pixels, so a 200-pixel zoom control puts it at x = -210.
            width = TimeScaleControl.Rect.rect.width;
            TimeInputField.name = "项目时长控制";
            TimeInputField.Rect.pivot = Vector2.one * 0.5f + Vector2.right * 0.5f;
            TimeInputField.Rect.anchorMin = TimeInputField.Rect.anchorMax = Vector2.one * 0.5f + Vector2.right * 0.5f;
            TimeInputField.Rect.anchoredPosition = Vector2.left * (width + 10);
        }
    }
    public class TitleContainer : UnityGUIFramework.Core.UGUILayout {
        UnityGUIFramework.Essential.Button undo;
        UnityGUIFramework.Essential.Button redo;

        UnityGUIFramework.Essential.Button tts;

        UnityGUIFramework.Essential.Button subtitle;

        UnityGUIFramework.Essential.Button locate;
        UnityGUIFramework.Essential.Button delete;
        TimelineTitleBar UI;
        /// <summary>
        /// Creates the six toolbar buttons, each with the transparent transition and the shared
        /// generic foreground.
        /// </summary>
        public TitleContainer(string name) : base(name, GetOptions()) {
            undo = new UnityGUIFramework.Essential.Button("撤销", ResMgr.Load<Sprite>("timeline_undo"), sendUndoCmd, default(Vector2), false,
                UnityGUIFramework.Core.UGUILayoutOptions.AutoLayoutElement());
            redo = new UnityGUIFramework.Essential.Button("恢复", ResMgr.Load<Sprite>("timeline_redo"), sendRedoCmd, default(Vector2), false,
                UnityGUIFramework.Core.UGUILayoutOptions.AutoLayoutElement());
            tts = new UnityGUIFramework.Essential.Button("语音合成", ResMgr.Load<Sprite>("timeline_tts"), enableTTSPanel, default(Vector2), false,
                UnityGUIFramework.Core.UGUILayoutOptions.AutoLayoutElement());
            subtitle = new UnityGUIFramework.Essential.Button("字幕", ResMgr.Load<Sprite>("timeline_subtitle"), enableSubtitlePanel, default(Vector2), false,
                UnityGUIFramework.Core.UGUILayoutOptions.AutoLayoutElement());
            locate = new UnityGUIFramework.Essential.Button("定位", ResMgr.Load<Sprite>("timeline_locate"), sendLocateCmd, default(Vector2), false,
                UnityGUIFramework.Core.UGUILayoutOptions.AutoLayoutElement());
            delete = new UnityGUIFramework.Essential.Button("删除", ResMgr.Load<Sprite>("timeline_delete"), sendDeleteCmd, default(Vector2), false,
                UnityGUIFramework.Core.UGUILayoutOptions.AutoLayoutElement());
            undo.Transition = redo.Transition = tts.Transition = subtitle.Transition = locate.Transition = delete.Transition = UnityGUIFramework.Essential.ButtonColorBlock.Transparent;
            undo.Foreground = redo.Foreground = tts.Foreground = subtitle.Foreground = locate.Foreground = delete.Foreground = ResMgr.GenericButton;

            AddElements(undo, redo, tts, subtitle, locate, delete);

        }
        /// <summary>
        /// Polled every frame. It returns early until the editor, its history and the button
        /// components exist, using delete's ButtonComponent as the check. Each Interactable is
        /// assigned only when it differs. Undo and redo follow the history, locate needs a selected
        /// scene object, and delete needs either that or a selected timeline clip.
        /// </summary>
        public void UpdateButtonState() {

            if (!PeldaRelEditor.isEditorReady)
                return;
            var hist = PeldaRelEditor.Editor.History;
            if (hist == null) return;
            if (!delete?.ButtonComponent) return;
            var state = hist.CanUndo;
            if (undo.ButtonComponent.Interactable != state)
                undo.ButtonComponent.Interactable = state;
            state = hist.CanRedo;
            if (redo.ButtonComponent.Interactable != state)
                redo.ButtonComponent.Interactable = state;

            state = PeldaRelEditor.Editor.HasSelectedSceneObject();
            if (locate.ButtonComponent.Interactable != state)
                locate.ButtonComponent.Interactable = state;
            state |= PeldaRelEditor.Editor.HasSelectedTimelineClip();
            if (delete.ButtonComponent.Interactable != state) {
                delete.ButtonComponent.Interactable = state;
            }
        }
        void sendDeleteCmd() {
            PeldaRelEditor.Editor.SendDelete();
        }
        void sendLocateCmd() {
            PeldaRelEditor.Editor.SendLocate();
        }
        void sendRedoCmd() {
            PeldaRelEditor.Editor.SendRedo();
        }
        void sendUndoCmd() {
            PeldaRelEditor.Editor.SendUndo();
        }
        void enableSubtitlePanel() {
            AM3D.program.App.Invoke("OpenSubtitlesPanel");
        }

        void enableTTSPanel() {
            AM3D.program.App.Invoke("OpenTTSPanel");
        }

        /// <summary>
        /// Creates the title bar element and sets Source before Init, so the bar's Update can poll
        /// this container.
        /// </summary>
        protected override IEnumerator checkMe() {
            Element = UI = CreateBlankInstance<TimelineTitleBar>();

            UpdateGUIOptions();
            UI.Source = this;
            UI.Init();
            yield return null;
        }

        /// <summary>
        /// A grid auto-layout over the elements with spacing 15, plus a background of sprite
        /// rectangle_r8_top tinted with palette colour 前景1.
        /// </summary>
        private static UnityGUIFramework.Core.UGUILayoutOption[] GetOptions() {
            var pf = ResMgr.TimelineColors;
            return new UnityGUIFramework.Core.UGUILayoutOption[]{
                    UnityGUIFramework.Core.UGUILayoutOptions.AutoLayoutGrid(
                        //主体
                        22,
                        target : UnityGUIFramework.Core.UILayoutAutoLayoutTarrget.Elements,
                        //子项
                        spacing: 15),
                    UnityGUIFramework.Core.UGUILayoutOptions.Background(pf["前景1"],"rectangle_r8_top")
                };
        }
        protected override IEnumerator AfterCheckUI() {
            yield return base.AfterCheckUI();
            // Waits one more end of frame after the base pass.
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Resizes each of the six buttons to fit its content; this runs only when a caller invokes
        /// it.
        /// </summary>
        public void AdjustButtons() {
            undo.ButtonComponent.AutoWidth();
            redo.ButtonComponent.AutoWidth();
            tts.ButtonComponent.AutoWidth();
            subtitle.ButtonComponent.AutoWidth();
            locate.ButtonComponent.AutoWidth();
            delete.ButtonComponent.AutoWidth();
        }
    }
}
