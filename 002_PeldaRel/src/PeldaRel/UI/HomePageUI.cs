/*
 * Builds and loads the home page. Init creates the menu, assembles the layout tree in
 * InitialComponents, and queues named coroutine steps on a UIConstructionJob; BuildUI then hands
 * that job to UIMgr.Processing. The steps raise the frame rate, cover the page with a mask, set up
 * global UI, check every element, finish the title bar, maximize the window on first run, swap the
 * canvas raycaster and uncover the page. They end by restoring the frame rate and notifying the
 * program. Update, login, notice and system checks are queued only on the first Init in a process.
 */
using QualaDex;
using QualaDex.Menu;
using QualaDex.Serializable;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using UnityGUIFramework.Instance;
using PeldaRel.UI.Common;
using PeldaRel.UI.Home;
using PeldaRel.UI.EvravelEditor;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI
{

    /// <summary>
    /// 首页
    /// </summary>
    public class HomePageUI : UIPage
    {
        /// <summary>
        /// 载入流程
        /// </summary>
        UIConstructionJob constructionJob;

        /// <summary>
        /// 原本的应用帧数
        /// </summary>
        int appframeSet;

        #region UIs 
        #region 菜单部分

        /// <summary>
        /// 代表的UI菜单数据对象
        /// </summary>
        HomeMenu menu;
        Home.HomeMenuButtons homeMenu;


        UIMenu menuUI;

        #endregion


        #region 整体布局

        /// <summary>
        /// 主画布 
        /// </summary>
        UGUILayout mainWind;

        /// <summary>
        /// 标题栏
        /// </summary>
        UGUILayout titleContain;

        /// <summary>
        /// 主内容面板
        /// </summary>
        UGUILayout mainContainer;

        /// <summary>
        /// 菜单容器
        /// </summary>
        UGUILayout menuContainer;

        /// <summary>
        /// 标题标签
        /// </summary>
        UGUILayout titleLabel;

        /// <summary>
        /// 标题功能按钮容器
        /// </summary>
        UGUILayout titleFuncsContainer;

        /// <summary>
        /// 控制按钮容器
        /// </summary>
        UGUILayout controlBoxContainer;

        /// <summary>
        /// 侧边栏导航链接容器
        /// </summary>
        UGUILayout naviToggleContainer;

        /// <summary>
        /// 内容容器
        /// </summary>
        UGUILayout mainViewPagesContainer;

        #region 主内容切换画面
        /// <summary>
        /// 模板画面
        /// </summary>
        UGUILayout templatePage;

        /// <summary>
        /// 最近项目
        /// </summary>
        UGUILayout recentTemplates;

        /// <summary>
        /// 教程画面
        /// </summary>
        UGUILayout tutorialPage;

        #endregion

        /// <summary>
        /// 5， 用于处理射线检测问题
        /// </summary>
        Canvas canvas;


        #region 侧边栏导航链接

        HomeNaviToggle nav_ShowTutorial;
        HomeNaviToggle nav_ShowHome;
        HomeNaviToggle nav_ShowHistory;
        #endregion
        Common.SoftwareName softwareName;
        TitleFunction feedback;
        UserProfile userProfile;
        ResolutionDropdownButton resolutionDropdownButton;

        UGUILayout divideLine;
        UGUILayout divideLine1;
        #endregion

        #region 主页面
        /// <summary>
        /// 主页
        /// </summary>
        Home.Homepage homeView;

        /// <summary>
        /// 最近项目页面
        /// </summary>
        RecentProjectPage recentProjectPage;
        Home.HomepageHelpView helpView;

        #endregion

        #endregion

        #region 静态方法


        public static HomeMenu Menu { get; private set; }

        internal static UserProfile UserProfile
        {
            get;
            private set;
        }


        /// <summary>
        /// Set by onHomeLoaded and cleared by UnloadUI, so other code can read whether the home UI
        /// has finished loading.
        /// </summary>
        internal static bool IsCheckUIComplete { get; private set; }

        #endregion

        #region 流程
        /// <summary>
        /// check 各个组件加载完成情况
        /// </summary>
        /// <returns></returns>
        IEnumerator CheckUISystem()
        {
            //给App的初始化多一点时间
            yield return new WaitForSeconds(.25f);

            // The count is read once, when this step runs, and each element's CheckUI is yielded
            // in turn.
            int length = Elements.Count;
            for (int i = 0; i < length; i++)
            {
                EvravelDebug.Tips($"{i} / {length} processing");
                yield return Elements[i].CheckUI();
            }

            //默认展开主页
            onActiveHomeToggle(nav_ShowHome);

        }

        /// <summary>
        /// 首次启动主页时,将窗口最大化
        /// </summary>
        /// <returns></returns>
        IEnumerator MaxSizeWorkingAreaIfFirstRun()
        {
            yield return null;
            // The flag is static and public, so this block runs once per process unless other code
            // sets it again.
            if (isFristRunHomePage)
            {
                isFristRunHomePage = false;

                // Maximizing comes first, so the width read below is taken after it.
                AM3D.program.WmdMgr.MaxSize();

                //首次启动时隐藏关于页面
                GlobalCanvas.Singleton.aboutSoftwarePage.gameObject.SetActive(false);
                
                // A window wider than 2560 gets a UI scale of 1.5 before the saved setting is
                // applied.
                if(AM3D.program.WmdMgr.size.x > 2560)
                {
                    Global.Program.UIScale = 1.5f;
                    Global.Program.AdaptResolutionScale();
                }
                // The resolution and UI scale last chosen in the resolution drop-down come back.
                var setting = AM3D.program.Setting;
                // With a stored width of zero or less the call is skipped, and the scale chosen
                // above stays.
                if (setting.ResolutionWidth > 0)
                    Global.Program.UpdateResolution(setting.UIScale, new Vector2Int(setting.ResolutionWidth, setting.ResolutionHeight));
            }
        }

        /// <summary>
        /// 检查音频混音与磁盘剩余空间
        /// </summary>
        /// <returns></returns>
        IEnumerator RunSystemRunningTest()
        {
            // The audio mix test and the free-space check run one after the other, in this order.
            yield return AudioMixerTest.PeldaRelRunAudioMixTest();
            yield return AM3D.program.PeldaRelRunDriverFreeSpaceCheck();
        }


        #region 协程控制方法

        /// <summary>
        /// Queued after the element check, so titleContain and mainWind already have their elements
        /// when this runs.
        /// </summary>
        IEnumerator onHomeLoaded()
        {
            Image title = titleContain.Element.RawComponent<Image>();
            {
                //标题栏背景透明
                title.color = new Color(1f, 1f, 1f, 0);
                title.RawComponent<VmdWindowDragMove>();
            }

            //修正处理
            yield return null;

            {
                //这句话帮助适配正确缩放
                mainWind.Element.transform.EnsureTransformScale();
            }

            EvravelDebug.Log("感谢使用" + AM3D.program.App.ApplicationName_CH);

            // Marks the page as ready; UnloadUI clears it again.
            IsCheckUIComplete = true;

        }

        IEnumerator FixRaycastTarget()
        {
            // The cast holds because InitialComponents constructs mainWind as a UGUICanvas.
            canvas = ((UGUICanvas)mainWind).Canvas;
            GraphicRaycaster raycaster = canvas.RawComponent<GraphicRaycaster>();

            if (raycaster != null)
            {
                // DestroyImmediate removes the raycaster now rather than at the end of the frame,
                // so it is gone before the replacement is added to the same object.
                UnityEngine.Object.DestroyImmediate(raycaster);
            }
            canvas.RawComponent<GraphicRaycasterBugFixedByHm>();

            yield return null;
        }
        IEnumerator RunProgressFinished()
        {
            // Restores the rate that RunPresetProgram saved. Both are iterators, so the saved
            // value is read when the first step runs, not when Init queues it.
            Application.targetFrameRate = appframeSet;

            Program.SafeRun(
                () =>
                {
                    //通知Event事件，并发送一个消息给App显示主页
                    AM3D.program.HomePageLoaded();
                }, "安全运行的时候发生了错误");
            yield break;
        }

        IEnumerator RunPresetProgram()
        {
            //启动的时候，解除帧数限制
            appframeSet = Application.targetFrameRate;
            // Lifts the frame rate while the page is built; RunProgressFinished puts the saved
            // value back.
            Application.targetFrameRate = PeldaRelProgram.MaxFrameRate;
            yield break;
        }

        /// <summary>
        /// 在载入时候生成一个画板用于遮盖界面，以免出现库内存在的UI未被替换问题
        /// </summary>
        /// <returns></returns>
        IEnumerator ClearMaskBeforeUIIntantiateFinished()
        {
            GlobalCanvas.Singleton.uiLoadingMask.gameObject.SetActive(false);
            yield break;
        }
        /// <summary>
        /// Queued before the global UI and element checks, and its counterpart only after the
        /// raycaster fix, so the mask covers the page while its UI is being created.
        /// </summary>
        IEnumerator EnableMaskBeforeUIIntantiateFinished()
        {
            GlobalCanvas.Singleton.uiLoadingMask.gameObject.SetActive(true);
            yield break;
        }

        #endregion

        internal override void Init()
        {
            // The static Menu and the instance field refer to the same menu object.
            Menu = menu = HomeMenu.Create();

            #region 几个正在存在的菜单载入
            LoadEditorMenus();

            LoadTitleDesign();

            #endregion

            //部分UI组件初始化
            InitialComponents();

            //主体归纳逻辑初始化- 进度条
            constructionJob = new UIConstructionJob()
            {
                GroupName = "初始化主页界面"
            };

            // The steps built from this class's iterator methods do not run their bodies here;
            // they take effect only when the job enumerates them. For that reason
            // InitialComponents has to be called before the job is built.
            constructionJob.AddStep("前置准备", RunPresetProgram());

            //加载全局画布，第一个放置的组件是进度条，其它有提示框等，将转到Result界面去矫正
            constructionJob.AddStep("初始化全局画布", GlobalCanvas.CheckGlobalCanvas());

            constructionJob.AddStep("--->生成UI遮盖面板", EnableMaskBeforeUIIntantiateFinished());

            constructionJob.AddStep("初始化全局UI", GlobalCanvas.InitializedGlobalUIContent());

            constructionJob.AddStep("实例化UI", CheckUISystem());

            constructionJob.AddStep("完成UI加载", onHomeLoaded());

            constructionJob.AddStep("启动设置", MaxSizeWorkingAreaIfFirstRun());

            constructionJob.AddStep("修复射线检测", FixRaycastTarget());

            constructionJob.AddStep("<---清理UI遮挡板", ClearMaskBeforeUIIntantiateFinished());

            constructionJob.AddStep("启用主页管理工具", HomePageMgr.onUIInitFinished());
            constructionJob.AddStep("启用遮挡背景", GlobalCanvas.EnableGreyMasksCor());


            // The static flag is set when these steps are queued, not when they finish, so any
            // later Init in the same process skips all four checks.
            if (!isShowPresetloadingPages)
            {
                isShowPresetloadingPages = true;

                constructionJob.AddStep("检查软件更新", GlobalCanvas.CheckUpdatesAsync());

                constructionJob.AddStep("自动登录", GlobalCanvas.CheckAutoLoginAsync());

                constructionJob.AddStep("检查公告", GlobalCanvas.CheckNotificateAsync());

                constructionJob.AddStep("检查系统运行状态", RunSystemRunningTest());
            }


            // Queued last in every case, after the optional checks, so the frame rate is restored
            // and HomePageLoaded is called at the end of the job.
            constructionJob.AddStep("结束设置", RunProgressFinished());

            EvravelDebug.TODO("此处是为界面功能注册别要的设置.");

        }

        /// <summary>
        /// Requires Init to have run first, since constructionJob is only created there.
        /// </summary>
        internal override void BuildUI()
        {
            //抽离出来，相关进度条控制交给已经存在组件Winows
            UIMgr.Processing(constructionJob);

        }
        internal override void UnloadUI()
        {
            // Only the ready flag is reset here.
            IsCheckUIComplete = false;
        }
        #region 加载菜单

        void LoadEditorMenus()
        {
        }
        #endregion

        #region 标题重命名
        void LoadTitleDesign()
        {

        }

        #endregion

        public HomePageUI()
        {
        }

        /// <summary>
        /// Needs InitialComponents to have run first; before that, recentProjectPage is null.
        /// </summary>
        internal void AddRecentProject(RecentProjectData data)
        {
            recentProjectPage.AddRecentProject(data);
        }

        /// <summary>
        /// 初始化 布局
        /// </summary>
        void InitialComponents()
        {
            #region 常量值

            /// <summary>
            /// 间距大小
            /// </summary>
            int mainPadding = 10;

            // Margin around the page containers. Example: the page area's first padding is 30 +
            // 220 = 250, which leaves room for the navigation column, and its other three sides
            // get 30.
            int mainPreviewPadding = 30;

            /// <summary>
            /// 侧边栏导航链接的宽度
            /// </summary>
            int NavBlockWidth = 220;

            /// <summary>
            /// 标题高度
            /// </summary>
            int TitleHeight = 42;

            #endregion

            #region 配置数据获得
            // Supplies the two background colors used for the main view and the navigation column.
            ColorProfile colorProfile = AM3D.program.App.Setting.Get<ColorProfile>();
            #endregion

            //整块布局
            mainWind = new UGUICanvas();

            //标题/菜单布局
            titleContain = new UGUILayout("[title bar]", mainWind, UGUILayoutOptions.Height(TitleHeight));

            //分离开了侧边导航和主布局
            mainContainer = new UGUILayout("main view", mainWind,
                    UGUILayoutOptions.Padding(mainPadding, mainPadding, TitleHeight, mainPadding),
                    UGUILayoutOptions.Background(colorProfile["主窗体背景色1"], "main_view_background"));

            //右边主区域
            controlBoxContainer = new UGUILayout("control box",
                UGUILayoutOptions.Width(120, UGUILayoutOption.Align.RightCenter));

            titleLabel = new UGUILayout("title label"
                , UGUILayoutOptions.Padding(0));

            // A right-aligned horizontal row with 10 units between items. Its 120 padding matches
            // the width of the 120-wide control box.
            titleFuncsContainer = new UGUILayout("title method", UGUILayoutOptions.Padding(0, 120, 0, 0),
                UGUILayoutOptions.AutoLayoutHorizon(10, AutoLayoutAlign.RightCenter));


            menuContainer = new UGUILayout("menu"
                , UGUILayoutOptions.Padding(10, 0, 0, 0)
                , UGUILayoutOptions.AutoLayoutHorizon(15, AutoLayoutAlign.LeftCenter));

            //--　中间层菜单栏容器侧边上下层分布式容器-----下面+两个容器，中间一个主菜单页

            //边上菜单
            naviToggleContainer = new UGUILayout("[Navi]",
                UGUILayoutOptions.Width(NavBlockWidth),
                UGUILayoutOptions.Background(colorProfile["主窗体背景色2"], "navi_view_background"),
                UGUILayoutOptions.AutoLayoutVertical(space: 5, alignment: AutoLayoutAlign.TopCenter, 5));

            //--

            //中间主菜单页
            //主内容区域

            mainViewPagesContainer = new UGUILayout("[Main]",
                UGUILayoutOptions.Padding(mainPreviewPadding + NavBlockWidth, mainPreviewPadding, mainPreviewPadding, mainPreviewPadding)
                );
            // The three page containers share one parent and zero padding; the navigation handlers
            // switch which one is visible.
            templatePage = new UGUILayout("[Template]", UGUILayoutOptions.Padding(0));
            recentTemplates = new UGUILayout("[History]", UGUILayoutOptions.Padding(0));
            tutorialPage = new UGUILayout("[Tutorial]", UGUILayoutOptions.Padding(0));


            //装配主UIGUI组件
            AddElements(mainWind);

            //装配上层容器组件
            mainWind.AddElements(titleContain, mainContainer);
            titleContain.AddElements(controlBoxContainer, titleLabel, titleFuncsContainer, menuContainer);
            mainContainer.AddElements(naviToggleContainer, mainViewPagesContainer);

            mainViewPagesContainer.AddElements(templatePage, recentTemplates, tutorialPage);

            //装配菜单栏- 底层具体容器分配组件
            
            menuUI = new UIMenu(menu);
            homeMenu = new Home.HomeMenuButtons();

            divideLine = new UGUILayout("分隔线条",
                UGUILayoutOptions.Size(1, 14, UGUILayoutOption.Align.MiddleCenter),
                UGUILayoutOptions.Background(ResMgr.GenericColors["分隔线条"]),
                UGUILayoutOptions.AutoLayoutElement());

            #region 标题设计
            softwareName = new Common.SoftwareName("软件标志",
                UGUILayoutOptions.AutoLayoutElement());

            feedback = new TitleFunction("反馈", "homepage-feedback", "HomeTitleFeedback");

            divideLine1 = new UGUILayout("分隔线条",
                UGUILayoutOptions.Size(1, 14, UGUILayoutOption.Align.MiddleCenter),
                UGUILayoutOptions.Background(ResMgr.GenericColors["分隔线条"]),
                UGUILayoutOptions.AutoLayoutElement());

            // Also published through the static UserProfile property for other code.
            UserProfile = userProfile = new UserProfile("User Profile");
            resolutionDropdownButton = new Common.ResolutionDropdownButton("分辨率下拉按钮",UGUILayoutOptions.AutoLayoutElement());

            // Fills the left-aligned menu row, spaced 15 apart: the software name, a divider, the
            // menu built from the HomeMenu data, then the home menu buttons.
            menuContainer.AddElements(softwareName, divideLine, menuUI, homeMenu);

            //标题设计
            titleContain.AddElements(new TitleLabel());
            // These items sit in the right-aligned title row in this order.
            titleFuncsContainer.AddElements(feedback, resolutionDropdownButton, userProfile);

            //控制按钮
            controlBoxContainer.AddElements(new ControlBoxGroup());
            #endregion

            // Added before the toggles, so it comes first in the top-aligned navigation column.
            naviToggleContainer.AddElements(new HomeNavUserProfile());

            // All three toggles start switched off. The home page is shown because CheckUISystem
            // calls onActiveHomeToggle directly, not because of a toggle state.
            nav_ShowHome = new HomeNaviToggle("home", "主页", onActiveHomeToggle, false);
            nav_ShowHistory = new HomeNaviToggle("history", "最近项目", onActiveHistoryToggle, false);
            nav_ShowTutorial = new HomeNaviToggle("tutorial", "帮助教程", onActiveTutorialToggle, false);

            naviToggleContainer.AddElements(nav_ShowHome, nav_ShowHistory, nav_ShowTutorial);


            //主要功能组件

            homeView = new PeldaRel.UI.Home.Homepage("主页",UGUILayoutOptions.Padding(0));

            recentProjectPage = new RecentProjectPage("最近工程页面",UGUILayoutOptions.Padding(0));

            // The tutorial container gets no content; its toggle opens a web page instead.
            templatePage.AddElements(homeView);
            recentTemplates.AddElements(recentProjectPage);
        }

        public static bool isFristRunHomePage = true;
        /// <summary>
        /// Guards the one-time checks queued in Init.
        /// </summary>
        static bool isShowPresetloadingPages = false;
        /// <summary>
        /// Ignores its argument; shows the home page container and hides the other two.
        /// </summary>
        void onActiveHomeToggle(HomeNaviToggle actived)
        {
            templatePage.SetVisible(true);
            recentTemplates.SetVisible(false);
            tutorialPage.SetVisible(false);
        }

        /// <summary>
        /// Shows the recent projects container and hides the other two.
        /// </summary>
        void onActiveHistoryToggle(HomeNaviToggle obj)
        {
            templatePage.SetVisible(false);
            recentTemplates.SetVisible(true);
            tutorialPage.SetVisible(false);
        }

        /// <summary>
        /// Opens a fixed link in the system browser and leaves the visible page unchanged.
        /// </summary>
        void onActiveTutorialToggle(HomeNaviToggle obj)
        {
            Application.OpenURL("https://docs.example/kb/topic-1.html");
        }

        #endregion
    }
}
