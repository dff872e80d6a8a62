/*
 * Turns a pointer-down on a timeline body into onPointerDownEvent, carrying the button that was
 * pressed.
 */
using UnityEngine;
using UnityGUIFramework.Essential;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace PeldaRel.Timelines
{
    public class TimelineBodyAgent : Interactable
    {
        public UnityEvent<PointerEventData.InputButton> onPointerDownEvent;


        protected override void onPointerDown()
        {
            PointerEventData.InputButton eventCode = PointerEventData.InputButton.Left;

            // Right is reported only while the right button is held; every other case, including
            // the middle button, reports Left.
            if (UserInputUtility.Get(1))
            {
                eventCode = PointerEventData.InputButton.Right;
            }

            onPointerDownEvent?.Invoke(eventCode);
        }
    }
}
