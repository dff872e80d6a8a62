/*
 * Lays out the home page: title bar, project buttons bar, template title and a searchable template
 * list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel.UI.Common;
using Label = PeldaRel.UI.Common.Label;

namespace PeldaRel.UI.Home
{
    class Homepage : UGUILayout
    {
        SearchBox searchBox;

        TemplateScrollView templateScrollView;

        public Homepage(string name, params UGUILayoutOption[] options) : base(name, options)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Offsets stack the bars at 5, then 5 + 36 + 20 = 61, then 181. The list padding of 237
        /// sits 20 below the second title bar.
        /// </summary>
        public void InitializeComponent()
        {
            const int defaultTitleBarHeight = 36;
            const int verticalGapBetweenTitleBar = 100;
            const int distanceFromTop = 5;
            const int distanceFromLeft = 20;

            UGUILayout titleBar1 = new UGUILayout("TitleBar1",
                UGUILayoutOptions.Height(defaultTitleBarHeight, distanceFromTop),
                UGUILayoutOptions.AutoLayoutHorizon(5, AutoLayoutAlign.Middle));

            UGUILayout editBar = new UGUILayout("EditBar",
                UGUILayoutOptions.Height(100, distanceFromTop + defaultTitleBarHeight + distanceFromLeft),
                UGUILayoutOptions.AutoLayoutHorizon(25, AutoLayoutAlign.Middle));

            UGUILayout titleBar2 = new UGUILayout("TitleBar2",
                UGUILayoutOptions.Height(defaultTitleBarHeight, distanceFromTop + defaultTitleBarHeight + distanceFromLeft * 2 + verticalGapBetweenTitleBar),
                UGUILayoutOptions.AutoLayoutHorizon(5, AutoLayoutAlign.Middle));

            templateScrollView = new TemplateScrollView("Template Scroll View",
                UGUILayoutOptions.Background(Color.clear),
                UGUILayoutOptions.Padding(0, 0, distanceFromTop + defaultTitleBarHeight * 2 + distanceFromLeft * 3 + verticalGapBetweenTitleBar, 0));

            Label titleBar1Label = new Label("主页", "TitleTextStyle",
                new Vector2(48f, 35f));

            Label titleBar2Label = new Label("从模板新建", "TitleTextStyle",
                new Vector2(120f, 35f));

            searchBox = new SearchBox("Search Box", UGUILayoutOptions.Size(336, 36, UGUILayoutOption.Align.MiddleRight))
            {
                OnEndEdit = SearchTemplate
            };

            LoadHomepageProjectButton loadNewProjectButton = new LoadHomepageProjectButton("NewProject", "新建空白项目",
                "可以随意搭建属于自己的场景", "Homepage-New", "Homepage-New1", "NewBlankProject");

            LoadHomepageProjectButton loadEditProjectButton = new LoadHomepageProjectButton("EditProject", "继续编辑",
                "可以继续完善或修改上次项目", "Homepage-Continue", "", "ContinueEditProject");

            LoadHomepageProjectButton loadOpenProjectButton = new LoadHomepageProjectButton("OpenProject", "打开项目",
                "打开保存在本地电脑的文件", "Homepage-Open", "", "BrowserAndOpenProject");


            AddElements(titleBar1, editBar, titleBar2, templateScrollView);

            titleBar1.AddElements(titleBar1Label, searchBox);

            editBar.AddElements(loadNewProjectButton, loadEditProjectButton, loadOpenProjectButton);

            titleBar2.AddElements(titleBar2Label);
        }

        internal void SearchTemplate(string keyword)
        {
            templateScrollView.SearchTemplate(keyword);
        }
    }
}
