/*
 * A virtualized grid of subtitle-style assets. Each asset gets a clip record that holds its
 * position, and only clips inside the visible band are bound to pooled item views. The mouse wheel
 * and the scrollbar both set a target offset, and Update eases the drawn offset toward it. Each
 * change reruns the refresh chain: scrollbar sizing, then positioning, then binding. Selecting an
 * item moves the highlight, applies the style and hides the style panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evravel.AnimizRest;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel.UI.EditorUI;
using static PeldaRelEditor;

namespace PeldaRel.UI
{
    internal class SubtitleStyleScrollViewUI : Interactable
    {
        #region Model

        [SerializeField] private SubtitleStylePanelUI subtitleStylePanelUI;
        [SerializeField] private SubtitleStyleItemUI template;
        [SerializeField]private RectTransform contentRT;
        [SerializeField]private Scrollbar scrollbar;

        /// <summary>
        /// Created anew on every enable; it holds copies of the template under contentRT.
        /// </summary>
        private ObjectPool<SubtitleStyleItemUI> objectPool;

        private float scrollViewHeight;
        private float contentHeight;
        private float scrollableHeight;

        private readonly List<AnimizAssetInfo> assetInfos = new List<AnimizAssetInfo>();
        private readonly Dictionary<AnimizAssetInfo, ResourcePanelVirtualClip<AnimizAssetInfo>> infoToVirtualClip = new Dictionary<AnimizAssetInfo, ResourcePanelVirtualClip<AnimizAssetInfo>>();
        private readonly Dictionary<ResourcePanelVirtualClip<AnimizAssetInfo>, SubtitleStyleItemUI> displayedItem = new Dictionary<ResourcePanelVirtualClip<AnimizAssetInfo>, SubtitleStyleItemUI>();

        private int columns = 3;
        private Vector2 itemFullSize = new Vector2(106, 121);
        private float itemHeight = 106 + 5;
        private float itemSpacing = 10;
        private int rows;

        [SerializeField]private float scrollSpeed = 100;
        [SerializeField]private float animationSpeed = 10;
        private bool isDirty;
        private bool isAnimation;
        private bool draggable = true;
        /// <summary>
        /// totalOffset is the scroll target and frameTotalOffset is the value currently drawn. Both
        /// go negative when scrolled down, with 5 as the upper limit.
        /// </summary>
        private float totalOffset;
        private float frameTotalOffset;

        private AnimizAssetInfo selectedSubtitleStyle;
        private SubtitleStyleItemUI selectedItemUI;

        #endregion

        #region Template-Implements

        protected override void OnEnable()
        {
            objectPool= ObjectPool<SubtitleStyleItemUI>.Create(template, contentRT);
            RefreshContent();
        }

        /// <summary>
        /// 初始化滚动面板资源信息
        /// </summary>
        /// <param name="assetInfos">资源目录</param>
        public void Initialize(AnimizAssetInfo[] assetInfos)
        {
            // Initialize only appends. A second call with the same assets, or duplicates in the
            // array, makes Dictionary.Add throw on the repeated key.
            this.assetInfos.AddRange(assetInfos);

            var len = assetInfos.Length;

            for (int i = 0; i < len; i++)
            {
                infoToVirtualClip.Add(assetInfos[i], new ResourcePanelVirtualClip<AnimizAssetInfo>()
                {
                    Index = i,
                    Asset = assetInfos[i],
                    SizeDelta = new Vector2(111, 106)
                });
            }
        }

        protected override void Start()
        {
            scrollbar.onValueChanged.AddListener(DragContent);
        }

        private void Update()
        {
            // Wheel input counts only when the content overflows the view and the view is
            // receiving input. One notch up (delta 1) adds 100 at the default scrollSpeed, and the
            // result is clamped between -scrollableHeight and 5.
            if (scrollableHeight > 0 && GraphicState == GraphicState.InputReceived)
            {
                var delta = Input.mouseScrollDelta.y;
                if (delta != 0)
                {
                    draggable = false;
                    totalOffset += (delta * scrollSpeed);
                    totalOffset = Mathf.Clamp(totalOffset, -scrollableHeight, 5);
                    isAnimation = true;
                    draggable = true;
                }

            }

            if (isAnimation)
            {
                // Moves a frame-rate-scaled fraction of the way to the target. Once within 1 unit,
                // it snaps to the target and stops animating. Every animated frame marks the
                // layout dirty.
                frameTotalOffset = Mathf.Lerp(frameTotalOffset, totalOffset, animationSpeed * Time.deltaTime);

                if (Mathf.Abs(frameTotalOffset - totalOffset) < 1)
                {
                    frameTotalOffset = totalOffset;
                    isAnimation = false;
                    EvravelDebug.Log("滚动结束");
                }
                isDirty = true;
            }

            if (isDirty)
            {
                RefreshContent();
                isDirty = false;
            }
        }

        #endregion

        #region Deal UI

        /// <param name="value">value : 归一化的滚动条的值</param>
        private void DragContent(float value)
        {
            if (!draggable) return;
            // Maps the normalized value to an offset. With scrollableHeight 63, a value of 0.5
            // gives a totalOffset of -31.5, which Update then animates toward.
            totalOffset = -(value * scrollableHeight);
            scrollbar.value = value;
            isAnimation = true;
        }

        private void RefreshContent()
        {
            // Binding filters on the positions that RefreshItemPosition has just written, so it
            // must run after positioning.
            RefreshScrollBar();
            RefreshItemPosition();
            RefreshItemData();
        }

        private void RefreshScrollBar()
        {
            scrollViewHeight = Rect.rect.height;

            // Example: 7 assets in 3 columns give 7/3 + 1 = 3 rows, so contentHeight is (111 + 10)
            // * 3 = 363. A view 300 high then leaves a scrollableHeight of 63.
            rows = assetInfos.Count / columns + 1;

            contentHeight = (itemHeight + itemSpacing) * rows;

            scrollableHeight = contentHeight - scrollViewHeight;

            if (scrollableHeight > 0)
            {
                scrollbar.size = scrollViewHeight / contentHeight;
                scrollbar.value = -totalOffset / scrollableHeight;
                scrollbar.gameObject.SetActive(true);
            }
            else
            {
                scrollbar.gameObject.SetActive(false);
            }
        }

        private void RefreshItemPosition()
        {
            var itemCount = assetInfos.Count;
            int x;
            int y;
            for (int i = 0; i < itemCount; i++)
            {
                // Example: index 4 sits at column 1, row 1, so its position starts at (106, 121).
                // With frameTotalOffset at -50, y becomes 121 - 50 = 71, which is negated to -71
                // and places the item below the top edge.
                x = i % columns;
                y = i / columns;
                Vector2 anchorPosition = itemFullSize;
                anchorPosition.x *= x;
                anchorPosition.y *= y;
                anchorPosition.y += frameTotalOffset;
                anchorPosition.y *= -1;
                AnimizAssetInfo assetInfo = assetInfos[i];
                infoToVirtualClip[assetInfo].anchorPosition = anchorPosition;
            }
        }

        private void RefreshItemData()
        {
            List<ResourcePanelVirtualClip<AnimizAssetInfo>> virtualClips = infoToVirtualClip.Values.ToList();
            // Clips with y above 121 or below the negative view height minus spacing are off
            // screen and stay unbound.
            var maxY = itemFullSize.y;
            var minY = -Rect.rect.height - itemSpacing;
            virtualClips.RemoveAll(value => value.anchorPosition.y > maxY || value.anchorPosition.y < minY);

            // Splits the clips three ways. Clips still visible keep their view and are
            // reinitialized. Clips no longer visible return their view to the pool. Newly visible
            // clips take a view from the pool.
            var mustRecycle = displayedItem.Keys.ToList();
            var mustDisplay = virtualClips.Where(mustRecycle.Contains).ToList();

            virtualClips.RemoveAll(mustDisplay.Contains);
            mustRecycle.RemoveAll(mustDisplay.Contains);

            foreach (var clip in mustRecycle)
            {
                objectPool.Push(displayedItem[clip]);
                displayedItem.Remove(clip);
            }

            foreach (var clip in mustDisplay)
            {
                displayedItem[clip].Initilize(clip, this);
            }

            foreach (var clip in virtualClips)
            {
                var itemUI = objectPool.Pop();
                displayedItem.Add(clip, itemUI);
                itemUI.Initilize(clip, this);

                // Only freshly bound views are checked against the selection, so the highlight
                // follows the selected asset when it scrolls back into view.
                if (clip.Asset == selectedSubtitleStyle)
                {
                    itemUI.SetUIState(true);
                    selectedItemUI = itemUI;
                }
            }
        }

        internal void OnSelectedSubtitleStyle(AnimizAssetInfo subtitleStyle, SubtitleStyleItemUI itemUI, FontStyleData fontStyleData)
        {
            // Clears the previous highlight before recording the new pair. After the style is
            // applied, the panel is hidden.
            selectedItemUI?.SetUIState(false);
            selectedSubtitleStyle = subtitleStyle;
            selectedItemUI = itemUI;
            subtitleStylePanelUI.ChangeSubtitleStyle(subtitleStyle.name, fontStyleData);
            Editor.Subtitles.SetSubtitleStyle("", fontStyleData);
            subtitleStylePanelUI.gameObject.SetActive(false);
        }
        #endregion
    }
}
