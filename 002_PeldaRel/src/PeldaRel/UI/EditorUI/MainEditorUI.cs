/*
 * Lays out the main editor with a resource panel on the left, a settings panel on the right and a
 * timeline panel at the bottom. A scene view fills the rest, and a build-board preview panel is
 * also added. An export page replaces the scene view when it is shown. Panel geometry comes from a
 * width and a layoutArg (left width, right width, bottom height, spacing), turned into options and
 * applied to each panel. A hidden EditorBehaviour watches the host rect and triggers relayouts.
 * SetLayoutArgs tweens from the current panel sizes to new values, relaying out on each step.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using UnityGUIFramework.Animation;
using UnityGUIFramework.Core;
using static UnityGUIFramework.Core.UGUILayoutOptions;
using UnityGUIFramework.Essential;
using UnityEngine;
using UnityEngine.EventSystems;
using static ViewHashUtil;
using UnityEngine.UI;
using PeldaRel.BuildBoard.SpecialUI;
using PeldaRel.EditorUI;
using PeldaRel.UI.Common;
using static PeldaRelEditor;
using LitJson;
using Strong = H5.Strong;

namespace PeldaRel.UI.EditorUI
{
    /// <summary>
    /// A class counterpart of layoutArg with defaults of left 425, right 300, bottom 0 and spacing
    /// 5. The implicit conversions copy all four fields in each direction, so an instance can be
    /// passed wherever a layoutArg is expected.
    /// </summary>
    public class MainEditorUILayoutArgs
    {
        public int Low;
        public int spacing = 5;
        public int Left = 425;
        public int Right = 300;

        public static implicit operator layoutArg(MainEditorUILayoutArgs input)
        {
            return new layoutArg() {spacing = input.spacing, Left = input.Left, Right = input.Right, Low = input.Low};
        }

        public static implicit operator MainEditorUILayoutArgs(layoutArg input)
        {
            return new MainEditorUILayoutArgs()
                {spacing = input.spacing, Left = input.Left, Right = input.Right, Low = input.Low};
        }
    }

    //分辨率是1920*1080
    public class MainEditorUI : UGUILayout
    {
        public EditorSceneView MainView;
        private ExportPage exportPanel;
        public EditorPanel leftPanel, mainPanel, rightPanel, bottomPanel;
        public BuildBoardEditorPanel BuildBoardEditorPanel; // 在场景中添加或者修改"内嵌浏览器组件"的组件实时预览界面

        private UGUILayoutOption leftPanel_opt, mainPanel_opt, rightPanel_opt, bottomPanel_opt;

        /// <summary>
        /// The default layout, built through the implicit conversion from the class defaults. It
        /// stays in use until SetLayoutArgs is first called.
        /// </summary>
        private layoutArg defLayout = new MainEditorUILayoutArgs();
        /// <summary>
        /// Written by the currentLayoutValues setter on each tween step, and returned by GetArgs
        /// once a custom layout exists.
        /// </summary>
        private layoutArg editorLayoutTweened;
        /// <summary>
        /// GetArgs only checks this for null, to choose between the tweened values and the
        /// defaults.
        /// </summary>
        private MainEditorUILayoutArgs editorLayout;
        /// <summary>
        /// The width last used to compute the options. EditorBehaviour compares the live width
        /// against it every frame.
        /// </summary>
        private int updatedWidth;
        private EditorBehaviour m_Component;


        private TimelineSpaceFilter resizeTimelinePanelSizeItem;
        private AnimateTask aninTask;

        public void SetExportPage(bool active)
        {
            if (active)
            {
                exportPanel.SetVisible(true);
                var exRect = exportPanel.Element.Rect;
                // The page starts at 10 by 10 and grows to 580 by 746 over 0.1 seconds.
                exRect.sizeDelta = new Vector2(10, 10);
                UIAnim.tween(exRect, exRect.sizeDelta, new Vector2(580, 746)
                    , Strong.MemberInfo((RectTransform rect) => rect.sizeDelta), duration: 0.1f, "show Export panel");
            }
            else
            {
                exportPanel.SetVisible(false);
            }

            // The scene view is hidden while the export page is shown and comes back when the page
            // is hidden.
            mainPanel.SetVisible(!active);
        }

        private IEnumerator checkExportPanel()
        {
            // The export page is built lazily, parented to the scene view panel instead of added
            // in the constructor, and stays hidden until SetExportPage(true) is called.
            if (exportPanel.Element == null)
            {
                exportPanel.Parent = mainPanel;
                yield return exportPanel.CheckUI();
                exportPanel.SetVisible(false);
            }
        }

        public ResourcePanel ResourcePanel { get; }

        internal SceneViewPanel SceneViewPanel => mainPanel as SceneViewPanel;

        internal SettingPanel PropertiesPanel { get; }

        public ExportPage ExportPanel => exportPanel;

        /// <summary>
        /// 下方分隔区域的高度
        /// </summary>
        public float BottomPanelHeigh => bottomPanel.Rect.rect.height;

        public MainEditorUI(string name, params UGUILayoutOption[] opts) : base(name, opts)
        {
            // Each panel takes its option when it is constructed, so the options are computed from
            // the default layout at width 1920 before any panel is created.
            UpdateSolidWidth(1920);
            leftPanel = ResourcePanel = new ResourcePanel("ResourcePanel", leftPanel_opt);
            mainPanel = new SceneViewPanel("场景视图", mainPanel_opt);
            rightPanel = PropertiesPanel = new SettingPanel("PropertiesPanel", rightPanel_opt);
            bottomPanel = new TimelinePanel("TimelinePanel", bottomPanel_opt);
            BuildBoardEditorPanel = new PeldaRel.BuildBoard.SpecialUI.BuildBoardEditorPanel();
            resizeTimelinePanelSizeItem = new TimelineSpaceFilter();

            AddElements(leftPanel, rightPanel, mainPanel, bottomPanel, BuildBoardEditorPanel, resizeTimelinePanelSizeItem);
            exportPanel = new ExportPage("输出页面");
        }

        public void SetResizeTimelinePanelHeightItem(bool state)
        {
            resizeTimelinePanelSizeItem.SetVisibleState(state);
        }

        protected override IEnumerator CreateElements()
        {
            Editor.UI = this;
            // The behaviour component becomes this layout's element and gets a reference back to
            // its host, so its Update can drive relayouts.
            Element = m_Component = CreateBlankInstance<EditorBehaviour>();
            m_Component.Host = this;
            yield return new WaitForEndOfFrame();
            UpdateGUIOptions();
        }

        protected override IEnumerator AfterCheckUI()
        {
            yield return base.AfterCheckUI();
            yield return checkExportPanel();
        }

        class EditorBehaviour : UIElement
        {
            internal MainEditorUI Host;
            private bool refresh;

            float timer; // 逻辑与原先相同，逻辑进入到变动状态，收到延迟多少秒触发计算更新事件

            long oldHash; // 检查Rect中心点是否改变


            private void Update()
            {
                // The width is truncated to an int, so a change within the same whole pixel, such
                // as 1919.4 to 1919.8, triggers no relayout.
                var wid = (int)this.Rect.rect.width; // 主面板的宽度
                if (wid != Host.updatedWidth)
                {
                    Host.UpdateLayout(wid);
                    refresh = true;
                    // A width change relays out at once and schedules a custom layout pass 0.15
                    // seconds later. Each further change within that time pushes the deadline
                    // back.
                    timer = Time.time + 0.15f;
                }

                // This also fires for flags set by Refresh or FixedUpdate. In that case timer is
                // usually already past, so the pass runs on the next Update.
                if (refresh && timer < Time.time)
                {
                    refresh = false;
                    Host.UpdateCustomLayout();
                }
            }

            public void Refresh()
            {
                var wid = (int)this.Rect.rect.width; // 主面板的宽度
                Host.UpdateLayout(wid);
                refresh = true;
            }

            private void FixedUpdate()
            {
                // When the value from RectViewHash differs from the last one seen, a custom layout
                // pass is flagged for Update.
                var hashLTRB = Rect.RectViewHash();
                if (oldHash != hashLTRB)
                {
                    refresh = true;
                    oldHash = hashLTRB;
                }
            }
        }

        /// <summary>
        /// 仅仅调用自定义布局部分
        /// </summary>
        /// <param name="wid"></param>
        private void UpdateLayout(int wid)
        {
            //wid从新布局
            UpdateSolidWidth(wid);
            // The options are recomputed from the new width first, then applied to the four
            // panels.
            UpdateCustomLayout();
        }

        /// <summary>
        /// 更新自定义布局
        /// </summary>
        private void UpdateCustomLayout()
        {
            leftPanel_opt.Apply(leftPanel);
            rightPanel_opt.Apply(rightPanel);
            bottomPanel_opt.Apply(bottomPanel);
            mainPanel_opt.Apply(mainPanel);
            // Visibility is set only once the bottom panel's RectTransform exists. A height of 1
            // or less hides the panel.
            if (bottomPanel.Rect)
            {
                bottomPanel.SetVisible(bottomPanel.Rect.rect.height > 1);
            }
        }

        public float GetLowPanelHeight()
        {
            return bottomPanel.Rect.rect.height;
        }

        private void UpdateSolidWidth(int wid)
        {
            var args = GetArgs();
            int Left = args.Left;
            var Right = args.Right;
            var Low = args.Low;
            var spacing = args.spacing;
            updatedWidth = wid;
            var showLeft = Left > 0;
            var showRight = Right > 0;
            var showLow = Low > 0;
            var r = (spacing);
            // The first two insets leave the panel exactly Left wide. The bottom inset clears the
            // timeline plus two gaps when Low is above 0. For width 1920, Left 425, spacing 5 and
            // Low 0, this gives insets 5 and 1490 with a bottom of 5.
            leftPanel_opt = Padding(r, updatedWidth - Left - r, 0, showLow ? Low + 2 * r : r);
            rightPanel_opt = Padding(updatedWidth - Right - r, r, 0, showLow ? Low + 2 * r : r);
            // The timeline is Low tall, aligned to the bottom, with spacing insets on each side.
            bottomPanel_opt = Height(Low, UGUILayoutOption.Align.bottom, r, r, -r);
            // A shown side panel is separated from the scene view by two gaps, a hidden one by a
            // single gap. With the defaults (425, 300, 0, 5), the scene view gets 435 left, 310
            // right and 5 bottom.
            mainPanel_opt = Padding(Left + (showLeft ? 2 : 1) * r, Right + (showRight ? 2 : 1) * r, 0,
                Low + (showLow ? 2 : 1) * r);
        }

        private layoutArg GetArgs()
        {
            if (editorLayout != null)
            {
                return editorLayoutTweened;
            }

            return defLayout;
        }


        public void SetLayoutArgs(MainEditorUILayoutArgs value)
        {
            var time = .125f;
            editorLayout = value;
            // The tween starts from currentLayoutValues, which reads the live panel sizes. Each
            // step then writes through the setter into editorLayoutTweened and calls Refresh.
            m_Component.Refresh();
            var task = new UIAnimValueTweener<layoutArg>(tweenAnimi);
            if (aninTask != null)
            {
                // A tween still in progress is skipped before the new one starts, and SafeRun
                // catches any error it throws.
                Program.SafeRun(aninTask.Skip, "安全运行的时候发生了错误");
            }

            aninTask = UIAnim.tween(this, currentLayoutValues, value, task,
                Strong.PropertyInfo<MainEditorUI, layoutArg>(ui => ui.currentLayoutValues), time, "tween...");
        }

        /// <summary>
        /// 立即布局, vi播放器需要
        /// </summary>
        /// <param name="value"></param>
        public void SetLayoutArgsImmediately(MainEditorUILayoutArgs value)
        {
            // This writes straight through the setter with no tween. The spacing is fixed at 5
            // whatever the argument holds.
            currentLayoutValues = new layoutArg { spacing = 5, Left = value.Left, Right = value.Right, Low = value.Low };
        }

        private void setLayoutArgs(layoutArg value)
        {
            editorLayoutTweened = value;
            m_Component.Refresh();
        }

        public layoutArg currentLayoutValues
        {
            get
            {
                float Left, Right, Low;
                Left = leftPanel.Rect.rect.width;
                Right = rightPanel.Rect.rect.width;
                Low = bottomPanel.Rect.rect.height;
                return new layoutArg { spacing = 5, Left = (int)Left, Right = (int)Right, Low = (int)Low };
            }
            set => setLayoutArgs(value);
        }

        /// <summary>
        /// 右键菜单的入口点
        /// </summary>
        /// <param name="item">IMenuDataProvider 或者 标准接口 DEBUG</param>
        public void ShowRightClickMenu(Interactable item)
        {
            EvravelDebug.LogError("显示右键菜单:" + item?.name);
            if (item is IMenuDataProvider p)
            {
                var menudataEnumerable = p.GetMenu();
                if (menudataEnumerable != null)
                {
                    GlobalCanvas.Singleton.PopupMenu.DrawMenu(menudataEnumerable);
                }
                else
                {
                    EvravelDebug.TODO("是一个菜单, 但是没有提供任何内容, 这应该是不对的.");
                }
            }
            else
            {
                EvravelDebug.LogError("显示右键菜单");
            }
        }

        /// <summary>
        /// Each field is interpolated linearly and truncated toward zero. For example, Left going
        /// from 425 to 0 at time 0.5 gives 425 + (int)(-212.5) = 213.
        /// </summary>
        layoutArg tweenAnimi(layoutArg from, layoutArg to, float time)
        {
            //逐项插值
            return new layoutArg
            {
                spacing = 5,
                Left = from.Left + (int)((to.Left - from.Left) * time),
                Right = from.Right + (int)((to.Right - from.Right) * time),
                Low = from.Low + (int)((to.Low - from.Low) * time)
            };
        }

        /// <summary>
        /// 向所在的视图引发的交互性的改变
        /// </summary>
        /// <param name="value"></param>
        internal void SetPanelsInteraction(bool value)
        {
            // The scene view panel's interaction is not changed here.
            leftPanel.SetPanelInteraction(value);
            rightPanel.SetPanelInteraction(value);
            bottomPanel.SetPanelInteraction(value);
        }
    }
}
