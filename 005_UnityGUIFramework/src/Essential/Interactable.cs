/*
 * Base component that tracks hover, press and drag flags from UI pointer events. On each flag
 * change, it raises onGraphicStateChanged with a combined GraphicState. Subclasses hook in through
 * onPointerDown and onDraging, which run after the base handling. Enabling or disabling the
 * component clears all flags without raising the event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityGUIFramework.Core;
namespace UnityGUIFramework.Essential
{
    public class Interactable : UIElement, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        protected bool isDrag = false;
        protected bool isHovered = false;
        protected bool isPressed = false;

        public InteractableGraphicEvent onGraphicStateChanged = new InteractableGraphicEvent();

        /// <summary>
        /// Drag wins over everything. Otherwise hover adds 1 and press adds 2, so hovered and
        /// pressed gives the GraphicState whose underlying value is 3, and neither gives 0.
        /// </summary>
        public GraphicState GraphicState
        {
            get
            {
                if (isDrag)
                {
                    return GraphicState.PointerDrag;
                }
                int result = 0;
                if (isHovered)
                {
                    result += 1;
                }
                if (isPressed)
                {
                    result += 2;
                }
                return (GraphicState)result;
            }
        }

        protected virtual void onDraging()
        { }
        protected virtual void onPointerDown()
        {

        }

        private void graphicStateChanged()
        {
            onGraphicStateChanged.Invoke(GraphicState);
        }


        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            isDrag = true;
            graphicStateChanged();
        }


        /// <summary>
        /// Drag movement only calls the hook and raises no state event.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            this.onDraging();
        }


        public virtual void OnEndDrag(PointerEventData eventData)
        {
            isDrag = false;
            graphicStateChanged();
        }


        public virtual void OnPointerDown(PointerEventData eventData)
        {
            isPressed = true;
            graphicStateChanged();
            this.onPointerDown();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isHovered = true;
            graphicStateChanged();
        }


        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isHovered = false;
            graphicStateChanged();
        }


        public virtual void OnPointerUp(PointerEventData eventData)
        {
            isPressed = false;
            graphicStateChanged();
        }

        /// <summary>
        /// Clears the flags so a hover or press in progress when the component is disabled is not
        /// still set when it comes back.
        /// </summary>
        protected override void OnDisable()
        {
            ResetGraphicStatus();
        }

        protected override void OnEnable()
        {
            ResetGraphicStatus();
        }

        protected virtual void ResetGraphicStatus()
        {
            isDrag = false;
            isHovered = false;
            isPressed = false;
        }

    }
}
