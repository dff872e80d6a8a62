/*
 * Implements a scrolling grid list with its own scrollbar on top of the UGUILayout framework.
 * ListView holds a content layout that arranges items in a grid, a ListViewBar, and a list of
 * ListItem objects whose visibility decides how many count toward the content height. Scrolling
 * arrives two ways: deltas from the InteracScrollTable go to OnDrawBar, which clamps the content
 * position and moves the bar, while dragging the bar calls OnRefershBar, which maps the bar's 0 to
 * 1 value onto a position. Items report clicks through OnClickFun so the list keeps a single
 * selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evravel.TTS.Data.Role;
using QualaDex.Serializable;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.TTS
{
    public class ListView : UGUILayout
    {
        /// <summary>
        /// Child layout that holds the items; its anchored y position is the scroll offset.
        /// </summary>
        UGUILayout content;
        Vector2 size;
        Vector2 itemSize;
        Color bgColor;
        /// <summary>
        /// Kept so checkMe can reapply the selection once elements exist.
        /// </summary>
        int selectIndex;
        int blank; //底部空白区域高度
        int padding;
        ListViewBar bar;
        bool isBar;
        /// <summary>
        /// Every item ever added, hidden ones included; ItemCount counts only the visible ones.
        /// </summary>
        List<ListItem> items;


        UGUILayoutOption[] customOptions;

        public Action<string> OnClickItem;
        public ListView(string name, Vector2 size)
        {
            this.name = name;
            this.size = size;
            init();
        }
        public ListView(string name, Vector2 size, Vector2 itemSize, int padding = 0)
        {
            this.name = name;
            this.size = size;
            this.itemSize = itemSize;
            this.padding = padding;
            init();
        }
        public ListView(string name, Vector2 size, int itemWidth, int padding = 0)
        {
            this.name = name;
            this.size = size;
            this.padding = padding;
            // Height defaults to 100 when only a width is given.
            this.itemSize = new Vector2(itemWidth, 100);
            init();
        }

        /// <summary>
        /// Shared status value that RoleListItem reads and writes through its grandparent.
        /// </summary>
        internal long AuditionAudioStatusCode
        {
            get;
            set;
        }

        /// <summary>
        /// Appends to options already stored instead of replacing them, so the constructor's
        /// background and size options stay ahead of any added later.
        /// </summary>
        public void AddGUI(params UGUILayoutOption[] opts)
        {
            if (customOptions == null) {
                customOptions = opts;
                return;
            }

            var orglen = customOptions.Length;
            Array.Resize(ref customOptions, orglen + opts.Length);

            for (int i = 0; i < opts.Length; i++)
            {
                customOptions[i + orglen] = opts[i];
            }
        }

        /// <summary>
        /// Called by every constructor to set up background options, the bar, the content layout
        /// and the item list.
        /// </summary>
        void init()
        {
            initBg();
            initBar();
            initContent();
            initItems();
        }
        private void initItems()
        {
            if (items == null)
            {
                items = new List<ListItem>();
            }
        }
        private void initBg()
        {
            // The list is as wide as size but 2 padding shorter, shifted down by padding.
            AddGUI(
                UGUILayoutOptions.AutoLayoutElement(),
                UGUILayoutOptions.Size((int)size.x, (int)size.y - padding * 2, UGUILayoutOption.Align.MiddleTop, offsetY: -padding),
                UGUILayoutOptions.Background(bgColor, "main_view_background"));
        }
        private void initBar()
        {
            bar = new ListViewBar();
            bar.onRefersh = OnRefershBar;
            // Six units wide, pinned to the right edge with a sideways offset of 6.
            bar.AddGUI(UGUILayoutOptions.Width(6, UGUILayoutOption.Align.MiddleRight, offsetX: 6));
            AddElements(bar);
        }

        void initContent()
        {
            // Content is narrower and shorter by 2 padding and lays items out left-aligned in a
            // grid of itemSize cells with 10 spacing.
            content = new UGUILayout("content",
                UGUILayoutOptions.AutoLayoutElement(),
                UGUILayoutOptions.Size((int)size.x - padding * 2, (int)size.y - padding * 2, UGUILayoutOption.Align.MiddleTop, offsetX: padding),
                UGUILayoutOptions.AutoLayoutGrid(new Vector2(itemSize.x, itemSize.y), 10, AutoLayoutAlign.Left)
                );
            // Counted into ContentHeight as extra space below the last row; 120-high items give
            // 130.
            blank = (int)itemSize.y + 10;
            AddElements(content);
        }

        /// <summary>
        /// Setting it recalculates the bar at once; the getter also gates bar updates in OnDrawBar.
        /// </summary>
        public bool IsBar
        {
            get
            {
                return isBar;
            }
            set
            {
                isBar = value;
                RefreshBar();
            }
        }
        public void Refresh()
        {
            RefreshBar();
        }
        /// <summary>
        /// Shows the bar only when content is taller than the visible height, sizing it as their
        /// ratio: a 400-high list with padding 15 shows 370, and against 510 of content the bar
        /// size is about 0.73.
        /// </summary>
        void RefreshBar()
        {
            if (IsBar)
            {
                if (size.y - padding * 2 < ContentHeight)
                {
                    bar.Size = (size.y - padding * 2) / ContentHeight;
                    bar.Visible = true;
                } 
                else
                {
                    bar.Visible = false;
                }
            }
        }
        float ContentWidth
        {
            get
            {
                return itemSize.x * MaxXNumber + 10 * (MaxXNumber - 1);
            }
        }
        float ContentHeight
        {
            get
            {
                // Rows times item height, plus 10 between rows, plus blank: 3 items in one column
                // with 120-high items give 360 + 20 + 130 = 510.
                return itemSize.y * MaxYNumber + 10 * (MaxYNumber - 1) + blank;
            }
        }
        int MaxYNumber
        {
            get
            {
                // Rows needed, rounded up: 7 items in 2 columns give 3 + 1 = 4.
                return ItemCount / MaxXNumber + (ItemCount % MaxXNumber == 0 ? 0 : 1);
            }
        }
        int ItemCount
        {
            get
            {
                int count = 0;
                if (items == null)
                {
                    return 0;
                }
                // Uses each item's cached Visible flag, so hidden reused rows add no height.
                foreach (var item in items)
                {
                    if (item.Visible)
                    {
                        count++;
                    }
                }
                return count;
            }
        }
        int MaxXNumber
        {
            get
            {
                // Columns that fit with 10 spacing: width 300 and items 290 give 310 / 300 = 1;
                // width 600 gives 610 / 300 = 2.
                return (int)((size.x + 10) / (itemSize.x + 10));
            }
        }
        /// <summary>
        /// Items go under content, so their Parent is content and the ListView is their
        /// Parent.Parent.
        /// </summary>
        public void AddItem(params ListItem[] items)
        {
            content.AddElements(items);
            foreach (var item in items)
            {
                this.items.Add(item);
                item.OnClickFun = OnSelectItem;
                // Starts each item's CheckUI as a coroutine through CoroutineProcessor; the bar is
                // then recalculated for the new count.
                CoroutineProcessor.Begin(item.CheckUI(), "0");
            }
            RefreshBar();
        }

        /// <summary>
        /// Items are hidden and deselected but kept for reuse; the large negative delta makes
        /// OnDrawBar clamp the position to 0, which scrolls back to the top.
        /// </summary>
        public void ClearItems()
        {
            if (items.Count == 0)
            {
                return;
            }
            foreach (var item in items)
            {
                item.Visible = false;
                item.IsSelect = false;
            }
            OnDrawBar(-99999f);
        }

        /// <summary>
        /// Single selection: all items are cleared before the clicked one is marked, and listeners
        /// receive the item's name.
        /// </summary>
        void OnSelectItem(ListItem item)
        {
            ClearSelect();
            item.IsSelect = true;
            OnClickItem?.Invoke(item.name);
        }

        public int SelectIndex
        {
            get
            {
                return selectIndex;
            }
            // Clears and reselects only when some item is visible; the index addresses the full
            // items list, hidden ones included.
            set
            {
                selectIndex = value;
                if (ItemCount != 0)
                {
                    ClearSelect();
                    items[value].IsSelect = true;
                }
            }
        }
        void ClearSelect()
        {
            foreach (var item in items)
            {
                item.IsSelect = false;
            }
        }
        /// <summary>
        /// Runs after a one-frame wait; the GameObject is built only once, but the selection is
        /// reapplied on every run.
        /// </summary>
        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                RectTransform rect = new GameObject(this.name).AddComponent<RectTransform>();
                Transform parent;
                if (this.Parent!=null && Parent.Element != null)
                    parent = Parent.Element.transform;
                else
                    parent = null;
                if (parent != null)
                    rect.SetParent(parent);

                // Scroll events from this component reach OnDrawBar as deltas.
                Element = rect.gameObject.AddComponent<InteracScrollTable>();
                (Element as InteracScrollTable).onScrollChanged.AddListener(OnDrawBar);
                Element.name = "listView";
                // Clips items to the list's rectangle; the -1 on the right and top widens the clip
                // by one unit on those sides.
                rect.gameObject.AddComponent<RectMask2D>().padding = new Vector4(0,0,-1,-1);
                if (customOptions != null)
                {
                    foreach (var opt in customOptions)
                    {
                        opt.Apply(this);
                    }
                }
            }
            SelectIndex = selectIndex;
        }

        #region Bar控制

        /// <summary>
        /// Bar position, where 0 shows the first rows and 1 the last; setting it also moves the
        /// content so the two stay matched.
        /// </summary>
        public float BarRatio
        {
            get
            {
                return bar.Value;
            }
            set
            {
                bar.Value = value;
                OnRefershBar(value);
            }
        }

        /// <summary>
        /// Maps a bar value onto the content position: with 510 of content in a 370-high view the
        /// range is 140, so 0.5 moves the content to y 70. Called by the bar when dragged and by
        /// the BarRatio setter.
        /// </summary>
        void OnRefershBar(float value)
        {
            // The view height comes from the built element, so checkMe must have run first.
            var parentHeight = Element.Rect.sizeDelta.y;
            var myheight = ContentHeight;//是全部的高度。
            var maxValue = myheight - parentHeight;
            var minValue = 0;
            var posYProcess = value * (maxValue - minValue);

            var scrollPosition = new Vector2(content.Element.Rect.anchoredPosition.x, posYProcess);
            content.Element.Rect.anchoredPosition = scrollPosition;
        }

        void OnDrawBar(float scrollDelta)
        {
            #region 滚动数据处理
            if (!content.Element)
                return;
            var posY = content.Element.Rect.anchoredPosition.y + scrollDelta; //滚动的偏移量
            
            var parentHeight = Element.Rect.sizeDelta.y;//列表框 显示框高度。
            var maxValue = ContentHeight - parentHeight;
            var minValue = 0;
            // When content is shorter than the view the range is negative, and the position is
            // held at 0.
            if (maxValue < minValue)
            {
                posY = 0;
            }
            // Clamps to 0 through the range: with a range of 140, a position of -20 becomes 0 and
            // 200 becomes 140.
            posY = posY <= minValue ? minValue : posY > maxValue ? maxValue : posY;
            var scrollPosition = new Vector2(content.Element.Rect.anchoredPosition.x, posY);
            content.Element.Rect.anchoredPosition = scrollPosition;
            #endregion

            if (IsBar)
            {
                // Turns the clamped position back into a ratio for the bar; 70 of 140 gives 0.5.
                bar.Value = (posY) / (maxValue - minValue);
            }

        }

        #endregion
    }

    /// <summary>
    /// Base row type: stores the bound data, the selection flag and the click callback that
    /// ListView.AddItem installs.
    /// </summary>
    public class ListItem : UGUILayout
    {
        protected Action<ListItem> onClickFun;
        protected bool isSelect;
        protected object data;

        public Action<ListItem> OnClickFun
        {
            get
            {
                return onClickFun;
            }
            set
            {
                onClickFun = value;
            }
        }
        /// <summary>
        /// Requires the callback to be set; AddItem sets it as each item is added.
        /// </summary>
        protected void OnClick()
        {
            onClickFun(this);
        }
        public virtual bool IsSelect
        {
            get
            {
                return isSelect;
            }
            set
            {
                isSelect = value;
            }
        }

        /// <summary>
        /// Hides the base visibility with a cached flag that ListView.ItemCount reads, while still
        /// updating the framework's visibility.
        /// </summary>
        public new bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
                SetVisible(value);
            }
        }
        protected bool visible = true;
    }

    /// <summary>
    /// Row for one TTSSpecker, named after it; its selection is mirrored onto its block.
    /// </summary>
    public class RoleListItem : ListItem
    {
        RoleListItemBlock block;

        public RoleListItem(TTSSpecker data)
        {
            name = data.name;
            this.data = data;
        }

        /// <summary>
        /// Stores the flag and shows it on the block once the block exists; checkMe applies a flag
        /// set earlier.
        /// </summary>
        public override bool IsSelect
        {
            get
            {
                return base.IsSelect;
            }

            set
            {
                base.IsSelect = value;
                if (block != null)
                {
                    block.IsSelected = value;
                }
            }
        }

        /// <summary>
        /// Forwards to the ListView two levels up, since rows live under the list's content layout.
        /// </summary>
        internal long AuditionAudioStatusCode
        {
            get
            {
                return (Parent.Parent as ListView).AuditionAudioStatusCode;
            }
            set
            {
                (Parent.Parent as ListView).AuditionAudioStatusCode = value;
            }
        }
        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                TTSSpecker d = data as TTSSpecker;
                Element= block = UIMgr.Load<RoleListItemBlock>(Parent.Rect);
                // Initialize receives this row as well as the speaker record.
                block.Initialize(this, d);
                UGUILayoutOptions.MarkAsAutoLayoutElement(block);
                block.OnClick.AddListener(OnClick);
                block.IsSelected = isSelect;
            }
        }

        /// <summary>
        /// Rebinds a reused row; the block is reinitialised only if it has already been built.
        /// </summary>
        public void SetData(TTSSpecker data)
        {
            this.data = data;
            this.name = data.name;
            if (block)
            {
                block.Initialize(this, data);
            }
        }
    }
    /// <summary>
    /// Scrollbar widget whose value and size are stored so they can be set before its block exists.
    /// </summary>
    public class ListViewBar:UGUILayout
    {
        public Action<float> onRefersh;
        UGUILayoutOption[] customOptions;
        bool visible;
        float value;
        float size;

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                ListViewBarBlock block = UIMgr.Load<ListViewBarBlock>(Parent.Rect);
                block.init();
                UGUILayoutOptions.MarkAsAutoLayoutElement(block);
                Element = block;
                // Bar drags are reported through this callback, which ListView sets to
                // OnRefershBar.
                block.onRefresh = onRefersh;
                // Replays the value and size stored before the block was loaded.
                block.SetBarNumber(value);
                block.SetBarSize(size);
                // The bar starts hidden. RefreshBar shows it when the content is taller than the
                // view.
                Visible = false;
                if (customOptions != null)
                {
                    foreach (var opt in customOptions)
                    {
                        opt.Apply(this);
                    }
                }
            }
        }
        /// <summary>
        /// Appends options in the same way as ListView.AddGUI.
        /// </summary>
        public void AddGUI(params UGUILayoutOption[] opts)
        {
            if (customOptions == null)
            {
                customOptions = opts;
                return;
            }

            var orglen = customOptions.Length;
            Array.Resize(ref customOptions, orglen + opts.Length);

            for (int i = 0; i < opts.Length; i++)
            {
                customOptions[i + orglen] = opts[i];
            }
        }

        /// <summary>
        /// Keeps its own flag alongside the framework's visibility.
        /// </summary>
        public new bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
                SetVisible(value);
            }
        }

        /// <summary>
        /// Ratio from 0 to 1 as ListView computes it; pushed to the block when one exists.
        /// </summary>
        public float Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
                (Element as ListViewBarBlock)?.SetBarNumber(value);
            }
        }

        /// <summary>
        /// Fraction of the content that fits in view, set by ListView.RefreshBar.
        /// </summary>
        public float Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
                (Element as ListViewBarBlock)?.SetBarSize(value);
            }
        }
    }
}
