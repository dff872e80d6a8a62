/*
 * Gives hover feedback on a navigator toggle. While the toggle is off, entering turns the icon and
 * label white, and leaving restores grey 0.47, the same grey EditorNavigatorUI gives inactive
 * steps. A toggle that is on keeps its colors.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;
using Toggle = UnityEngine.UI.Toggle;
namespace PeldaRel.UI.EditorUI
{
    class NavigatorToggleUI : Interactable
    {
        [SerializeField] private Toggle toggle;
        [SerializeField] private Image icon;
        [SerializeField] private Text label;
        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (!toggle.isOn)
            {
                icon.color = Color.white;
                label.color = Color.white;
            }
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            if (!toggle.isOn)
            {
                icon.color = new Color(0.470f, 0.470f, 0.470f);
                label.color = new Color(0.470f, 0.470f, 0.470f);
            }
        }
    }
}
