/*
 * Concrete UnityEvent type carrying a GraphicState, used by Interactable to publish state changes.
 */
using UnityEngine.Events;
namespace UnityGUIFramework.Essential
{
    public class InteractableGraphicEvent : UnityEvent<GraphicState>
    {
    }
}
