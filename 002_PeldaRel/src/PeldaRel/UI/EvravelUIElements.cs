/*
 * Relays pointer enter and exit on the object it sits on to an inspector-assigned
 * CharacterAnimationsWindow, as hover state true or false; WinTitle is an empty marker component.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PeldaRel.UI
{
    class MouseMonitor : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private CharacterAnimationsWindow characterAnimationsWindow;
        public void OnPointerEnter(PointerEventData pointerEventData)
        {
            characterAnimationsWindow.Ev_MouseHoverStateChange(true);
        }

        public void OnPointerExit(PointerEventData pointerEventData)
        {
            characterAnimationsWindow.Ev_MouseHoverStateChange(false);
        }
    }

    public class WinTitle : MonoBehaviour
    {
    }


}
