/*
 * Colours a sort column header. Pointer enter and pointer down tint the title and both arrow
 * images blue, and pointer exit returns them to grey. Only these three overrides change colour, so
 * after a press the header stays blue until the pointer leaves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.FIleBrowser
{
    internal class SortBarInteractable : Interactable
    {
        [SerializeField] Text title;
        [SerializeField] Image ascending;
        [SerializeField] Image descending;

        public override void OnPointerEnter(PointerEventData eventData)
        {
            title.color = new Color(0.01f, 0.58f, 1f);
            ascending.color = new Color(0.01f, 0.58f, 1f);
            descending.color = new Color(0.01f, 0.58f, 1f);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            title.color = new Color(0.47f, 0.47f, 0.47f);
            ascending.color = new Color(0.47f, 0.47f, 0.47f);
            descending.color = new Color(0.47f, 0.47f, 0.47f);
        }

        protected override void onPointerDown()
        {
            title.color = new Color(0.01f, 0.58f, 1f);
            ascending.color = new Color(0.01f, 0.58f, 1f);
            descending.color = new Color(0.01f, 0.58f, 1f);
        }
    }
}
