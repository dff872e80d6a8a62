/*
 * Lists the visible subfolders and files of one folder and hands a combined list to the UI for
 * drawing. DrawList rebuilds every list and resets the search and sort bars through the browser.
 * The one-argument form lists folders only, while the other also lists files filtered by
 * extension. Sorting orders folders and files separately and joins them, with folders or files
 * first depending on the status's parity, then reapplies the highlight on the selected path.
 * Search and view changes redraw without altering the stored listing. FileProfileData is a plain
 * holder for a file's full name, name, write time and length.
 */
using UnityGUIFramework.Core;
using UnityGUIFramework;
using UnityGUIFramework.Essential;
using QualaDex;
using QualaDex.Serializable;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TriLibCore.SFB;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PeldaRel.UI;
using PeldaRel.UI.Common;

namespace PeldaRel.FIleBrowser
{
    class FileProfileData
    {
        public string fullName;
        public string name;
        public DateTime updateTime;
        public long length;

        public FileProfileData(string fullName, string name, DateTime updateTime, long length)
        {
            this.fullName = fullName;
            this.name = name;
            this.updateTime = updateTime;
            this.length = length;
        }
    }

    class FileProfileList : UGUILayout
    {
        FileBrowser fileBrowser;
        internal FileProfileListUI fileProfileListUI;
        /// <summary>
        /// The combined list that the UI draws and that search scans. Folders and files are also
        /// kept apart so that sorting can rejoin them in either order.
        /// </summary>
        private List<FileSystemInfo> fileSystemInfos;
        private List<DirectoryInfo> directoryInfos;
        private List<FileInfo> fileInfos;
        /// <summary>
        /// Set when an entry is selected and cleared on open and on every redraw. It is reapplied
        /// as a highlight after sorting.
        /// </summary>
        private string selectedPath;
        private FileViewingMethod viewingMethod;

        public FileProfileList(string name, params UGUILayoutOption[] options) : base(name, options)
        {
            fileSystemInfos = new List<FileSystemInfo>();
            directoryInfos = new List<DirectoryInfo>();
            fileInfos = new List<FileInfo>();
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                // Taken from the global canvas; ResetList, SelectFile and OpenFile all call back
                // through it.
                fileBrowser = GlobalCanvas.Singleton.fileBrowser;
                Element = fileProfileListUI = CreateBlankInstance<FileProfileListUI>();
                fileProfileListUI.fileProfileList = this;
                UpdateGUIOptions();

                yield return CreateScrollBar();
            }
        }

        private IEnumerator CreateScrollBar()
        {
            yield return null;
            Scrollbar playerScrollBarPrefab = ResMgr.Load<Scrollbar>("GlobalUI/Scrollbar");
            // Parented to the scroll view's parent rather than to the masked scroll view, so the
            // mask does not clip the bar.
            Scrollbar scrollBar = fileProfileListUI.scrollBar = UnityEngine.Object.Instantiate(playerScrollBarPrefab, Parent.Parent.Rect);
            scrollBar.name = "ScrollBar";
            RectTransform rt = scrollBar.GetComponent<RectTransform>();
            // The pivot and anchors on the right edge stretch the bar over the full height. The
            // lines below give it a width of 5 and a handle size of 0.3, and moving it calls
            // OnDrag.
            rt.pivot = rt.anchorMin = Vector2.right;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = rt.offsetMax = Vector2.zero;    //调整位置和大小
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 5);
            scrollBar.value = 0;
            scrollBar.size = 0.3f;
            scrollBar.onValueChanged.AddListener(fileProfileListUI.OnDrag);
        }

        protected override IEnumerator AfterCheckUI()
        {
            yield return null;
            // Finds the empty-folder label by the name FileBrowser gives it, so the two names must
            // match.
            fileProfileListUI.noFile = Element.transform.Find("此文件夹为空").gameObject;
        }

        /// <summary>
        /// Folder-only listing used in folder-selection mode; no files are read.
        /// </summary>
        internal void DrawList(string path)
        {
            ResetList();

            DirectoryInfo folder = new DirectoryInfo(path);
            directoryInfos.AddRange(folder.GetDirectories().Where(IsFileExistAndVisible));//获取所有文件和文件夹放到列表中
            fileSystemInfos.AddRange(directoryInfos);
            fileProfileListUI.DrawList(fileSystemInfos, viewingMethod);
        }

        internal void DrawList(string path, List<string> extensions)
        {
            ResetList();

            DirectoryInfo folder = new DirectoryInfo(path);
            directoryInfos.AddRange(folder.GetDirectories().Where(IsFileExistAndVisible));//获取所有文件和文件夹放到列表中
            List<FileInfo> fileInfoTmp = folder.GetFiles().Where(IsFileExistAndVisible).ToList();//获取所有文件和文件夹放到列表中

            // If the first filter entry is "*.*", every visible file is listed and the other
            // entries are not checked.
            if (extensions[0] == "*.*")
            {
                fileInfos = fileInfoTmp;
            }
            else
            {
                int fileCount = fileInfoTmp.Count;
                for (int i = 0; i < fileCount; i++)
                {
                    // Path.GetExtension includes the dot, so filter entries must include it too,
                    // e.g. ".fbx". Both sides are lowercased, so a file named "A.FBX"
                    // matches ".fbx".
                    string ext = Path.GetExtension(fileInfoTmp[i].Name).ToLower();
                    int extCount = extensions.Count;
                    for (int j = 0; j < extCount; j++)
                    {
                        if (ext == extensions[j].ToLower())
                        {
                            fileInfos.Add(fileInfoTmp[i]);
                        }
                    }
                }
            }

            // Folders are listed before files until a sort reorders them.
            fileSystemInfos.AddRange(directoryInfos);
            fileSystemInfos.AddRange(fileInfos);
            fileProfileListUI.DrawList(fileSystemInfos, viewingMethod);
        }

        /// <summary>
        /// Drops entries that no longer exist and entries with the Hidden attribute.
        /// </summary>
        private bool IsFileExistAndVisible(FileSystemInfo fileSystemInfo)
        {
            bool exist = fileSystemInfo.Exists;
            return exist && !fileSystemInfo.Attributes.HasFlag(FileAttributes.Hidden);
        }

        /// <summary>
        /// Clears the selection and resets the search and sort bars through the browser. As a
        /// result, search text and sort order do not survive a redraw.
        /// </summary>
        private void ResetList()
        {
            fileSystemInfos.Clear();
            directoryInfos.Clear();
            fileInfos.Clear();
            selectedPath = "";

            fileBrowser.ResetSearchBar();
            fileBrowser.ResetSortBar();
        }

        internal void SelectFile(string path)
        {
            selectedPath = path;
            fileBrowser.SelectFile(path);
        }

        internal void OpenFile(string path)
        {
            fileBrowser.OpenFile(path);
            this.selectedPath = "";
        }

        /// <summary>
        /// Folders and files are sorted separately and then joined, so they never interleave. The
        /// status's integer value chooses the order: an even value such as 2 puts folders first,
        /// and an odd value such as 3 puts files first.
        /// </summary>
        internal void SortFileList(SortStatus sortStatus)
        {
            Comparison<FileSystemInfo> comparison = null;
            switch (sortStatus)
            {
                case SortStatus.SortByNameInAsc:
                    comparison = NameAscendingComparison;
                    break;
                case SortStatus.SortByNameInDes:
                    comparison = NameDesscendingComparison;
                    break;
                case SortStatus.SortByTimeInAsc:
                    comparison = WriteTimeAscendingComparison;
                    break;
                case SortStatus.SortByTimeInDes:
                    comparison = WriteTimeDescendingComparison;
                    break;
                case SortStatus.SortByLengthInAsc:
                    comparison = LengthAscendingComparison;
                    break;
                case SortStatus.SortByLengthInDes:
                    comparison = LengthDescendingComparison;
                    break;
                default:
                    EvravelDebug.LogError("没有找到合适的比较器");
                    break;
            }

            directoryInfos.Sort(comparison);
            fileInfos.Sort(comparison);
            fileSystemInfos.Clear();
            if ((int)sortStatus % 2 == 0)
            {
                fileSystemInfos.AddRange(directoryInfos);
                fileSystemInfos.AddRange(fileInfos);
            }
            else
            {
                fileSystemInfos.AddRange(fileInfos);
                fileSystemInfos.AddRange(directoryInfos);
            }

            fileProfileListUI.DrawList(fileSystemInfos, viewingMethod);
            // The redraw rebuilds the items, so the selected entry's highlight is applied again.
            fileProfileListUI.HighlightSelectedFile(selectedPath);
        }

        private int NameAscendingComparison(FileSystemInfo x, FileSystemInfo y)
        {
            // string.CompareTo compares using the current culture rather than ordinal order.
            return x.Name.CompareTo(y.Name);
        }

        private int NameDesscendingComparison(FileSystemInfo x, FileSystemInfo y)
        {
            return y.Name.CompareTo(x.Name);
        }

        private int WriteTimeAscendingComparison(FileSystemInfo x, FileSystemInfo y)
        {
            return x.LastWriteTime.CompareTo(y.LastWriteTime);
        }

        private int WriteTimeDescendingComparison(FileSystemInfo x, FileSystemInfo y)
        {
            return y.LastWriteTime.CompareTo(x.LastWriteTime);
        }

        /// <summary>
        /// Within SortFileList, x and y come from the same list, so x's Directory flag tells the
        /// kind of both. Folders have no length and fall back to ascending name order.
        /// </summary>
        private int LengthAscendingComparison(FileSystemInfo x, FileSystemInfo y)
        {
            if (x.Attributes.HasFlag(FileAttributes.Directory))
            {
                return x.Name.CompareTo(y.Name);
            }
            else
            {
                var xTmp = x as FileInfo;
                var yTmp = y as FileInfo;

                return xTmp.Length.CompareTo(yTmp.Length);
            }
        }

        /// <summary>
        /// Folders still sort by ascending name here; only files are reversed.
        /// </summary>
        private int LengthDescendingComparison(FileSystemInfo x, FileSystemInfo y)
        {
            if (x.Attributes.HasFlag(FileAttributes.Directory))
            {
                return x.Name.CompareTo(y.Name);
            }
            else
            {
                var xTmp = x as FileInfo;
                var yTmp = y as FileInfo;

                return yTmp.Length.CompareTo(xTmp.Length);
            }
        }

        /// <summary>
        /// Case-insensitive substring match over the current listing, which is already filtered by
        /// extension. For example, the key "mod" matches "Model.fbx". Only the drawing changes;
        /// fileSystemInfos keeps the full listing.
        /// </summary>
        internal void SearchFile(string key)
        {
            List<FileSystemInfo> searchResult = new List<FileSystemInfo>();
            int length = fileSystemInfos.Count;
            for (int i = 0; i < length; i++)
            {
                if (fileSystemInfos[i].Name.ToLower().Contains(key.ToLower()))
                {
                    searchResult.Add(fileSystemInfos[i]);
                }
            }

            fileProfileListUI.DrawList(searchResult, viewingMethod);
        }

        internal void ResetSelectedFile()
        {
            selectedPath = "";
        }

        /// <summary>
        /// Stored so that later redraws use the same viewing method.
        /// </summary>
        internal void SetViewingMethod(FileViewingMethod viewingMethod)
        {
            this.viewingMethod = viewingMethod;
            fileProfileListUI.DrawList(fileSystemInfos, viewingMethod);
        }
    }
}
