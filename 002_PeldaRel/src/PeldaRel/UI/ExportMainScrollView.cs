/*
 * Provides a scroll area whose content moves either by mouse wheel or by a thin scrollbar. On its
 * first UI check, ExportMainScrollView creates an ExportMainScrollViewUI as its element and then a
 * scrollbar docked at its right edge. When the check is done, it passes its first child's first
 * child and that scrollbar to the UI's Initialize. From then on, the UI recomputes each frame how
 * far the content can travel. Both the wheel and the scrollbar write one shared offset, so the two
 * inputs stay in step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI
{
    class ExportMainScrollView : UGUILayout
    {
        protected override IEnumerator checkMe()
        {
            yield return null;
            // The creation runs only once; later checks find Element already set and do nothing.
            if (Element == null)
            {
                Element = mainScrollViewUI = CreateBlankInstance<ExportMainScrollViewUI>();
                UpdateGUIOptions();
                yield return CreateScrollbar();
            }
        }

        IEnumerator CreateScrollbar()
        {
            yield return null;
            Scrollbar prefab = ResMgr.Load<Scrollbar>("GlobalUI/Scrollbar");
            scrollbar = Object.Instantiate(prefab, Rect);
            RectTransform rt = scrollbar.GetComponent<RectTransform>();
            // The pivot and minimum anchor sit at the bottom-right corner and the maximum anchor
            // at top-right, so the bar spans the full height on the right edge. It is then shifted
            // 10 units right of that edge and sized 5 wide.
            rt.pivot = rt.anchorMin = Vector2.right;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = rt.offsetMax = Vector2.zero;
            rt.anchoredPosition = new Vector2(10, 0);
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 5);
            scrollbar.value = 0;
        }

        public ExportMainScrollView(string name, params UGUILayoutOption[] options) : base(name, options)
        {
        }

        ExportMainScrollViewUI mainScrollViewUI;

        Scrollbar scrollbar;
        protected override IEnumerator AfterCheckUI()
        {
            yield return null;
            // Expects the layout to have, by now, at least one child that has a child of its own;
            // that grandchild becomes the content that moves.
            mainScrollViewUI.Initialize(Children[0].Children[0], scrollbar);
        }
    }

    class ExportMainScrollViewUI : Interactable
    {
        public Scrollbar Scrollbar { get; set; }

        float mainContentHeight = 538;
        float scrollSpeed = 500;
        bool draggable = true;
        UGUIElement mainContent;
        float mainContainerHeight;
        float scrollableHeight;
        float offset;
        float scrollDelta;

        /// <summary>
        /// 重定向滚动条和内容
        /// </summary>
        /// <param name="mainContent"></param>
        /// <param name="scrollbar"></param>
        public void Initialize(UGUIElement mainContent, Scrollbar scrollbar)
        {
            this.mainContent = mainContent;
            Scrollbar = scrollbar;
            scrollbar.onValueChanged.AddListener(DragContent);
        }

        void Update()
        {
            UpdateScrollBar();
            scrollDelta = Input.GetAxis("Mouse ScrollWheel");
            if (GraphicState == GraphicState.MouseHover)
            {
                if (scrollDelta != 0)
                {
                    ScrollContent();
                }
            }
        }

        void UpdateScrollBar()
        {
            if (null == mainContent || Scrollbar == null)
            {
                return;
            }
            mainContainerHeight = mainContent.Rect.rect.height;
            // Example: a measured height of 300 gives 538 - 300 + 100 = 338 units of travel. At a
            // height of 638 or more there is nothing to scroll, and the bar is hidden.
            scrollableHeight = mainContentHeight - mainContainerHeight + 100;
            if (scrollableHeight > 0)
            {
                Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mainContainerHeight);
                Scrollbar.size = mainContent.Rect.rect.height / mainContentHeight;
                Scrollbar.gameObject.SetActive(true);
            }
            else
            {
                mainContent.Rect.anchoredPosition = Vector2.zero;
                Scrollbar.gameObject.SetActive(false);
                Scrollbar.value = 0;
            }
        }

        void ScrollContent()
        {
            if (scrollableHeight > 0)
            {
                // A negative wheel delta moves the offset up. For example, -0.1 adds 50, and the
                // result is then clamped to the range 0 to scrollableHeight.
                offset += -scrollDelta * scrollSpeed;
                offset = Mathf.Clamp(offset, 0, scrollableHeight);
                mainContent.Rect.anchoredPosition = new Vector2(0, offset);
                // Setting value raises onValueChanged. Clearing the flag first stops DragContent
                // from recomputing the offset from this echo.
                draggable = false;
                Scrollbar.value = offset / scrollableHeight;
                draggable = true;
            }
        }

        void DragContent(float value)
        {
            if (draggable)
            {
                // This is the inverse of the mapping in ScrollContent: a value of 0.5 with 338 of
                // travel puts the content at 169.
                offset = value * scrollableHeight;
                mainContent.Rect.anchoredPosition = new Vector2(0, offset);
            }
        }
    }
}
