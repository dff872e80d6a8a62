/*
 * Shows a thin tinted bar along the bottom of its parent that the user drags up or down to set
 * Host.TimelinePanelHeight. Each frame, unless any key is held, it repositions itself whenever the
 * host height changes and hides its image once the pointer has left. Drag start records the host
 * height, and each drag event writes back that height plus the pointer's vertical offset from the
 * press point. Host must be set before a drag.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

namespace PeldaRel.UI
{
    /// <summary>
    /// 在 Timeline 面板上增加一个上行线条， 用于调节 Timeline 面板的大小
    /// </summary>
    class TimelineSpaceFilterUI : UnityGUIFramework.Core.UIElement, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        private Image mainGraphic;

        private float updated_height;
        private bool pointerHover;
        private bool isLightOn;

        protected override void Start()
        {
            float uiPadding = 5f; // UI 的边距

            // Anchors (0,0)–(1,0) stretch the bar across the parent's bottom edge, inset 5 units
            // on each side.
            Rect.anchorMin = Vector2.zero;
            Rect.anchorMax = Vector2.right;
            Rect.offsetMin = Vector2.right * uiPadding;
            Rect.offsetMax = Vector2.left * uiPadding;

            // Only the saved y survives; x becomes 0 after the height is set to 5.
            Vector2 anchoredPosition = Rect.anchoredPosition;
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 5);
            this.Rect.transform.SetAsLastSibling();
            Rect.anchoredPosition = Vector2.up * anchoredPosition.y;

            name = "TimelineSpaceFilter";

            mainGraphic = gameObject.RawComponent<Image>();

            mainGraphic.color = new Color(0.25f, 0.5f, 1, 0.2f);
        }

        private void Update()
        {
            if (UserInputUtility.Anykey)
                return;
             
            // OnEnable turns the light on, so an unhovered, freshly enabled bar goes to alpha 0 at
            // once.
            if (!pointerHover && isLightOn)
            {
                isLightOn = false;
                this.mainGraphic.CrossFadeAlpha(0, 0, true);
            }

            updateUILocationIfNotLatest();
        }

        private void updateUILocationIfNotLatest()
        {
            // updated_height starts at 0, so a host height of 0 never triggers a first placement.
            if (Host != null && Host.TimelinePanelHeight != updated_height)
            {
                updated_height = Host.TimelinePanelHeight;
                UpdatePositionByPanelHeight(updated_height);
            }
        }

        internal void UpdatePositionByPanelHeight(float value)
        {
            // Panel height 200 with a 5-unit bar gives anchoredPosition y 205.
            value += this.Rect.rect.height;
            Rect.anchoredPosition = Vector2.up * value;
        }

        protected override void OnEnable()
        {
            isLightOn = true;
        }

        internal void SetVisible(bool state)
        {
            gameObject.SetActive(state);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The drag starts on the first movement.
            eventData.useDragThreshold = false;
            pointerHover = true;
            isLightOn = true;
            mainGraphic.CrossFadeAlpha(1, 0, true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            pointerHover = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            float dragingDistance = eventData.position.y - eventData.pressPosition.y;
            float height = dragingDistance + beginSize;

            Host.TimelinePanelHeight = height;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            
        }

        private float beginSize;

        public void OnBeginDrag(PointerEventData eventData)
        {
            // The base is fixed at drag start so offsets don't accumulate: base 200 plus 30 upward
            // gives 230.
            beginSize = Host.TimelinePanelHeight;
        }

        /// <summary>
        /// 绑定到 TimelineSpaceFilter
        /// </summary>
        public TimelineSpaceFilter Host { get; internal set; }
         
    }
}
