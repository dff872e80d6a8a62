/*
 * Shows the PPT import drawer, its import-history list and the list's items. PPTDrawerUI wires the
 * import button and passes open and delete requests to pptDrawer. PPTHistoryScrollViewUI lays the
 * records out in a two-column grid and keeps live items only for rows near the visible area,
 * taking them from and returning them to a pool. The scroll offset is eased toward its target each
 * frame. Each PPTHistoryItemUI shows a file name and thumbnail and reaches the drawer through the
 * static scroll view reference set in the scroll view's Awake.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;
using PeldaRel.Module.BuildBoard;
using Button = UnityEngine.UI.Button;

namespace PeldaRel.UI.EditorUI
{
    [Alias(prefabName = "EditorUI/BuildBoard/PPTDrawer")]
    class PPTDrawerUI : UIElement
    {
        [SerializeField] Button import;
        [SerializeField] PPTHistoryScrollViewUI scrollViewUI;

        /// <summary>
        /// OpenHistory and DeleteHistory forward to this, so it has to be assigned before any item
        /// is clicked.
        /// </summary>
        internal PPTDrawer pptDrawer;

        protected override void Start()
        {
            import.onClick.AddListener(OnImportPPT);
        }


        void OnImportPPT()
        {
            PeldaRelEditor.Editor.BuildBoard.ImportPPTFile();
        }
        #region UGUILayout接口
        internal void DrawScrollView(List<PPTHistoryInfo> infos)
        {
            scrollViewUI.Draw(infos);
        }

        internal void OpenHistory(string path)
        {
            pptDrawer.OpenHistory(path);
        }

        internal void DeleteHistory(string path)
        {
            pptDrawer.DeleteHistory(path);
        }
        #endregion
    }

    [Alias(prefabName = "EditorUI/BuildBoard/PPTHistoryItem")]
    class PPTHistoryItemUI : Interactable, UnityEngine.EventSystems.IPointerClickHandler, IObjectPoolObject
    {
        [SerializeField] Button delete;
        [SerializeField] Image selectedBox;
        [SerializeField] RawImage thumbnail;
        [SerializeField] Text title;

        /// <summary>
        /// Set in the scroll view's Awake and shared by every item, so all items report to the last
        /// scroll view that woke.
        /// </summary>
        internal static PPTHistoryScrollViewUI scrollView;
        internal static Material material;

        internal PPTHistoryInfo historyInfo;

        PPTDrawerUI PPTDrawerUI
        {
            // Looked up on each use, and expects the drawer component on the scroll view's direct
            // parent.
            get => scrollView.transform.parent.GetComponent<PPTDrawerUI>();
        }

        protected override void Start()
        {
            //不要将Item事件绑到PPTHistory上，会造成误判
            delete.onClick.AddListener(OnDeleteRecord);
        }

        public void OnInstantiate()
        {
            EvravelDebug.Log("实例化一个PPT导入历史记录项目");
            // Every pooled item gets the shared rounded-corner material once, when it is first
            // instantiated.
            thumbnail.material = material;
        }

        public void Prepare()
        {
            gameObject.SetActive(true);
        }

        public void Recycle()
        {
            gameObject.SetActive(false);
            // Clears the hover highlight so a reused item does not appear selected.
            selectedBox.gameObject.SetActive(false);
        }

        internal void Initialize(Vector2 position, PPTHistoryInfo info)
        {
            Rect.anchoredPosition = position;
            historyInfo = info;
            // The title is the file name without its extension, e.g. docs/Lesson.pptx shows
            // Lesson.
            name = title.text = System.IO.Path.GetFileNameWithoutExtension(info.pptFilePath);
            // The check stops a late download from overwriting the thumbnail after the pooled item
            // was reinitialized with another record.
            DownloadMgr.DownloadThumbnailAsync(info.thumbnailPath,
                (t2d) => { if (historyInfo.thumbnailPath == info.thumbnailPath) thumbnail.texture = t2d; });
        }


        public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            selectedBox.gameObject.SetActive(true);
            // The delete button is only shown while the pointer is over the item.
            delete.gameObject.SetActive(true);
        }

        public override void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            selectedBox.gameObject.SetActive(false);
            delete.gameObject.SetActive(false);
        }

        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            EvravelDebug.Log($"打开PPT导入历史记录【{name}】");
            PPTDrawerUI.OpenHistory(historyInfo.pptFilePath);
        }

        void OnDeleteRecord()
        {
            EvravelDebug.Log($"删除PPT导入历史记录【{name}】");
            PPTDrawerUI.DeleteHistory(historyInfo.pptFilePath);
        }

        public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnEndDrag(eventData);

            // Ending a drag while VisionMaskGraphic3D.pointerStay is true opens the record, the
            // same as a click.
            if (VisionMaskGraphic3D.pointerStay == true)
            {
                PPTDrawerUI.OpenHistory(historyInfo.pptFilePath);
            }
        }
    }

    class PPTHistoryScrollViewUI : Interactable, UnityEngine.EventSystems.IScrollHandler
    {
        #region 列表参数
        /// <summary>
        /// 单项宽度
        /// </summary>
        int itemWidth = 160;
        /// <summary>
        /// 单项高度
        /// </summary>
        int itemHeight = 112;
        /// <summary>
        /// 单项之间的水平间隔
        /// </summary>
        int horizontalSpacing = 15;
        /// <summary>
        /// 单项之间的垂直间隔
        /// </summary>
        int verticalSpacing = 15;
        /// <summary>
        /// 列表容量（列）
        /// </summary>
        int contentColumn = 2;
        /// <summary>
        /// 单次滚动距离
        /// </summary>
        [SerializeField] int scrollSpeed = 100;
        /// <summary>
        /// 动画运动速度
        /// </summary>
        [SerializeField] int animationSpeed = 10;
        #endregion

        [SerializeField] RectTransform content;
        [SerializeField] PPTHistoryItemUI prefab;
        [SerializeField] Scrollbar scrollbar;
        [SerializeField] GameObject none;

        List<PPTHistoryInfo> historyInfos;
        /// <summary>
        /// positionToDatas maps every record's current position to its data and is rebuilt on each
        /// view update; displayedItems holds the live items by position. Positions include
        /// frameOffset, so any scroll change changes every key.
        /// </summary>
        Dictionary<Vector2, PPTHistoryInfo> positionToDatas;
        Dictionary<Vector2, PPTHistoryItemUI> displayedItems;

        ObjectPool<PPTHistoryItemUI> objectPool;


        float scrollViewWidth;
        float scrollViewHeight;
        float contentHeight;
        float scrollableHeight;
        int contentRow;
        /// <summary>
        /// offset is the target scroll distance; frameOffset is the animated value actually used
        /// for layout.
        /// </summary>
        float offset;
        float frameOffset;

        protected override void Awake()
        {
            positionToDatas = new Dictionary<Vector2, PPTHistoryInfo>();
            displayedItems = new Dictionary<Vector2, PPTHistoryItemUI>();
            // Pooled items are created under content, so their anchored positions are relative to
            // it.
            objectPool = ObjectPool<PPTHistoryItemUI>.Create(prefab, content);
            PPTHistoryItemUI.scrollView = this;
            PPTHistoryItemUI.material = ResMgr.CreateRoundedUIMaterial(8f, 160f, 90f);
        }

        protected override void Start()
        {
            scrollbar.onValueChanged.AddListener(OnDrag);
        }

        private void Update()
        {
            // Eases frameOffset toward offset and snaps when within one unit, so the loop stops;
            // e.g. speed 10 at 0.016 s per frame covers 16% of the remaining gap each frame.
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


        #region UGUILayout接口
        internal void Draw(List<PPTHistoryInfo> datas)
        {
            //校验通过，构建初始化视图
            InitializeView(datas);
            //绘制初始化视图
            UpdateView();//要在InitializeView()方法之后
        }
        #endregion

        /// <summary>
        /// 初始化视图
        /// </summary>
        /// <param name="datas"></param>
        #region 视图初始化
        void InitializeView(List<PPTHistoryInfo> datas)
        {
            historyInfos = datas;
            scrollViewWidth = content.rect.width;
            scrollViewHeight = content.rect.height;
            // Rounds the row count up, e.g. 5 records give 3 rows and a content height of 112*3 +
            // 15*2 = 366.
            contentRow =
            datas.Count % contentColumn == 0 ?
            datas.Count / contentColumn : datas.Count / contentColumn + 1;
            contentHeight = itemHeight * contentRow + verticalSpacing * (contentRow - 1);
            scrollableHeight = contentHeight - scrollViewHeight;

            // The empty-state object is shown only when there are no records.
            none.gameObject.SetActive(datas.Count == 0);
            InitializeScrollBar();
        }

        void InitializeScrollBar()
        {
            // The bar is shown only when content is taller than the view; its handle size is the
            // visible fraction.
            scrollbar.gameObject.SetActive(scrollableHeight > 0);
            scrollbar.size = scrollViewHeight / contentHeight;
            scrollbar.value = 0;
        }
        #endregion

        /// <summary>
        /// 滚动监听
        /// </summary>
        #region 交互逻辑
        public void OnScroll(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (scrollableHeight <= 0f)
            {
                return;
            }

            // Starts from the animated position, so quick wheel steps continue from what is on
            // screen.
            offset = frameOffset;
            // Wheel up gives a positive delta and reduces the offset; one notch moves 100 units
            // before clamping to 0..scrollableHeight.
            offset += -eventData.scrollDelta.y * scrollSpeed;
            if (offset > scrollableHeight)
            {
                offset = scrollableHeight;
            }
            else if (offset < 0)
            {
                offset = 0;
            }

            // Setting the value fires OnDrag, which maps it back to the same clamped offset.
            scrollbar.value = offset / scrollableHeight;
        }
        /// <summary>
        /// 拖拽监听
        /// </summary>
        /// <param name="value"></param>
        void OnDrag(float value)
        {
            offset = frameOffset;
            // Maps the bar's 0..1 value to 0..scrollableHeight.
            offset = value * scrollableHeight;
        }
        #endregion

        /// <summary>
        /// 视图刷新
        /// </summary>
        #region 视图更新
        private void UpdateView()
        {
            UpdateItemPosition();
            UpdateItemData();
        }

        void UpdateItemPosition()
        {
            positionToDatas.Clear();

            int total = historyInfos.Count;
            float x = 0f, y = 0f;
            Vector2 unitPosition = new Vector2(itemWidth + horizontalSpacing, itemHeight + verticalSpacing);
            for (int index = 0; index < total; index++)
            {
                // Column index%2 and row index/2 give the cell; e.g. index 3 at frameOffset 0 sits
                // at (175, -127), and scrolling shifts every y up by frameOffset.
                x = index % contentColumn * unitPosition.x;
                y = index / contentColumn * unitPosition.y;
                y = y * -1f + frameOffset;

                positionToDatas.Add(new Vector2(x, y), historyInfos[index]);
            }
        }

        void UpdateItemData()
        {
            List<Vector2> originPositions = displayedItems.Keys.ToList();
            // Keeps positions from one row above the top edge down to the bottom of the view, so
            // partly visible rows stay drawn.
            List<Vector2> newPositions = positionToDatas.Keys
                .Where((position) =>
                position.y < itemHeight + verticalSpacing &&
                position.y > -scrollViewHeight)
                .ToList();

            // Positions shown before and now are reinitialized, ones no longer visible return to
            // the pool, and newly visible ones take pooled items.
            List<Vector2> updatePositions = originPositions.Where(
                (position) => newPositions.Contains(position)).ToList();

            originPositions.RemoveAll((position) => updatePositions.Contains(position));
            newPositions.RemoveAll((position) => updatePositions.Contains(position));

            foreach (Vector2 position in originPositions)
            {
                objectPool.Push(displayedItems[position]);
                displayedItems.Remove(position);
            }
            foreach (Vector2 position in updatePositions)
            {
                displayedItems[position].Initialize(position, positionToDatas[position]);
            }

            foreach (Vector2 position in newPositions)
            {
                PPTHistoryItemUI item = objectPool.Pop();
                item.Initialize(position, positionToDatas[position]);
                displayedItems.Add(position, item);
            }
        }
        #endregion
    }
}
