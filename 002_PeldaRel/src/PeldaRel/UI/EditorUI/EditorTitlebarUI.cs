/*
 * Builds the editor's title bar from four regions, all assembled in the constructor. The first is
 * a left-to-right menu bar with the software name, home and save buttons around the editor menu.
 * The others are a right-aligned control box group, a project name label, and a right-side group
 * holding a divider, the resolution dropdown and the user profile. The bar registers itself as
 * Editor.TitleUI before its children are created. One frame after the UI check, it adjusts the
 * first child transform of the home and save buttons. The two buttons forward their clicks to the
 * editor's go-home and save actions.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq.Expressions;
using UnityGUIFramework.Animation;
using UnityGUIFramework.Core;
using static UnityGUIFramework.Core.UGUILayoutOptions;
using UnityGUIFramework.Essential;
using PeldaRel.UI.Common;
using static PeldaRelEditor;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

namespace PeldaRel.UI.EditorUI
{
    class EditorTitlebarUI : UGUILayout
    {
        private ResolutionDropdownButton resolutionDropdownButton;
        private UserProfile userProfile;

        private ProjectName projectName;
        private Button backhome;
        private Button savescene;

        public EditorTitlebarUI(string name, params UGUILayoutOption[] opts) : base(name, opts)
        {
            // 顶部菜单区
            var MainEditorMenuBar =
                new UGUILayout("menu", Padding(10, 120, 0, 0),
                    AutoLayoutHorizon(15f));
            // The menu bar is filled here, while the constructor runs, and is only added to this
            // layout at the end of the constructor.
            InitMainEditorMenuBar(MainEditorMenuBar);
            // 右侧DropdownButton组
            var controlBoxGroup = new UGUILayout("control box",
                Width(120, UGUILayoutOption.Align.right)
            );
            controlBoxGroup.AddElements(new ControlBoxGroup());
            
            // 标题区获取工程名
            var titleLabelPanel = new UGUILayout("title label", Padding(0));
            projectName = new ProjectName();
            titleLabelPanel.AddElements(projectName);

            // 用户概要区
            var menuBarRight =
                new UGUILayout("title method", Padding(0, 120, 0, 0),
                    AutoLayoutHorizon(15f, AutoLayoutAlign.right));
            var divLine = new UGUILayout("分隔线条", Size(1, 14),
                Background(ResMgr.GenericColors["分隔线条"]), AutoLayoutElement()); // 分隔线条
            resolutionDropdownButton = new ResolutionDropdownButton("分辨率下拉菜单按钮");
            userProfile = new UserProfile("用户概览");
            menuBarRight.AddElements(divLine, resolutionDropdownButton, userProfile);
            // 组装UI
            AddElements(controlBoxGroup, titleLabelPanel, menuBarRight, MainEditorMenuBar);
        }

        internal UserProfile UserProfile => userProfile;

        //内部的主界面菜单, 从左到右布局
        private void InitMainEditorMenuBar(UGUILayout container)
        {
            // 软件LOGO按钮
            var softName = new SoftwareName("软件名", AutoLayoutElement());
            // 主页按钮
            backhome = new Button("主页", ResMgr.Load<Sprite>("backhome_button_icon"), tryLoadHomePage, default(Vector2), false, AutoLayoutElement());
            // 保存按钮
            savescene = new Button("保存", ResMgr.Load<Sprite>("save_button_icon"), trySaveProject, default(Vector2), false, AutoLayoutElement());
            // Chained assignment gives both buttons the same transparent colour transition and
            // dark foreground.
            backhome.Transition = savescene.Transition = ButtonColorBlock.Transparent;
            backhome.Foreground = savescene.Foreground = ResMgr.GenericButtonDark;

            // 分隔区域
            var div_line0 = new UGUILayout("分组线", Size(1, 14), AutoLayoutElement(), Background(ResMgr.GenericColors["分隔线条"]));
            var div_line1 = new UGUILayout("分组线", Size(1, 14), AutoLayoutElement(), Background(ResMgr.GenericColors["分隔线条"]));
            
            // The two divider lines separate the home button, the editor menu and the save button
            // in that left-to-right order.
            container.AddElements(softName, backhome, div_line0, new EditorMenuItem(), div_line1, savescene);
        }

        protected override IEnumerator CreateElements()
        {
            // Unlike the navigation bar, this registers before the base coroutine runs, so
            // Editor.TitleUI is set while the children are still being created.
            Editor.TitleUI = this;
            yield return base.CreateElements();
        }

        protected override IEnumerator AfterCheckUI()
        {
            yield return null;
            // GetComponentsInChildren returns the button's own RectTransform first, so index 1 is
            // the first child below it. Each button needs at least one child RectTransform, or the
            // indexing below throws.
            var offsetObj = backhome.Rect.GetComponentsInChildren<RectTransform>();
            var offsetObj2 = savescene.Rect.GetComponentsInChildren<RectTransform>();
            var disableCompo = offsetObj[1];
            var enableCompo = offsetObj2[1];
            Vector2 newPivot = new Vector2(0, 0.5f);
            // Both first children get a left-middle pivot of (0, 0.5). Their bottom offset is then
            // set to 0 while the left offset is kept.
            enableCompo.pivot = disableCompo.pivot = newPivot;
            offsetObj[1].offsetMin = new Vector2(offsetObj[1].offsetMin.x, 0);
            offsetObj2[1].offsetMin = new Vector2(offsetObj2[1].offsetMin.x, 0);
        }

        /// <summary>
        /// 保存此工程, 涉及到保存操作, 被点击的概率需要降低
        /// 保存操作不是频繁的操作, 需要做一些遮挡类型的操作.
        /// </summary>
        private void trySaveProject()
        {
            // Saving is delegated to Editor.SaveAndLoad.Save, and this method adds no confirmation
            // step.
            Editor.SaveAndLoad.Save();
        }

        /// <summary>
        /// 跳转到引导页
        /// </summary>
        private void tryLoadHomePage()
        {
            // Navigation is delegated entirely to Editor.TryGoHome.
            Editor.TryGoHome();
        }
    }
}
