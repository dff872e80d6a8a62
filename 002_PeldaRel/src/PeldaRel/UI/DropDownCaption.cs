/*
 * Opens a dropdown panel from its caption. A press on the caption marks it selected, and each
 * frame the panel's focus is made to match that flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI
{
    public class DropDownCaption
    {

    }

    public class DropDownCaptionUI : Interactable
    {
        public DropDownPanelUI panel;
        bool isSelected;

        protected override void onPointerDown()
        {
            isSelected = true;
        }

        private void Update()
        {
            if (!panel)
            {
                return;
            }

            if (isSelected)
            {
                // A left or right press while the caption is not hovered, that is a click
                // elsewhere, closes the panel. A press on the caption itself keeps it open.
                if (UserInputUtility.GetDown(0) || UserInputUtility.GetDown(1))
                {
                    if (!GraphicState.HasFlag(GraphicState.Hovered))
                    {
                        isSelected = false;
                    }
                }
            }

            if (panel.isFocused != isSelected)
            {
                panel.isFocused = isSelected;
            }
        }
    }
}
