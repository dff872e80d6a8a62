/*
 * Handles pointer input on one part of the selection frame: the left cap, the right cap or the
 * middle. Hovering sets PointerStay and fades the graphic to a highlight colour and back. Drags
 * are forwarded to the owning TimelineSelectedBlockUI together with this part's handle. A short,
 * nearly still click raises OnBlockClicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityGUIFramework.Core;

namespace PeldaRel.EditorUI
{
    internal class TimelineSelectedBlockTrap : RectMonoBehaviour,
        IPointerEnterHandler
        ,IPointerExitHandler
        ,IBeginDragHandler
        ,IDragHandler
        ,IEndDragHandler
        , IPointerDownHandler
        , IPointerUpHandler
        , IPointerClickHandler
    {
        /// <summary>
        /// Longest press, in seconds, that still counts as a click.
        /// </summary>
        private const float maxClickDuration = 0.45f;
        public bool PointerStay = false;
        internal TimelineSelectedBlockUI parent;
        internal TrapPosition handle;
        private Color actived = new Color(0x4E / 255f, 0xC9 / 255f, 0xB0 / 255f);
        private float pressTime;
        private Graphic graphic;
        public UnityEvent OnBlockClicked = new UnityEvent();
        protected override void Start()
        {
            // The Graphic on the same object is the one tinted on hover.
            graphic = GetComponent<Graphic>();
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            // TimelineSelectedBlockUI.GetActiveTrap reads PointerStay to decide which part a drag
            // on the frame started from.
            PointerStay = true;
            graphic.CrossFadeColor(actived, 0.225f, true, false);
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            PointerStay = false;
            graphic.CrossFadeColor(Color.white, 0.225f, true, false);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            eventData.useDragThreshold = false;
            // Passes this part's handle, so the parent knows whether to resize a side or move the
            // whole clip.
            parent.FromChildBegin(eventData, handle);
        }

        public void OnDrag(PointerEventData eventData)
        {
            parent.OnDrag(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            parent.OnEndDrag(eventData);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A click counts only if it comes within 0.45 s of the press and the pointer moved
            // less than 2 pixels, because the squared distance is compared with 4. A 0.3 s press
            // that drifts 3 pixels gives 9 and is ignored.
            float delta = Time.time - pressTime;
            if(maxClickDuration > delta)
            {
                
                float dev = (eventData.pressPosition - eventData.position).sqrMagnitude;
                if(dev < 4)
                {
                    OnBlockClicked?.Invoke();
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Records the press time that OnPointerClick measures from.
            pressTime = Time.time;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }
    }
}
