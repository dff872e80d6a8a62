/*
 * Virtualized grid of file entries. DrawList takes the entries and a viewing method, works out
 * columns, rows and scroll range, then keeps pooled items only for positions inside the visible
 * band. Wheel or scrollbar movement changes a single offset, recomputes every position and reuses,
 * returns or takes items from the current method's pool. Item clicks arrive as paths, and
 * selectedPath with lastClickTime turn them into select, rename or open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using System.IO;
using System;
using System.Linq;

namespace PeldaRel.FIleBrowser
{
    /// <summary>
    /// 文件列表
    /// 
    /// 功能：显示根据文件路径显示当前路径下的文件，可滚动显示，可选择文件
    /// </summary>
    internal class FileProfileListUI : Interactable, IScrollHandler
    {

        /// <summary>
        /// 文件列表
        /// </summary>
        internal FileProfileList fileProfileList;

        /// <summary>
        /// 文件列表滚动速度
        /// </summary>
        private float scrollSpeed = 100f;

        // 文件显示方式
        private FileViewingMethod viewingMethod;

        /// <summary>
        /// 滚动条
        /// </summary>
        internal Scrollbar scrollBar;

        /// <summary>
        /// 无文件
        /// </summary>
        internal GameObject noFile;

        /// <summary>
        /// 文件信息列表
        /// </summary>
        private List<FileSystemInfo> fileSystemInfos;

        // 文件显示方式对象池
        private Dictionary<FileViewingMethod, ObjectPool<FileItemUI>> objectPools;

        // 缓存当前显示所使用的对象池
        private ObjectPool<FileItemUI> curObjectPool;

        // 项目位置对列表
        private Dictionary<Vector2, FileSystemInfo> positionToItems;

        // 显示的项目
        private Dictionary<Vector2, FileItemUI> displayedItems;

        // 列表宽度
        private float listWidth;

        // 列表高度
        private float listHeight;

        // 总内容高度
        private float contentHeight;

        // 滚动范围高度
        private float scrollableHeight;

        // 列表偏移量
        private float offset;

        // 项目宽度
        private int itemWidth;

        // 项目高度
        private int itemHeight;

        // 文件列表行数
        private int contentRow;

        // 文件列表列数
        private int contentColumn;

        // 路径缓存
        private string selectedPath;

        // 以秒为单位的最后点击时间
        private float lastClickTime;

        /// <summary>
        /// The pools and both dictionaries must exist before the first DrawList, which uses them
        /// straight away.
        /// </summary>
        protected override void Awake()
        {
            //实例化文件显示方式的对象池
            InitializePool();

            //位置转数据
            positionToItems = new Dictionary<Vector2, FileSystemInfo>();

            //文件项
            displayedItems = new Dictionary<Vector2, FileItemUI>();
        }

        /// <summary>
        /// 初始化对象池
        /// </summary>
        private void InitializePool()
        {
            objectPools = new Dictionary<FileViewingMethod, ObjectPool<FileItemUI>>();


            // Each viewing method gets one loaded prototype with its parent set, and a pool is
            // created from that prototype under this list's Rect.
            FileProfileUI fileProfile = UIMgr.Load<FileProfileUI>(Rect);
            fileProfile.parent = this;

            var pool = ObjectPool<FileItemUI>.Create(fileProfile, Rect);
            objectPools.Add(FileViewingMethod.DetailedInformation, pool);


            var fileLargeIcon = UIMgr.Load<FileLargeIconUI>(Rect);
            fileLargeIcon.parent = this;

            pool = ObjectPool<FileItemUI>.Create(fileLargeIcon, Rect);
            objectPools.Add(FileViewingMethod.LargeIcon, pool);
        }

        /// <summary>
        /// 绘制列表
        /// </summary>
        /// <param name="fileSystemInfos">文件列表</param>
        /// <param name="viewingMethod">文件列表显示方式</param>
        internal void DrawList(List<FileSystemInfo> fileSystemInfos, FileViewingMethod viewingMethod)
        {
            InitializeList(fileSystemInfos, viewingMethod);
            UpdateList();
        }

        /// <summary>
        /// 初始化列表数据
        /// </summary>
        /// <param name="fileSystemInfos"></param>
        /// <param name="viewingMethod"></param>
        private void InitializeList(List<FileSystemInfo> fileSystemInfos, FileViewingMethod viewingMethod)
        {
            InitializeScrollData(fileSystemInfos, viewingMethod);
            InitializeScrollUI();
        }

        /// <summary>
        /// 根据文件集合信息创建文件列表
        /// </summary>
        private void UpdateList()
        {
            UpdateItemPosition();
            UpdateItems();
        }

        /// <summary>
        /// 初始化滚动数据
        /// </summary>
        /// <param name="fileSystemInfos"></param>
        /// <param name="viewingMethod"></param>
        private void InitializeScrollData(List<FileSystemInfo> fileSystemInfos, FileViewingMethod viewingMethod)
        {
            this.fileSystemInfos = fileSystemInfos;
            this.viewingMethod = viewingMethod;

            // Displayed items go back to the pool they came from before curObjectPool is switched,
            // so changing the viewing method never pushes an item into the other method's pool. On
            // the first call nothing is displayed, so the still-unset pool is not touched.
            ClearDisplayedItems();
            curObjectPool = objectPools[viewingMethod];

            listWidth = Rect.rect.width;
            listHeight = Rect.rect.height;

            // Item sizes are fixed per method, and any other method falls back to the detailed
            // size.
            switch (viewingMethod)
            {
                case FileViewingMethod.DetailedInformation:
                    itemWidth = 840;
                    itemHeight = 32;
                    break;
                case FileViewingMethod.LargeIcon:
                    itemWidth = 104;
                    itemHeight = 118;
                    break;
                default:
                    itemWidth = 840;
                    itemHeight = 32;
                    break;
            }

            // Columns are the number of whole items that fit across: a 900-wide list holds 1
            // detailed item (840) or 8 large icons (900/104 = 8.65).
            contentColumn = (int)(listWidth / itemWidth);

            // Rows round up: 17 entries in 8 columns give 2 full rows plus 1, so 3 rows.
            if (fileSystemInfos.Count % contentColumn == 0)
            {
                contentRow = fileSystemInfos.Count / contentColumn;
            }
            else
            {
                contentRow = fileSystemInfos.Count / contentColumn + 1;
            }

            // Three large-icon rows give a contentHeight of 354; in a 500-high list
            // scrollableHeight is -146, so there is nothing to scroll.
            contentHeight = contentRow * itemHeight;
            scrollableHeight = contentHeight - listHeight;

            // 偏移量缓存
            offset = 0f;

            // A new listing starts at the top and has no selected path.
            selectedPath = "";
        }

        /// <summary>
        /// 清除显示中的项目
        /// </summary>
        private void ClearDisplayedItems()
        {
            foreach (var item in displayedItems.Values)
            {
                curObjectPool.Push(item);
            }
            displayedItems.Clear();
        }

        /// <summary>
        /// 初始化滚动条
        /// 
        /// 实现：根据列表项数量及显示方式重设滚动条大小，设置文字
        /// </summary>
        private void InitializeScrollUI()
        {
            //如果无滚动项目
            if (scrollableHeight <= 0)
            {
                // A listing that fits in the view hides the scrollbar, and OnScroll then ignores
                // the wheel.
                scrollBar.gameObject.SetActive(false);
            }
            else
            {
                float value = listHeight / contentHeight;
                // The handle size is the visible fraction with a floor of 0.1: a 320-high view of
                // 6400 content gives 0.05, which is shown as 0.1.
                scrollBar.size = value < 0.1f ? 0.1f : value;
                scrollBar.value = 0;

                scrollBar.gameObject.SetActive(true);
            }

            //是否为空文件夹
            if (contentHeight == 0)
            {
                // contentHeight is zero only when there are no entries, so this marks an empty
                // folder.
                noFile.SetActive(true);
            }
            else
            {
                noFile.SetActive(false);
            }
        }

        /// <summary>
        /// 更新显示项目位置
        /// </summary>
        private void UpdateItemPosition()
        {
            positionToItems.Clear();

            int contentCount = fileSystemInfos.Count;
            for (int i = 0; i < contentCount; i++)
            {
                // Entries fill each row left to right; in 8 columns entry 9 lands at row 1, column
                // 1, which is x 104 and y -118 + offset, so a larger offset moves every row up.
                var row = i / contentColumn;
                var column = i % contentColumn;
                float posX = itemWidth * column;
                float posY = -(itemHeight * row) + offset;
                positionToItems.Add(new Vector2(posX, posY), fileSystemInfos[i]);
            }
        }

        /// <summary>
        /// 更新显示项目
        /// </summary>
        private void UpdateItems()
        {
            var displayedPositions = displayedItems.Keys.ToList();
            // A position counts as visible while y is below itemHeight and above -listHeight. With
            // height 32, a 320-high view and offset 0 that is rows 0 to 9; at offset 16, row 0 (y
            // 16) and row 10 (y -304) both count.
            var isContinuedPositions = positionToItems.Keys.Where(position => position.y < itemHeight && position.y > -listHeight).ToList();

            // Positions that are both displayed and still visible keep their item; the remaining
            // old positions are released, and the remaining new ones get fresh items.
            var reserveItemPositions = displayedPositions.Where(isContinuedPositions.Contains).ToList();
            displayedPositions.RemoveAll(reserveItemPositions.Contains);
            isContinuedPositions.RemoveAll(reserveItemPositions.Contains);


            foreach (var position in displayedPositions)
            {
                var item = displayedItems[position];
                curObjectPool.Push(item);
                displayedItems.Remove(position);
            }


            // A kept position may now hold a different entry, so its item is filled again.
            foreach (var position in reserveItemPositions)
            {
                displayedItems[position].Initialize(position, positionToItems[position]);
            }


            foreach (var position in isContinuedPositions)
            {
                // A pooled item may come from any earlier use, so parent is set again before
                // Initialize.
                FileItemUI item = curObjectPool.Pop();
                item.parent = this;
                item.Initialize(position, positionToItems[position]);
                displayedItems.Add(position, item);
            }
        }

        /// <summary>
        /// 监听滚动滚轮
        /// </summary>
        /// <param name="pointerEventData"></param>
        public void OnScroll(PointerEventData pointerEventData)
        {
            if (scrollableHeight <= 0) return;

            // Each wheel step is 100 units: a scrollDelta.y of -1 raises offset by 100, which
            // brings rows further down into view.
            offset += -pointerEventData.scrollDelta.y * scrollSpeed;

            // offset is clamped to 0..scrollableHeight, and scrollableHeight is above zero here,
            // so the scrollbar value below stays within 0..1.
            if (offset < 0)
            {
                offset = 0;
            }
            else if (offset > scrollableHeight)
            {
                offset = scrollableHeight;
            }

            scrollBar.value = offset / scrollableHeight;

            UpdateList();

            // A redraw reuses item objects for other entries, so the selected look is applied
            // again to whichever item now shows selectedPath.
            HighlightSelectedFile(selectedPath);
        }

        /// <summary>
        /// 监听列表拖动
        /// </summary>
        /// <param name="value"></param>
        public void OnDrag(float value)
        {
            // The scrollbar value from 0 to 1 maps straight onto the offset; for example, 0.5 of a
            // 600 range gives 300.
            offset = value * scrollableHeight;
            UpdateList();

            HighlightSelectedFile(selectedPath);
        }

        /// <summary>
        /// 监听文件项鼠标左键按下
        /// </summary>
        /// <param name="path"></param>
        internal void OnPointerDown(string path)
        {

            // A second click on the selected path within 0.5 s opens it, a slower one starts
            // renaming, and a click on another path selects that path. Example: a select at 10.0 s
            // followed by a click at 10.3 s opens; a click at 11.0 s renames.
            if (selectedPath == path)
            {
                // 双击事件
                if (Time.unscaledTime - lastClickTime < 0.5f)
                {
                    OpenFile(path);
                }
                // 点击重命名
                else
                {
                    RenameFile(path);
                }
            }
            else
            {
                SelectFile(path);
            }

            // Every click updates the time, so a rename click followed quickly by another click
            // opens the entry.
            lastClickTime = Time.unscaledTime;
        }

        /// <summary>
        /// 监听鼠标左键按下
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnPointerDown(PointerEventData eventData)
        {
            // This overload handles presses on the list itself, since a press on an entry is taken
            // by that entry's button and passed on as a path; clicking empty space therefore
            // clears the selection.
            base.OnPointerDown(eventData);
            ResetSelectData();
        }

        /// <summary>
        /// 双击打开文件
        /// </summary>
        /// <param name="path"></param>
        private void OpenFile(string path)
        {
            // The selection is cleared before fileProfileList receives the path.
            ResetSelectData();
            fileProfileList.OpenFile(path);
        }

        /// <summary>
        /// 点击重命名
        /// </summary>
        /// <param name="path"></param>
        private void RenameFile(string path)
        {
            // Every displayed item with that path enters rename mode; an entry scrolled out of
            // view has no item, so nothing happens.
            foreach (var item in displayedItems.Values)
            {
                if (item.FullName == path)
                {
                    item.RenameFile();
                }
            }
        }

        /// <summary>
        /// 单击选择文件
        /// </summary>
        /// <param name="path"></param>
        private void SelectFile(string path)
        {
            // The path is kept here for the next click and is also passed to fileProfileList.
            selectedPath = path;
            fileProfileList.SelectFile(path);
        }

        /// <summary>
        /// 高亮显示选中文件
        /// </summary>
        /// <param name="path"></param>
        internal void HighlightSelectedFile(string path)
        {
            var item = FindFileItemUI(path);
            // Nothing happens when the path is empty or its entry is not among the displayed
            // items.
            if (item != null)
            {
                item.SelectFile();
            }
        }

        /// <summary>
        /// 查找名称与给定路径相同的文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private FileItemUI FindFileItemUI(string path)
        {
            // Whitespace-only paths, including the empty selectedPath after a reset, match no
            // item.
            if (!string.IsNullOrWhiteSpace(path))
            {
                foreach (var item in displayedItems.Values)
                {
                    if (item.FullName == path)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 取消高亮选中文件
        /// </summary>
        protected override void OnDisable()
        {
            // Hiding the list drops any selection, so it does not carry over when the list is
            // shown again.
            ResetSelectData();
        }

        /// <summary>
        /// 取消文件选择
        /// </summary>
        private void ResetSelectData()
        {
            var item = FindFileItemUI(selectedPath);
            if (item != null)
            {
                item.DeselectFile();
            }

            // With selectedPath empty, the next click on any entry only selects it.
            selectedPath = "";
            lastClickTime = 0f;
            fileProfileList.ResetSelectedFile();
        }

    }
}
