/*
 * Scrolls a content element vertically inside this element, driven by the mouse wheel and by a
 * Scrollbar, which stay in step through the shared offset field. Until Initialize sets Content and
 * Scrollbar, UpdateScrollBar returns early and scrollableHeight stays 0, so ScrollContent does
 * nothing. Each frame UpdateScrollBar recomputes scrollableHeight and shows or hides the bar, and
 * the wheel scrolls only while the element is highlighted. Wheel scrolling writes Scrollbar.value,
 * which fires DragContent; the draggable flag makes DragContent skip that echo.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI
{
    /// <summary>
    /// 文字布局UI（内容可鼠标滑轮上下拖动）
    /// </summary>
    public class ExteriopScrollViewUI : Interactable
    {
        /// <summary>
        /// 布局面板显示（大小）
        /// </summary>
        private float mainContainerHeight;
        /// <summary>
        /// 布局总内容（大小）
        /// </summary>
        private float mainContentHeight;
        /// <summary>
        /// 布局总内容和布局面板显示之间的相差量
        /// </summary>
        private float scrollableHeight;
        /// <summary>
        /// 滑动滚轮偏移量
        /// </summary>
        private float offset = 0;
        /// <summary>
        /// 是否可进行滑动滚轮操作
        /// </summary>
        private bool draggable = true;


        /// <summary>
        /// 滑动滚轮增量
        /// </summary>
        private float scrollDelta;

        /// <summary>
        /// 滚动速度
        /// </summary>
        private float scrollSpeed = 500;

        /// <summary>
        /// 总内容
        /// </summary>
        public UGUIElement Content { get; set; }
        /// <summary>
        /// 滑动条
        /// </summary>
        public Scrollbar Scrollbar { get; set; }

        /// <summary>
        /// 设置内容的滑块
        /// </summary>
        /// <param name="content"></param>
        /// <param name="scrollbar"></param>
        public void Initialize(UGUIElement content, Scrollbar scrollbar)
        {
            this.Content = content;
            this.Scrollbar = scrollbar;
            scrollbar.onValueChanged.AddListener(DragContent);
        }

        private void Update()
        {
            UpdateScrollBar();
            scrollDelta = Input.GetAxis("Mouse ScrollWheel");
            if (GraphicState == GraphicState.Highlighted && scrollDelta != 0)
            {
                ScrollContent();
            }
        }

        /// <summary>
        /// 更新滑动条
        /// </summary>
        private void UpdateScrollBar()
        {
            if (Content == null || Scrollbar == null)
            {
                return;
            }
            mainContainerHeight = Rect.rect.height;
            mainContentHeight = Content.Rect.rect.height;
            // The extra 50 leaves slack below the content: content 400 high in a 300 container
            // gives 150 scrollable, and content 280 high gives 30, so the bar still appears
            // although the content fits.
            scrollableHeight = mainContentHeight - mainContainerHeight + 50;

            if (scrollableHeight > 0 && Content.Element.gameObject.activeInHierarchy)
            {
                Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mainContainerHeight);
                Scrollbar.size = Rect.rect.height / mainContentHeight;
                Scrollbar.gameObject.SetActive(true);
            }
            else
            {
                // With nothing to scroll, or the content inactive, the content snaps back to the
                // top and the bar is reset to 0 and hidden.
                Content.Rect.anchoredPosition = Vector2.zero;
                Scrollbar.gameObject.SetActive(false);
                Scrollbar.value = 0;
            }
        }

        /// <summary>
        /// 滑动滚轮查看内容
        /// </summary>
        private void ScrollContent()
        {
            if (scrollableHeight > 0)
            {
                // The offset moves opposite to the axis: a delta of 0.1 at speed 500 lowers the
                // offset by 50 units, and the result is clamped to 0..scrollableHeight.
                offset += -(scrollDelta) * scrollSpeed;
                offset = Mathf.Clamp(offset, 0, scrollableHeight);
                Content.Rect.anchoredPosition = new Vector2(0, offset);

                draggable = false;
                Scrollbar.value = offset / scrollableHeight;
                draggable = true;
            }
        }

        /// <summary>
        /// 面板拖动内容
        /// </summary>
        /// <param name="value"></param>
        private void DragContent(float value)
        {
            if (draggable)
            {
                // Maps the bar's 0..1 value linearly onto 0..scrollableHeight; skipped while
                // ScrollContent is setting the value itself.
                offset = value * scrollableHeight;
                Content.Rect.anchoredPosition = new Vector2(0, offset);
            }
        }
    }
}
