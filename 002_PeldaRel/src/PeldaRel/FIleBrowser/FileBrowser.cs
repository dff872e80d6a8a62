/*
 * Builds a modal file dialog with a navigation column, title, search and path row, content area
 * and status bar, and runs it in open-file, save-file or select-folder mode. Each public entry
 * method stores the mode, title, default name, extension filter and callback, then OpenFileBrowser
 * shows the grey backdrop, sets up the status bar for that mode and opens a folder. OpenFolder is
 * the central step: it records the path and redraws the breadcrumb list, the search history and
 * the file list. Child controls call back through GlobalCanvas.Singleton.fileBrowser, so
 * selection, search, sort and view changes pass through the forwarding methods here.
 */
using UnityGUIFramework.Core;
using UnityGUIFramework;
using UnityGUIFramework.Essential;
using QualaDex;
using QualaDex.Serializable;
using System.Collections;
using System.Collections.Generic;
using TriLibCore;
using TriLibCore.SFB;
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.UI;
using PeldaRel.UI.Common;
using Icon = PeldaRel.UI.Common.Icon;
using Label = UnityGUIFramework.Essential.Label;
using Button = UnityGUIFramework.Essential.Button;

namespace PeldaRel.FIleBrowser
{
    class FileBrowser : UGUILayout
    {
        /// <summary>
        /// Read by StatusBar to decide how selecting and opening behave, and by OpenFolder to
        /// choose a folder-only listing. Each public entry method sets it before OpenFileBrowser
        /// runs.
        /// </summary>
        public FileBrowserMode FileBrowserMode;

        internal NavigationToggle desktopToggle;
        internal NavigationToggle fileToggle;
        internal NavigationToggle downloadToggle;
        internal SearchBar searchBarControl;
        internal SortBar sortBar;
        internal FilePathList filePathList;
        internal FileProfileList fileProfileList;
        internal StatusBar statusBarControl;

        UGUILayout navigationBar;
        UGUILayout titleBar;
        UGUILayout searchBar;
        UGUILayout contentBar;
        UGUILayout statusBar;
        UGUILayout fileProfileScrollView;
        ColorProfile colorProfile;

        StorageInfoProvider provider;
        Label title;
        Label noFile;
        Button close;
        string defaultFileName;
        /// <summary>
        /// Every OpenFolder call with a non-empty path sets this, and nothing clears it. Once a
        /// folder has been opened, later openings resume there and ignore the path passed in.
        /// </summary>
        string lastBrowsingPath;
        ExtensionFilter[] extensions;
        OnFileBrowserConfirmFile callback;

        public FileBrowser(string name, params UGUILayoutOption[] options)
         : base(name, options)
        {
            // Loaded before the regions are built because each region's background colour is
            // looked up by key in this profile.
            colorProfile = ResMgr.Load<ColorProfile>("Settings/FileBrowserColors");

            navigationBar = new UGUILayout("导航栏",
                /*                */  UGUILayoutOptions.Width(180),                        //固定宽度
                /*                */  UGUILayoutOptions.Background(colorProfile["导航栏背景颜色"], "BackGround_Rect_6"),
                /*                */  UGUILayoutOptions.AutoLayoutVertical(10, AutoLayoutAlign.Top, 65));//设置自动布局

            titleBar = new UGUILayout("标题栏",
                /*                */  UGUILayoutOptions.Padding(180, 0, 0, 668),           //左边距180，上边距0，下边距668
                /*                */  UGUILayoutOptions.Background(colorProfile["浏览器背景颜色"], ""),
                /*                */  UGUILayoutOptions.AutoLayoutHorizon(5f, AutoLayoutAlign.Right, 0, 20));

            searchBar = new UGUILayout("搜索栏",
                /*                */  UGUILayoutOptions.Padding(180, 0, 54, 634));

            contentBar = new UGUILayout("内容栏",
                /*                */  UGUILayoutOptions.Padding(180, 0, 111, 125),         //左边距180，上边距111，下边距125
                /*                */  UGUILayoutOptions.Background(colorProfile["浏览器背景颜色"], ""),
                /*                */  UGUILayoutOptions.AutoLayoutVertical(20, AutoLayoutAlign.Top));//设置自动布局

            statusBar = new UGUILayout("状态栏",
                /*                */  UGUILayoutOptions.Padding(180, 0, 620, 0),           //左边距180，上边距620，右边距0，下边距0
                /*                */  UGUILayoutOptions.Background(colorProfile["浏览器背景颜色"], ""));

            AddElements(navigationBar, titleBar, searchBar, contentBar, statusBar);
            InitializeComponent();
        }

        /// <summary>
        /// The StorageInfoProvider is stored both here and on GlobalCanvas.Singleton. The desktop,
        /// documents and downloads toggles come first, then a divider, then one toggle per logical
        /// drive. Each drive label uses the first character of the drive string, so "D:\" gives a
        /// label ending in "(D)". Every toggle passes its folder to OpenFolder. The close button
        /// keeps its default colours unless the close-button colour profile loads. The empty-folder
        /// label is added as a child of the file list so that FileProfileList can find it by name.
        /// </summary>
        void InitializeComponent()
        {
            GlobalCanvas.Singleton.provider =
                provider = new StorageInfoProvider();
            string desktopFolder = provider.desktop;//默认浏览文件夹
            string documentsFolder = provider.documents;
            string downloadsFolder = provider.downloads;
            string[] diskArray = provider.drivers;

            title = new Label("打开文件", 15, FontStyle.Normal, 1, false, TextAnchor.MiddleCenter, HorizontalWrapMode.Overflow, VerticalWrapMode.Truncate, null, false, true,
            /*                  */  UGUILayoutOptions.Size(140, 13, UGUILayoutOption.Align.Center, 30, -30));

            desktopToggle = new NavigationToggle("桌面", "FileBrowser_Desktop", "桌面", OpenFolder, desktopFolder);
            fileToggle = new NavigationToggle("文档", "FileBrowser_File", "文档", OpenFolder, documentsFolder);
            downloadToggle = new NavigationToggle("下载", "FileBrowser_Download", "下载", OpenFolder, downloadsFolder);
            Icon iCut = new Icon("分割线", "BackGround_Rect_2", new Color(0.17f, 0.17f, 0.18f), new Vector2(140, 1f));

            navigationBar.AddElements(title, desktopToggle, fileToggle, downloadToggle, iCut);

            for (int i = 0; i < diskArray.Length; i++)
            {
                NavigationToggle diskToggle = new NavigationToggle($"本地磁盘({diskArray[i][0]})", "FileBrowser_Disk", $"本地磁盘({diskArray[i][0]})", OpenFolder, diskArray[i]);
                navigationBar.AddElements(diskToggle);
            }

            close = new Button("", ResMgr.Load<Sprite>("FileBrowser_Close"), CloseFileBrowser, Vector2.zero, false,
                /*             */UGUILayoutOptions.Size(12, 12, UGUILayoutOption.Align.Right, -20, 0));

            close.Transition = ButtonColorBlock.Transparent;
            ColorProfile closeButtonColor = ResMgr.Load<ColorProfile>("Settings/FileBrowserCloseButtonColors");
            if (closeButtonColor != null)
            {
                close.Foreground = new ButtonColorBlock()
                {
                    Normal = closeButtonColor["Normal"],
                    Hovered = closeButtonColor["Highlighted"],
                    Actived = closeButtonColor["Selected"],
                    Deactived = closeButtonColor["Disabled"]
                };
            }

            titleBar.AddElements(close);

            searchBarControl = new SearchBar();
            filePathList = new FilePathList("文件路径列表", searchBarControl,
            /*               */UGUILayoutOptions.AutoLayoutHorizon(0, AutoLayoutAlign.Bottom));

            searchBar.AddElements(searchBarControl, filePathList);

            sortBar = new SortBar();

            fileProfileScrollView = new UGUILayout("文件概览滚动视图",
            /*                  */UGUILayoutOptions.Padding(10, 10, 33, 0),           //左边距10,右边距10,上边距33
            /*                  */UGUILayoutOptions.MaskGraphic());

            fileProfileList = new FileProfileList("文件概览列表",
            /*                  */UGUILayoutOptions.Padding(0),                       //无边距
            /*                  */UGUILayoutOptions.Background(colorProfile["浏览器背景颜色"], ""),
            /*                  */  UGUILayoutOptions.AutoLayoutVertical(0, AutoLayoutAlign.Top));

            noFile = new Label("此文件夹为空", 13, FontStyle.Normal, 1f, false,
                       TextAnchor.MiddleCenter, HorizontalWrapMode.Overflow, VerticalWrapMode.Truncate, null, false, true
                       );

            contentBar.AddElements(sortBar, fileProfileScrollView);
            fileProfileScrollView.AddElements(fileProfileList);
            fileProfileList.AddElements(noFile);

            statusBarControl = new StatusBar();
            statusBar.AddElements(statusBarControl);
        }

        protected override IEnumerator checkMe()
        {
            yield return null;  //采用这个方法可以让uil先生成子级

            if (Element == null)
            {
                Element = CreateBlankInstance<FileBrowserUI>();
                UpdateGUIOptions();

            }

            // Starts hidden; OpenFileBrowser is what shows it.
            SetVisible(false);
        }

        protected override IEnumerator AfterCheckUI()
        {
            yield return null;

            UGUITextPreset ugap = AM3D.program.App.Setting.Get<UGUITextPreset>("FileBrowserTitleStyle");
            if (ugap != null)
            {
                ugap.ApplyTo(title.Text);
            }

            // Set after the preset so that vertical overflow stays enabled whatever the preset
            // applies.
            title.Text.verticalOverflow = VerticalWrapMode.Overflow;
        }

        /// <summary>
        /// Starts the dialog in open-file mode. The internal one-argument OpenFile further down is
        /// a separate overload for an entry that is opened from the list. Clearing defaultFileName
        /// stops a name from an earlier save dialog carrying over.
        /// </summary>
        public void OpenFile(string path, ExtensionFilter[] extensions, string title, OnFileBrowserConfirmFile callback)
        {
            this.FileBrowserMode = FileBrowserMode.OpenFile;
            this.title.Text.text = title;
            this.defaultFileName = "";
            this.extensions = extensions;
            this.callback = callback;

            OpenFileBrowser(path);
        }

        /// <summary>
        /// 打开文件保存浏览器
        /// </summary>
        /// <param name="title">浏览器标题</param>
        /// <param name="path">打开路径</param>
        /// <param name="defaultFileName">默认文件名</param>
        /// <param name="extensions">格式筛选器（格式无法打开时无法保存）</param>
        /// <param name="callback">确认回调</param>
        public void SaveFile(string title, string path, string defaultFileName, ExtensionFilter[] extensions, OnFileBrowserConfirmFile callback)
        {
            this.FileBrowserMode = FileBrowserMode.SaveFile;
            this.title.Text.text = title;
            this.defaultFileName = defaultFileName;
            this.extensions = extensions;
            this.callback = callback;
            OpenFileBrowser(path);
        }

        public void SelectFolder(string title, string path, OnFileBrowserConfirmFile callback)
        {
            this.FileBrowserMode = FileBrowserMode.SelectFolder;
            this.title.Text.text = title;
            this.defaultFileName = "";
            this.extensions = null;
            this.callback = callback;
            OpenFileBrowser(path);
        }

        /// <summary>
        /// Needs the mode, extensions and callback already stored, and Element already created by
        /// checkMe. The status bar is initialised before OpenFolder because the file listing reads
        /// the extension filter back from the status bar.
        /// </summary>
        public void OpenFileBrowser(string path)
        {
            GlobalCanvas.SetGreyBackgroundActive(true);
            Element.gameObject.SetActive(true);

            if (FileBrowserMode == FileBrowserMode.SelectFolder)
            {
                statusBarControl.statusBarUI.Initialize(callback);
            }
            else if (FileBrowserMode == FileBrowserMode.OpenFile)
            {
                statusBarControl.statusBarUI.Initialize(extensions, callback);
            }
            else if (FileBrowserMode == FileBrowserMode.SaveFile)
            {
                statusBarControl.statusBarUI.Initialize(defaultFileName, extensions, callback);
            }

            // Only the first opening uses path and highlights the desktop toggle. After that, the
            // last browsed folder is used.
            if (string.IsNullOrWhiteSpace(lastBrowsingPath))
            {
                OpenFolder(path);
                desktopToggle.toggleUI.ChangeToggleStatus(true);
            }
            else
            {
                OpenFolder(lastBrowsingPath);
            }
        }

        /// <summary>
        /// lastBrowsingPath is kept, so the next opening returns to the same folder.
        /// </summary>
        public void CloseFileBrowser()
        {
            Element.gameObject.SetActive(false);

            searchBarControl.ClearSearchBar();
            statusBarControl.statusBarUI.fileNameInputField.text = "";
            statusBarControl.statusBarUI.selectedFolderPath = "";
        }

        /// <summary>
        /// A null or empty path is ignored and changes nothing. The selected folder is cleared so
        /// that a folder picked in the previous listing is not confirmed by mistake.
        /// </summary>
        internal void OpenFolder(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                lastBrowsingPath = path;
                filePathList.DrawList(path);
                searchBarControl.searchBarUI.RecordPath(path);
                statusBarControl.statusBarUI.selectedFolderPath = "";

                if (FileBrowserMode == FileBrowserMode.SelectFolder)
                {
                    // In folder mode the opened folder itself is the default choice, shown in the
                    // name field.
                    statusBarControl.statusBarUI.SetFileNameInputField(path);
                    fileProfileList.DrawList(path);
                }
                else
                {
                    fileProfileList.DrawList(path, statusBarControl.statusBarUI.GetExtension());
                }
            }
        }

        internal void SelectFile(string path)
        {
            statusBarControl.SelectFile(path);
        }

        internal void OpenFile(string path)
        {
            statusBarControl.OpenFile(path);
        }

        internal void SetPathListActive(bool value)
        {
            filePathList.SetVisible(value);
        }

        /// <summary>
        /// Sorting redraws the full folder listing, which would drop the search filter, so the sort
        /// bar is disabled while search results are shown.
        /// </summary>
        internal void SearchFile(string key)
        {
            sortBar.SetInteractable(false);
            fileProfileList.SearchFile(key);
        }

        internal List<string> GetExtensions()
        {
            return statusBarControl.GetExtensions();
        }

        /// <summary>
        /// DrawList resets the sort bar through FileProfileList.ResetList. The current status is
        /// therefore saved first, written back afterwards, and the list re-sorted so the user's
        /// order survives the refresh.
        /// </summary>
        internal void RefreshFileList(string path)
        {
            SortStatus ss = sortBar.CurSortStatus;
            fileProfileList.DrawList(path, GetExtensions());
            sortBar.CurSortStatus = ss;
            sortBar.RefreshUI();
            SortFileList(ss);
        }

        internal void SortFileList(SortStatus sortStatus)
        {
            fileProfileList.SortFileList(sortStatus);
        }

        internal void ResetSearchBar()
        {
            searchBarControl.ClearSearchBar();
        }

        internal void ResetSortBar()
        {
            sortBar.InitializeUI();
        }

        internal void SetViewingMethod(FileViewingMethod viewingMethod)
        {
            fileProfileList.SetViewingMethod(viewingMethod);
        }
    }
}
