/*
 * Drives the file browser's top bar: back and forward history, the recent-folders dropdown, moving
 * up a level, typing a path, path search history, refresh, file search and new folder. Update
 * polls each frame for focus and the Return key in the path and search fields. Browsing history
 * lives in two parallel lists, full paths and last-segment names, with the newest at index 0. The
 * dropdown's selected index is the current history position, and isNewPath tells RecordPath
 * whether a visit is added or is a move within history.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using UnityGUIFramework.Core;
using PeldaRel.UI;

namespace PeldaRel.FIleBrowser
{
    [Alias(prefabName = "FileBrowser/SearchBar")]
    internal class SearchBarUI : UIElement
    {
        FileBrowser fileBrowser;
        [SerializeField] private Button returnBtn;
        [SerializeField] private Button forwardBtn;
        [SerializeField] Button moveUpBtn;
        [SerializeField] private Image returnIcon;
        [SerializeField] private Image forwardIcon;
        [SerializeField] private Dropdown recentBrowserPaths;
        [SerializeField] private Dropdown pathSearchHistory;
        [SerializeField] private GameObject pathList;
        [SerializeField] private Button refreshBtn;
        [SerializeField] private Button searchBtn;
        [SerializeField] private Button newFolderBtn;
        [SerializeField] private InputField pathInputField;
        [SerializeField] private InputField searchInputField;
        internal RectTransform PathBox { get => pathBox; }
        [SerializeField] private RectTransform pathBox;
        internal RectTransform SearchHistoryTemplate { get => searchHistoryTemplate; }
        [SerializeField] RectTransform searchHistoryTemplate;

        // 路由历史相关
        internal List<string> recentBrowsingPaths = new List<string>();
        /// <summary>
        /// Folder names shown as the dropdown options, kept index-aligned with recentBrowsingPaths.
        /// </summary>
        private List<string> recentBrowsingFolders = new List<string>();
        internal SearchBar searchBar;
        internal string curFolderPath;
        /// <summary>
        /// Current history position; 0 is the newest entry.
        /// </summary>
        private int index;

        // 路径筛选相关
        private List<string> pathSearchHistories = new List<string>();
        private int maxCount = 25;
        /// <summary>
        /// Cleared by history navigation so the next RecordPath call only updates curFolderPath;
        /// RecordPath then sets it back.
        /// </summary>
        private bool isNewPath = true;

        // 输入框聚焦监听
        private bool isFocused;
        /// <summary>
        /// Holds the path field's focus as of the previous frame, since it is updated at the end of
        /// MonitoringClickPathField.
        /// </summary>
        private bool isFocusedPathField;
        /// <summary>
        /// True while the path field shows editable text instead of the breadcrumb list.
        /// </summary>
        private bool isEditing;

        protected override void Start()
        {
            fileBrowser = GlobalCanvas.Singleton.fileBrowser;
            returnBtn.onClick.AddListener(Return);
            forwardBtn.onClick.AddListener(Forward);
            recentBrowserPaths.onValueChanged.AddListener(GoToRecentBrowsingPath);
            moveUpBtn.onClick.AddListener(MoveUp);
            pathInputField.onEndEdit.AddListener(OnEndPathEdit);
            pathSearchHistory.onValueChanged.AddListener(BrowsingPathSearchHistory);
            refreshBtn.onClick.AddListener(Refresh);
            newFolderBtn.onClick.AddListener(NewFolder);
        }

        private void Update()
        {
            MonitoringClickPathField();
            MonitoringSearchFile();
        }

        // 监听搜索文件
        private void MonitoringSearchFile()
        {
            // Focus is read one frame behind, so Return is checked against whether the search
            // field was focused on the previous frame.
            if (Input.GetKeyDown(KeyCode.Return) && isFocused)
            {
                Search(searchInputField.text);
                isFocused = false;
            }
            else
            {
                isFocused = searchInputField.isFocused;
            }
        }

        // 监听点击路径搜索框
        private void MonitoringClickPathField()
        {
            // 激活路径文本框
            if (isFocusedPathField && !isEditing)
            {
                // On the first focused frame the breadcrumb list is hidden and the current path is
                // placed in the field fully selected. This happens once per edit because isEditing
                // is then set.
                isEditing = true;
                fileBrowser.SetPathListActive(false);
                pathInputField.text = curFolderPath;
                pathInputField.caretPosition = pathInputField.text.Length;
                pathInputField.selectionAnchorPosition = 0;
                pathInputField.selectionFocusPosition = pathInputField.text.Length;
            }
            // 未激活路径文本框
            else if (!isFocusedPathField && !isEditing)
            {
                // While the field is neither focused nor being edited, this runs every frame and
                // keeps the breadcrumbs shown and the field empty.
                fileBrowser.SetPathListActive(true);
                pathInputField.text = "";
            }
            // 输入路径并回车搜索
            else if (isFocusedPathField && Input.GetKeyDown(KeyCode.Return))
            {
                // Return while editing submits the typed path; isEditing stays set if the folder
                // does not exist.
                OnSeachPath(pathInputField.text);
            }
            isFocusedPathField = pathInputField.isFocused;
        }

        // 记录浏览路径
        internal void RecordPath(string path)
        {
            // curFolderPath is always updated, but the history only grows when isNewPath is set.
            curFolderPath = path;
            if (isNewPath)
            {
                // pathNode is the last non-empty segment, so "C:/Users/" records "Users". If no
                // segment is non-empty it stays null.
                string[] temp = path.Split('\\', '/');
                string pathNode = null;
                for (int i = temp.Length - 1; i >= 0; i--)
                {
                    if (!string.IsNullOrEmpty(temp[i]))
                    {
                        pathNode = temp[i];
                        break;
                    }
                }
                // History holds at most 10 entries. At 10, the oldest (last) entry is dropped
                // before the new one goes to index 0.
                if (recentBrowsingPaths.Count < 10)
                {
                    recentBrowsingPaths.Insert(0, path);
                    recentBrowsingFolders.Insert(0, pathNode);
                }
                else
                {
                    recentBrowsingPaths.RemoveAt(recentBrowsingPaths.Count - 1);
                    recentBrowsingPaths.Insert(0, path);
                    recentBrowsingFolders.RemoveAt(recentBrowsingFolders.Count - 1);
                    recentBrowsingFolders.Insert(0, pathNode);
                }
                recentBrowserPaths.ClearOptions();
                recentBrowserPaths.AddOptions(recentBrowsingFolders);
                SetStatus();
                recentBrowserPaths.value = 0;
            }
            isNewPath = true;
        }

        internal string GetCurFolderPath()
        {
            return curFolderPath;
        }

        // 返回
        private void Return()
        {
            // Index 0 is newest, so going back moves to index + 1, an older entry. isNewPath is
            // cleared so a RecordPath call for this visit does not add it again.
            isNewPath = false;
            index = recentBrowserPaths.value;
            fileBrowser.OpenFolder(recentBrowsingPaths[++index]);
            SetStatus();
        }

        // 前进
        private void Forward()
        {
            // Forward moves to index - 1, a newer entry. SetStatus only enables the button while
            // the position is above 0.
            isNewPath = false;
            index = recentBrowserPaths.value;
            fileBrowser.OpenFolder(recentBrowsingPaths[--index]);
            SetStatus();
        }

        // 浏览历史路径
        private void GoToRecentBrowsingPath(int index)
        {
            isNewPath = false;
            this.index = index;
            var path = recentBrowsingPaths[index];
            GlobalCanvas.Singleton.fileBrowser.OpenFolder(path);
            SetStatus();
        }

        // 点击浏览上一级目录
        void MoveUp()
        {
            // Parent is null at a root such as a drive, so the button then does nothing.
            DirectoryInfo directoryInfo = new DirectoryInfo(curFolderPath);
            // 已是根目录
            if (directoryInfo.Parent == null)
            {
                return;
            }
            GlobalCanvas.Singleton.fileBrowser.OpenFolder(directoryInfo.Parent.FullName);
        }

        // 搜索路径框中输入路径
        private void OnSeachPath(string path)
        {
            // A missing folder shows a message box whose confirm action reselects the path field.
            // Editing stays on so the text can be corrected.
            if (!Directory.Exists(path))
            {
                GlobalCanvas.MessageBoxComfirm($"找不到\"{path}\"。请检查拼写并重试", () =>
                {
                    pathInputField.Select();
                }, "文件浏览器");
                return;
            }
            fileBrowser.OpenFolder(path);
            AddPathSearchHistory(path);
            isEditing = false;
        }

        // 路径搜索框监听编辑完成
        private void OnEndPathEdit(string path)
        {
            // An edit that ends without Return, e.g. by clicking away, leaves edit mode and
            // reopens the current folder. Ends with Return are handled by OnSeachPath from Update.
            if (!Input.GetKeyDown(KeyCode.Return))
            {
                isFocusedPathField = pathInputField.isFocused;
                isEditing = false;
                fileBrowser.OpenFolder(curFolderPath);
            }
        }

        // 搜索框中显示历史路径选项
        private void BrowsingPathSearchHistory(int index)
        {
            // Options mirror pathSearchHistories, so the chosen text is a path, and choosing it
            // moves it to the front.
            var path = pathSearchHistory.options[index].text;
            fileBrowser.OpenFolder(path);
            AddPathSearchHistory(path);
        }

        // 添加路径搜索历史
        private void AddPathSearchHistory(string path)
        {
            // Keeps at most 25 paths, newest first. Below the limit, an existing copy is removed
            // so the path appears only once.
            if (pathSearchHistories.Count == maxCount)
            {
                pathSearchHistories.RemoveAt(maxCount - 1);
            }
            else if (pathSearchHistories.Contains(path))
            {
                pathSearchHistories.Remove(path);
            }
            pathSearchHistories.Insert(0, path);
            pathSearchHistory.ClearOptions();
            pathSearchHistory.AddOptions(pathSearchHistories);
        }

        // 刷新文件浏览器
        private void Refresh()
        {
            // Reloads the current folder through searchBar, which must be assigned before Refresh
            // is clicked.
            searchBar.RefreshFileList(curFolderPath);
        }

        // 搜索文件
        void Search(string key)
        {
            // Empty search text is ignored.
            if (!string.IsNullOrEmpty(key))
            {
                searchBar.SearchFile(key);
            }
        }

        // 新建文件夹
        void NewFolder()
        {
            // Uses one fixed folder name under the current folder. If that folder already exists,
            // a message box is shown instead of choosing another name.
            string path = $"{curFolderPath}/新建文件夹";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                GlobalCanvas.Singleton.fileBrowser.OpenFolder(curFolderPath);
            }
            else
            {
                GlobalCanvas.MessageBox("新建文件夹", "本目录中已存在同名文件夹");
            }
        }

        // 控制按钮状态
        private void SetStatus()
        {
            // Back is enabled while an older entry exists past the current position, and forward
            // while the position is above 0. Disabled buttons get half-transparent icons.
            recentBrowserPaths.value = index;
            if (recentBrowserPaths.value < (recentBrowserPaths.options.Count - 1))
            {
                returnIcon.color = new Color(1, 1, 1, 1);
                returnBtn.interactable = true;
            }
            else
            {
                returnIcon.color = new Color(1, 1, 1, 0.5f);
                returnBtn.interactable = false;
            }
            if (recentBrowserPaths.value > 0)
            {
                forwardBtn.interactable = true;
                forwardIcon.color = new Color(1, 1, 1, 1);
            }
            else
            {
                forwardBtn.interactable = false;
                forwardIcon.color = new Color(1, 1, 1, 0.5f);
            }
        }
        
        internal void ClearSearchBar()
        {
            searchInputField.text = "";
        }
    }
}
