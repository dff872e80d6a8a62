/*
 * Shows slide thumbnails in a virtualized grid that scrolls smoothly and lets the user select
 * slides. Draw works out the columns, rows and scrollable height from the content rect, then lays
 * out the items. The mouse wheel and the scrollbar both set a target offset, and Update eases the
 * drawn offset toward it frame by frame, rebuilding the view each step. Only positions inside the
 * visible band get a pooled PPTThumbnailItemUI. The selectedSlides list is kept in step with the
 * items, which report their clicks back through SelectItem and DeslectItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PeldaRel.Module.BuildBoard
{
    class PPTImportScrollViewUI : UnityGUIFramework.Core.UIElement, IScrollHandler
    {
        [SerializeField]
        private RectTransform content;
        [SerializeField]
        private PPTThumbnailItemUI prefab;
        [SerializeField]
        private Scrollbar scrollbar;
        [SerializeField]
        private int scrollSpeed = 100;
        [SerializeField]
        private int animationSpeed = 10;


        /// <summary>
        /// 幻灯片数据
        /// </summary>
        private List<SlideInfo> slideDatas;
        /// <summary>
        /// 位置映射幻灯片数据
        /// </summary>
        private Dictionary<Vector2, SlideInfo> positionToDatas;
        /// <summary>
        /// 已经实例化的幻灯片缩略图UI
        /// </summary>
        private Dictionary<Vector2, PPTThumbnailItemUI> displayedItems;
        /// <summary>
        /// 幻灯片缩略图UI的对象池
        /// </summary>
        private ObjectPool<PPTThumbnailItemUI> objectPool;
        /// <summary>
        /// 缩略图宽度
        /// </summary>
        private int itemWidth = 180;
        /// <summary>
        /// 缩略图高度
        /// </summary>
        private int itemHeight = 100;
        /// <summary>
        /// 横向间隔
        /// </summary>
        private int horizontalSpacing = 13;
        /// <summary>
        /// 纵向间隔
        /// </summary>
        private int verticalSpacing = 13;
        /// <summary>
        /// 滑动视图的宽度
        /// </summary>
        private float scrollViewWidth;
        /// <summary>
        /// 滑动视图的高度
        /// </summary>
        private float scrollViewHeight;
        /// <summary>
        /// 内容区域的高度
        /// </summary>
        private float contentHeight;
        /// <summary>
        /// 可滚动的高度
        /// </summary>
        private float scrollableHeight;
        /// <summary>
        /// 内容区域的行数
        /// </summary>
        private int contentRow;
        /// <summary>
        /// 内容区域的列数
        /// </summary>
        private int contentColumn;
        /// <summary>
        /// 滚动偏移（目标位置）
        /// </summary>
        private float offset; //目标位置
        /// <summary>
        /// 每帧更新时的滚动偏移（更新中的位置）
        /// </summary>
        private float frameOffset; //更新中的位置
        /// <summary>
        /// 已选中的幻灯片
        /// </summary>
        private List<SlideInfo> selectedSlides;
        internal List<SlideInfo> SelectedSlides { get {  return selectedSlides; } }

        protected override void Awake()
        {
            positionToDatas = new Dictionary<Vector2, SlideInfo>();
            displayedItems = new Dictionary<Vector2, PPTThumbnailItemUI>();
            objectPool = ObjectPool<PPTThumbnailItemUI>.Create(prefab, content);
            selectedSlides = new List<SlideInfo>();
            PPTThumbnailItemUI.panel = UI.GlobalCanvas.Singleton.PPTImportPanel;
            PPTThumbnailItemUI.scrollView = this;
            PPTThumbnailItemUI.material = ResMgr.CreateRoundedUIMaterial(8, 175, 95);
        }

        protected override void Start()
        {
            scrollbar.onValueChanged.AddListener(OnDrag);
        }

        /// <summary>
        /// Each frame closes a fraction animationSpeed*deltaTime of the remaining gap, for example
        /// 10*0.016 = 16%, and snaps once within 1 unit so the easing ends.
        /// </summary>
        private void Update()
        {
            if (offset != frameOffset)
            {
                frameOffset = Mathf.Lerp(frameOffset, offset, animationSpeed * Time.deltaTime);
                if (Mathf.Abs(frameOffset - offset) < 1f)
                {
                    frameOffset = offset;
                }
                UpdateView();
            }
        }

        internal void Draw(List<SlideInfo> datas)
        {
            // 初始化各类数据
            InitializeView(datas);
            // 根据最新的数据更新UI的位置
            UpdateView();
        }

        /// <summary>
        /// 初始化视图
        /// </summary>
        /// <param name="datas"></param>
        private void InitializeView(List<SlideInfo> datas)
        {
            // Keeps the caller's list object itself, so Erase later clears that same list.
            slideDatas = datas;
            // Every slide starts selected; the list is appended to, so earlier selections remain
            // unless Erase has run.
            selectedSlides.AddRange(datas);

            scrollViewWidth = content.rect.width;
            scrollViewHeight = content.rect.height;

            // 计算列数
            contentColumn = ((int)scrollViewWidth + horizontalSpacing) / (itemWidth + horizontalSpacing);
            // 计算行数
            if (datas.Count % contentColumn == 0)
            {
                contentRow = datas.Count / contentColumn;
            }
            else
            {
                contentRow = datas.Count / contentColumn + 1;
            }
            // With a 600-wide content area, columns = (600+13)/(180+13) = 3; 7 slides give 7/3+1 =
            // 3 rows; height = 100*3 + 13*2 = 326, and a 200-high view leaves 126 scrollable.
            contentHeight = itemHeight * contentRow + verticalSpacing * (contentRow - 1);
            scrollableHeight = contentHeight - scrollViewHeight;

            InitializeScrollBar();
        }

        /// <summary>
        /// 初始化滚动条
        /// </summary>
        private void InitializeScrollBar()
        {
            // The scrollbar appears only when content exceeds the view, and its handle size is the
            // visible fraction, for example 200/326.
            scrollbar.gameObject.SetActive(scrollableHeight > 0 ? true : false);
            scrollbar.size = scrollViewHeight / contentHeight;
            scrollbar.value = 0;
        }

        /// <summary>
        /// 实现滚轮事件
        /// </summary>
        /// <param name="eventData"></param>
        public void OnScroll(PointerEventData eventData)
        {
            if (scrollableHeight <= 0)
            {
                return;
            }

            // Starts from the currently drawn position; wheel up (positive y) lowers the offset,
            // which is then clamped to [0, scrollableHeight].
            offset = frameOffset;
            offset += -eventData.scrollDelta.y * scrollSpeed;
            if (offset > scrollableHeight)
            {
                offset = scrollableHeight;
            }
            else if (offset < 0)
            {
                offset = 0;
            }

            // Setting the value raises onValueChanged, which runs OnDrag and derives the same
            // offset from it.
            scrollbar.value = offset / scrollableHeight;
        }

        /// <summary>
        /// 获取滚动条数值
        /// </summary>
        /// <param name="value"></param>
        private void OnDrag(float value)
        {
            offset = frameOffset;
            // Maps scrollbar value 0..1 linearly onto offset 0..scrollableHeight.
            offset = value * scrollableHeight;
        }

        /// <summary>
        /// Order matters: positions are computed first, then items are recycled or placed at them,
        /// then selection boxes are reapplied to shown items.
        /// </summary>
        private void UpdateView()
        {
            UpdateItemPosition();
            UpdateItemData();
            UpdateItemUI();
        }

        private void UpdateItemPosition()
        {
            positionToDatas.Clear();
            int count = slideDatas.Count;
            for (int i = 0; i < count; i++)
            {
                // Row-major grid: slide i goes to column i % contentColumn and row i /
                // contentColumn, with rows going down (negative y) and frameOffset shifting all of
                // them up; i=4 with 3 columns gives x=193, y=-113+frameOffset.
                float x = (i % contentColumn) * (itemWidth + horizontalSpacing);
                float y = (i / contentColumn) * (itemHeight + verticalSpacing);
                y = y * -1 + frameOffset;
                positionToDatas.Add(new Vector2(x, y), slideDatas[i]);
            }
        }
        private void UpdateItemData()
        {
            List<Vector2> toPop = displayedItems.Keys.ToList();
            // A position is visible when its y lies between -scrollViewHeight and one row pitch
            // above the top, so a partly scrolled-out top row stays shown. Keys include
            // frameOffset, so an item is reused in place only when its exact position is
            // unchanged.
            List<Vector2> toPush = positionToDatas.Keys.Where(p => p.y < (itemHeight + verticalSpacing) && p.y > -scrollViewHeight).ToList();
            // 两个容器中存在的UI
            List<Vector2> exists = toPop.Where(toPush.Contains).ToList();
            // 在toPop中去除存在的物体
            toPop.RemoveAll(exists.Contains);
            // 在toPush中去除存在的物体
            toPush.RemoveAll(exists.Contains);
            
            // 回收不在范围内的UI
            foreach (Vector2 position in toPop)
            {
                objectPool.Push(displayedItems[position]);
                displayedItems.Remove(position);
            }

            // 更新在范围内且本身存在的UI
            foreach (Vector2 position in exists)
            {
                displayedItems[position].Initialize(position, positionToDatas[position]);
            }

            // 实例化在范围内且本身不存在的UI
            foreach (Vector2 position in toPush)
            {
                // Pooled items are placed by Initialize, which also starts loading their
                // thumbnails.
                PPTThumbnailItemUI newItem = objectPool.Pop();
                newItem.Initialize(position, positionToDatas[position]);
                displayedItems.Add(position, newItem);
            }
        }
        /// <summary>
        /// Only turns boxes on; clearing them is left to CancelSelectAll, InvertSelectAll and the
        /// items themselves.
        /// </summary>
        private void UpdateItemUI()
        {
            int count = selectedSlides.Count;
            for (int i = 0; i < count; i++)
            {
                PPTThumbnailItemUI item = FindItem(selectedSlides[i]);
                if (item != null)
                {
                    item.SetSelectedBox(true);
                }
            }
        }

        /// <summary>
        /// Updates only the list, because the clicked item has already toggled its own box.
        /// </summary>
        internal void SelectItem(SlideInfo slideInfo)
        {
            selectedSlides.Add(slideInfo);
        }

        internal void DeslectItem(SlideInfo slideInfo)
        {
            selectedSlides.Remove(slideInfo);
        }

        internal void CancelSelectAll()
        {
            selectedSlides.Clear();
            foreach (var item in displayedItems.Values)
            {
                item.SetSelectedBox(false);
            }
        }

        internal void SelectAll()
        {
            if (slideDatas.Count == 0) return;

            selectedSlides.Clear();
            selectedSlides.AddRange(slideDatas);
            foreach (var item in displayedItems.Values)
            {
                item.SetSelectedBox(true);
            }
        }

        /// <summary>
        /// 反选
        /// </summary>
        internal void InvertSelectAll()
        {
            // Taken before clearing: these are the slides that are not selected yet.
            var differenceItemIds = slideDatas.Where(data => !selectedSlides.Contains(data)).ToList();

            #region 取消一切选择
            int count = selectedSlides.Count;
            for (int i = 0; i < count; i++)
            {
                PPTThumbnailItemUI item = FindItem(selectedSlides[i]);
                if (item != null)
                {
                    item.SetSelectedBox(false);
                }
            }
            selectedSlides.Clear();
            #endregion

            #region 选择
            selectedSlides.AddRange(differenceItemIds);
            count = selectedSlides.Count;
            for (int i = 0; i < count; i++)
            {
                PPTThumbnailItemUI item = FindItem(selectedSlides[i]);
                if (item != null)
                {
                    item.SetSelectedBox(true);
                }
            }
            #endregion
        }

        /// <summary>
        /// Searches displayed items only, so slides scrolled out of view give null, which callers
        /// skip.
        /// </summary>
        private PPTThumbnailItemUI FindItem(SlideInfo slideInfo)
        {
            foreach (var item in displayedItems.Values)
            {
                if (item.slideInfo == slideInfo)
                {
                    return item;
                }
            }
            return null;
        }

        protected override void OnDisable()
        {
            Erase();
        }

        /// <summary>
        /// Runs whenever the view is disabled; it pools every shown item and resets scroll position
        /// and selection.
        /// </summary>
        internal void Erase()
        {
            slideDatas?.Clear();
            positionToDatas.Clear();
            foreach (var item in displayedItems.Values)
            {
                objectPool.Push(item);
            }
            displayedItems.Clear();
            selectedSlides.Clear();
            offset = frameOffset = 0;
            scrollbar.gameObject.SetActive(false);
        }
    }
}
