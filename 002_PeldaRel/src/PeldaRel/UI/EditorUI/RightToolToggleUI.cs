/*
 * Tints a toggle's icon by pointer state. Hovering a toggle that is off turns it white, and
 * leaving restores gray. Pressing shows the colour of the state the toggle is about to switch to.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;
using Toggle = UnityEngine.UI.Toggle;

namespace PeldaRel.UI.EditorUI
{
    internal class RightToolToggleUI : Interactable
    {
        [SerializeField] 
        private Toggle toggle;
        [SerializeField]
        private Image icon;

        private Color normalColor = new Color(0.47f,0.47f,0.47f);
        private Color selectedColor = new Color(0.01f, 0.58f, 1f);
        
        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (!toggle.isOn)
            {
                icon.color = Color.white;
            }
            
            
        }
        public override void OnPointerExit(PointerEventData eventData)
        {
            if (!toggle.isOn)
            {
                icon.color = normalColor;
            }
            
        }
        /// <summary>
        /// Pointer down comes before the Toggle flips on click. So an off toggle turns blue, the
        /// colour for its coming on state, and an on toggle turns gray.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!toggle.isOn)
            {
                icon.color = selectedColor;
            }
            else
            {
                icon.color = normalColor;
            }
            
        }
        
    }
}
