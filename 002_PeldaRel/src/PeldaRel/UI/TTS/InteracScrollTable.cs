/*
 * Interactable that turns mouse-wheel input into a scaled float event, but only while it is in the
 * hovered state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.TTS
{
    /// <summary>
    /// ScrollView可滚动的带inteface接口的
    /// </summary>
    public class InteracScrollTable : Interactable, IScrollHandler
    {
        public ScrollEvent onScrollChanged = new ScrollEvent();

        public float scrollSensitivity = 10;

        protected float scrollDelta;

        public class ScrollEvent : UnityEvent<float> { }

        public void OnScroll(PointerEventData eventData)
        {
            if (GraphicState == GraphicState.Hovered)
            {
                // Inverted and scaled, so a wheel step of +1 with sensitivity 10 gives -10.
                scrollDelta = -eventData.scrollDelta.y * scrollSensitivity;
                ScrollChanged();
            }
        }
        /// <summary>
        /// Virtual so subclasses can react before the event is raised or instead of it.
        /// </summary>
        protected virtual void ScrollChanged()
        {
            onScrollChanged?.Invoke(scrollDelta);
        }
    }
}
