/*
 * Builds the recent projects page: a title bar with a label, divider, clear-all button and search
 * box over a scroll view. Clearing and searching are wired to the scroll view.
 */
using CalraRio;
using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel.UI.Common;
using Label = UnityGUIFramework.Essential.Label;

namespace PeldaRel.UI.Home
{
    class RecentProjectPage : UGUILayout
    {
        UGUILayout titleBar;

        Label title;

        ClearAllButton clearAll;

        SearchBox searchBox;

        RecentProjectScrollView scrollView;

        public RecentProjectPage(string name, params UGUILayoutOption[] options) : base(name, options)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Exposed so that ClearAllButton can ask the scroll view whether the list is empty.
        /// </summary>
        internal RecentProjectScrollView ScrollView { get { return scrollView; } }

        private void InitializeComponent()
        {
            titleBar = new UGUILayout("Title Bar", UGUILayoutOptions.Height(36, 0), UGUILayoutOptions.AutoLayoutHorizon(15f, AutoLayoutAlign.Middle));
            title = new Label("最近工程", 24, FontStyle.Normal, 1f, false, TextAnchor.MiddleCenter,
                HorizontalWrapMode.Overflow, VerticalWrapMode.Truncate, null, false, true,
                UGUILayoutOptions.Size(96, 35, UGUILayoutOption.Align.MiddleLeft), UGUILayoutOptions.AutoLayoutElement());
            UGUILayout devideLine = new UGUILayout("Divide Line", UGUILayoutOptions.Size(1, 22, UGUILayoutOption.Align.MiddleCenter),
                UGUILayoutOptions.Background(ResMgr.GenericColors["分隔线条"]),
                UGUILayoutOptions.AutoLayoutElement());
            clearAll = new ClearAllButton("Clear All", UGUILayoutOptions.AutoLayoutElement());
            searchBox = new SearchBox("Search Box", UGUILayoutOptions.Size(336, 36, UGUILayoutOption.Align.MiddleRight));
            scrollView = new RecentProjectScrollView("Recent Project Scroll View");

            clearAll.OnClearAll = scrollView.ClearAll;
            searchBox.OnEndEdit = scrollView.SearchRecentProject;


            AddElements(titleBar, scrollView);
            titleBar.AddElements(title, devideLine, clearAll, searchBox);


        }

        #region API

        internal void AddRecentProject(RecentProjectData data)
        {
            scrollView.AddRecentProject(data);
        }

        #endregion
    }
}
