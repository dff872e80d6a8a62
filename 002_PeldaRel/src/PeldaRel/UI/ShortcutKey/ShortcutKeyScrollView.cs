/*
 * Scrolls the shortcut key list inside its viewport with the mouse wheel and keeps a scrollbar in
 * step with it. Each frame, Update finds the list by name if it is not yet found and recomputes
 * the scroll range from the child count. It then applies at most one step for the last wheel event
 * and checks for a click that should hide the panel. OnScroll only records the wheel delta and
 * decides whether a step is allowed; the scrollbar moves the list through DragList.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.ShortcutKey
{
    [Alias(prefabName = "ShortcutKeyUI/ShortcutKeyScrollView")]
    class ShortcutKeyScrollView : Interactable, IScrollHandler
    {
        [SerializeField, Range(1500, 2500)]
        private float scrollSpeed = 2000.0f;

        [SerializeField, Range(0.1f, 0.3f)]
        private float scrollTime = 0.2f;

        [SerializeField]
        private Scrollbar scrollBar;

        public RectTransform viewport;

        public RectTransform noResult;

        /// <summary>
        /// Item height and gap used to compute the list's content height from its child count.
        /// </summary>
        private int shortcutKeyHeight = 26;
        private int internval = 15;

        private RectTransform shortcutKeyListRect;
        private float curPosY;
        private float endPosY;
        private float scrollDeltaY;
        private float timer;
        private bool scrollFlag;

        protected override void Start()
        {
            scrollBar.onValueChanged.AddListener(DragList);
        }

        private void Update()
        {
            InitializeListRect();
            UpdateEndPosY();
            ScrollList(scrollDeltaY);
            ClosePanel();
        }

        private void InitializeListRect()
        {
            if (shortcutKeyListRect == null)
            {
                shortcutKeyListRect = viewport.Find("Shortcut Key List")?.gameObject.GetComponent<RectTransform>();
            }
        }

        private void UpdateEndPosY()
        {
            if (shortcutKeyListRect)
            {
                int shortcutKeyListAmount = shortcutKeyListRect.transform.childCount;
                // Ten children give 26*10 + 15*9 = 395; with a 300-high list rect endPosY is 95. A
                // negative result, which includes an empty list, hides the scrollbar.
                float shortcutKeyListTotalHeight = shortcutKeyHeight * shortcutKeyListAmount + internval * (shortcutKeyListAmount - 1);
                endPosY = shortcutKeyListTotalHeight - shortcutKeyListRect.rect.height;
                if (endPosY < 0)
                {
                    scrollBar.gameObject.SetActive(false);
                }
                else
                {
                    scrollBar.gameObject.SetActive(true);
                }
            }
        }

        public void OnScroll(PointerEventData pointerEventData)
        {
            curPosY = shortcutKeyListRect.anchoredPosition.y;
            scrollDeltaY = pointerEventData.scrollDelta.y;
            // A positive wheel delta moves the list towards position 0 and a negative one towards
            // endPosY, so a step is refused at either end or when the content fits.
            if ((scrollDeltaY > 0 && curPosY == 0)
                || (scrollDeltaY < 0 && curPosY == endPosY)
                || endPosY < 0)
            {
                scrollFlag = false;
                return;
            }
            scrollFlag = true;
        }

        private void ScrollList(float scrollDeltaY)
        {
            if (scrollFlag)
            {
                curPosY = shortcutKeyListRect.anchoredPosition.y;
                // A delta of -1 at speed 2000 over a 0.016 s frame moves the list up by 32.
                shortcutKeyListRect.anchoredPosition = 
                    new Vector2(0, curPosY + -scrollDeltaY * scrollSpeed * Time.deltaTime);
                // Set without notify so DragList does not react to the scroll; the value uses the
                // position read before this step.
                scrollBar.SetValueWithoutNotify(curPosY / endPosY);
                timer += Time.deltaTime;
                if (timer >= scrollTime)
                {
                    timer = 0;
                }
                if (curPosY < 0)
                {
                    shortcutKeyListRect.anchoredPosition = Vector2.zero;
                }
                if (curPosY > endPosY)
                {
                    shortcutKeyListRect.anchoredPosition = new Vector2(0, endPosY);
                }
                // Clearing the flag limits each wheel event to one step.
                scrollFlag = false;
            }
        }

        private void DragList(float value)
        {
            // Maps the scrollbar's 0..1 range to 0..endPosY: 0.5 with endPosY 95 gives 47.5.
            shortcutKeyListRect.anchoredPosition = new Vector2(0, endPosY * value / 1);
        }

        private void ClosePanel() //点击其他区域，关闭面板
        {
            if (UserInputUtility.GetDown(0) ||
                UserInputUtility.GetDown(1))
            {
                if (GraphicState.HasFlag(GraphicState.Disable))
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
