/*
 * Lets the user scrub a number by dragging horizontally over this element, and shows a marker that
 * follows the mouse while hovered. Drag deltas go to the linked SettingInputBox through
 * DragSetNumber, which adds them to its current value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.Setting
{
    class SettingDragProperty : Interactable
    {
        [SerializeField]
        SettingInputBox inputBox;
        [SerializeField]
        RectTransform parent;
        [SerializeField]
        RectTransform dragFlag;
        private void Update()
        {
            var pos = ScreenPointToLocalPoint(Input.mousePosition, parent);
            // Keeps the marker 30 units above the pointer in the parent's local space, updated
            // every frame even while hidden.
            pos += Vector2.up * 30;
            dragFlag.anchoredPosition = pos;
        }
        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (eventData.dragging)
                return;
            dragFlag.gameObject.SetActive(true);
        }
        public override void OnPointerExit(PointerEventData eventData)
        {
            dragFlag.gameObject.SetActive(false);
        }
        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
            // A 50 pixel drag to the right adds 0.5 to the box's unscaled value.
            inputBox.DragSetNumber(eventData.delta.x / 100);
        }
        private Vector2 ScreenPointToLocalPoint(Vector2 screenPoint, RectTransform parent)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, screenPoint, null, out Vector2 localPosition);
            return localPosition;
        }
    }
}
