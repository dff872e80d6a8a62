/*
 * Draws recent-project records as a grid of fixed-size tiles, but creates pooled tiles only for
 * cells inside the visible band. Mouse-wheel input moves a target offset; Update eases the drawn
 * offset toward it and clamps the target, so an over-scroll springs back. Each redraw runs
 * UpdateViewData, UpdateElementPosData and UpdateElements in that order, each using what the one
 * before computed. Start and InitObjetPool must both run before the first DrawScrollView.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using UnityEngine.EventSystems;
using System.Linq;
using System;
using LitJson;
using System.IO;
using Evravel.AnimizRest;

namespace PeldaRel.UI.Home
{
    public class RecentProjectScrollViewUI : Interactable, IScrollHandler
    {
        internal RecentProjectScrollView recentProjectScrollView;
        private List<RecentProjectData> historyRecordDatas;
        private Dictionary<Vector2, RecentProjectData> posToDatas;

        private Vector2 scrollViewSize;

        private float elementWidth = 246;
        private float elementHeight = 190;
        private float spacing = 25;
        [SerializeField] private float scrollSpeed = 100;
        [SerializeField] private float animateSpeed = 5;

        private float contentWidth;
        private float contentHeight;
        private int contentRow;
        private int contentColumn;

        private int dataRow;
        private float dataHeight;
        private float scrollableHeight;

        /// <summary>
        /// totalOffset is the target scroll offset set by the wheel and clamped in UpdateAnimation;
        /// frameTotalOffset is the eased value actually used to place tiles.
        /// </summary>
        private float totalOffset;
        private float frameTotalOffset;

        private bool isScroll;
        private bool isAnimate;

        internal RectTransform content;
        internal RectTransform noProject;
        private Dictionary<Vector2, RecentProjectUI> displayedElements;
        private ObjectPool<RecentProjectUI> objectPool;
        private RecentProjectUI prefab;

        protected override void Start()
        {
            posToDatas = new Dictionary<Vector2, RecentProjectData>();
            displayedElements = new Dictionary<Vector2, RecentProjectUI>();
            scrollViewSize = Rect.rect.size;
        }
        internal void InitObjetPool()
        {
            prefab = ResMgr.Load<RecentProjectUI>("HomeUi/RecentProject");
            objectPool = ObjectPool<RecentProjectUI>.Create(prefab, content);
        }

        private void Update()
        {
            MonitoringResolutionAndUIScale();
            UpdateAnimation();
        }
        private void MonitoringResolutionAndUIScale()
        {
            var scrollViewSize = Rect.rect.size;
            if (scrollViewSize != this.scrollViewSize)
            {
                this.scrollViewSize = scrollViewSize;
                UpdateScrollView();
            }
        }
        private void UpdateAnimation()
        {
            // When everything fits, both offsets go back to 0 and the view is laid out once more,
            // for example after records are removed while scrolled down.
            if (scrollableHeight <= 0)
            {
                if (totalOffset != 0 || frameTotalOffset != 0)
                {
                    totalOffset = 0;
                    frameTotalOffset = 0;
                    isAnimate = false;
                    UpdateScrollView();
                }
                return;
            }
            if (isAnimate)
            {
                // Each frame closes a fraction animateSpeed × deltaTime of the gap. At 5 and 0.02
                // s that is 10%, so a 100-unit gap becomes 90, then 81, and it snaps once under 1
                // unit.
                frameTotalOffset = Mathf.Lerp(frameTotalOffset, totalOffset, animateSpeed * Time.deltaTime);
                if (Mathf.Abs(frameTotalOffset - totalOffset) < 1)
                {
                    frameTotalOffset = totalOffset;
                    isAnimate = false;
                }
                UpdateScrollView();
            }

            // Clamping comes after the easing step, so an over-scroll is drawn briefly and then
            // eases back to the limit.
            if (totalOffset < 0)
            {
                totalOffset = 0;
                isAnimate = true;
            }
            else if (totalOffset > scrollableHeight)
            {
                totalOffset = scrollableHeight;
                isAnimate = true;
            }
        }

        public void OnScroll(PointerEventData eventData)
        {
            if (scrollableHeight <= 0)
            {
                return;
            }

            float scrollData = eventData.scrollDelta.y;
            if (scrollData != 0)
            {
                isAnimate = true;
                // A negative delta.y raises the offset: a delta of -1 adds scrollSpeed (100 unless
                // set in the inspector), which moves later rows into view.
                totalOffset += -scrollData * scrollSpeed;
            }
        }

        internal void DrawScrollView(List<RecentProjectData> datas)
        {
            historyRecordDatas = datas;
            UpdateScrollView();
        }
        private void UpdateScrollView()
        {
            UpdateViewData();
            UpdateElementPosData();
            UpdateElements();
        }
        private void UpdateViewData()
        {
            contentWidth = content.rect.width;
            contentHeight = content.rect.height;

            contentRow = (int)((contentHeight + spacing) / (elementHeight + spacing));
            // Columns are how many whole 246-wide tiles fit, at least one, and the leftover width
            // is shared out as spacing. At 800 wide that gives 3 columns and spacing (800 − 738) /
            // 3 ≈ 20.67.
            contentColumn = (int)(contentWidth / elementWidth);
            if (contentColumn < 1)
            {
                contentColumn = 1;
            }
            spacing = (contentWidth - contentColumn * elementWidth) / contentColumn;

            // Ceiling division: 7 records in 3 columns give 3 rows, and 0 records give 0 rows.
            if ((historyRecordDatas.Count % contentColumn) == 0)
            {
                dataRow = historyRecordDatas.Count / contentColumn;
            }
            else
            {
                dataRow = historyRecordDatas.Count / contentColumn + 1;
            }

            // With 3 rows and spacing 20.67, dataHeight is 570 + 41.33 = 611.33, so a 600-high
            // content leaves 11.33 to scroll. Zero or negative means no scrolling.
            dataHeight = dataRow * elementHeight + (dataRow - 1) * spacing;
            scrollableHeight = dataHeight - contentHeight;
        }
        private void UpdateElementPosData()
        {
            posToDatas.Clear();
            int length = historyRecordDatas.Count;
            var nextPos = new Vector2(elementWidth + spacing, elementHeight + spacing);
            for (int i = 0; i < length; i++)
            {
                // Record i sits at column i % columns and row i / columns, with rows going down as
                // negative y. With 3 columns and spacing 20.67, record 4 is at (266.67, −210.67 +
                // offset).
                float x = i % contentColumn * nextPos.x;
                float y = (i / contentColumn) * nextPos.y * -1;

                y += frameTotalOffset;

                Vector2 pos = new Vector2(x, y);
                posToDatas.Add(pos, historyRecordDatas[i]);
            }
        }
        private void UpdateElements()
        {
            var displayed = displayedElements.Keys.ToList();
            // The visible band is y strictly between −contentHeight and one row pitch above the
            // top. With a 600 height and a 210.67 pitch, a tile at y = 200 is kept and one at −600
            // is not.
            var updated = posToDatas.Keys.Where(pos => pos.y < elementHeight + spacing && pos.y > -contentHeight).ToList();
            // Keys include the scroll offset, so a tile is kept only when a record still sits at
            // exactly its old position; other tiles are recycled and new ones popped.
            var staied = displayed.Where(updated.Contains).ToList();

            displayed.RemoveAll(staied.Contains);
            updated.RemoveAll(staied.Contains);

            //回收超出可视范围的元素
            foreach (var pos in displayed)
            {
                var ui = displayedElements[pos];

                objectPool.Push(ui);
                displayedElements.Remove(pos);
            }
            //对仍在可视范围的元素更新并显示
            foreach (var pos in staied)
            {
                // Kept tiles are still reinitialised, because the record at that position may have
                // changed after a reload or a search.
                displayedElements[pos].InitializeUI(pos, posToDatas[pos]);
            }
            //处理刚刚进入可视范围的元素
            foreach (var pos in updated)
            {
                var ui = objectPool.Pop();
                ui.scrollViewUI = this;
                ui.InitializeUI(pos, posToDatas[pos]);
                displayedElements.Add(pos, ui);
            }

            if (displayedElements.Count == 0)
            {
                noProject.gameObject.SetActive(true);
            }
            else
            {
                noProject.gameObject.SetActive(false);
            }
        }

        internal void OpenProject(RecentProjectData data)
        {
            recentProjectScrollView.OpenProject(data);
        }
        internal void DeleteRecentProject(string name)
        {
            recentProjectScrollView.RemoveRecentProject(name);
        }
    }
}
