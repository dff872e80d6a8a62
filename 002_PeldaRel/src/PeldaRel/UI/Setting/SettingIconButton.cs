/*
 * Icon button with background and icon colors for idle, hover, selected and unclickable states,
 * optionally acting as a toggle. Pointer states from the base class arrive in DrawState, which
 * recolors and, on press, flips selected when isSelect is set and raises OnClick. Update repaints
 * every frame so the selected or unclickable look wins over hover colors. SetClickable and
 * SetSelected let owners change state from code.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.Setting
{
    public class SettingIconButton : Interactable
    {

        [SerializeField]
        protected Color BgNoneColor;
        [SerializeField]
        protected Color BgHoverColor;
        [SerializeField]
        protected Color BgSelectColor;
        [SerializeField]
        protected Color IconNoneColor;
        [SerializeField]
        protected Color IconHoverColor;
        [SerializeField]
        protected Color IconSelectedColor;
        [SerializeField]
        protected Color IconUnclickableColor;
        /// <summary>
        /// When true, each press toggles selected; when false, presses only raise OnClick.
        /// </summary>
        [SerializeField]
        public bool isSelect = true;
        [SerializeField]
        public bool clickable = true;
        [SerializeField]
        public bool selected = false;


        [SerializeField]
        protected Image Backgroud;
        [SerializeField]
        protected Image Icon;

        public Action OnClick;
        protected override void Start()
        {
            Backgroud.color = BgNoneColor;
            Icon.color = IconNoneColor;
            onGraphicStateChanged.AddListener(DrawState);
        }
        protected virtual void Update()
        {
            // The background is not touched while clickable, so hover and idle background colors
            // still show on a selected button.
            if (clickable)
            {
                if (selected)
                {
                    Icon.color = IconSelectedColor;
                }
            }
            else
            {
                Backgroud.color = BgNoneColor;
                Icon.color = IconUnclickableColor;
            }
        }
        protected virtual void DrawState(GraphicState state)
        {
            switch (state)
            {
                case GraphicState.none:
                    Backgroud.color = BgNoneColor;
                    Icon.color = IconNoneColor;
                    break;
                case GraphicState.hover:
                    // Unclickable buttons ignore hover and press, so OnClick never fires for them.
                    if (!clickable)
                        return;
                    Backgroud.color = BgHoverColor;
                    Icon.color = IconHoverColor;
                    break;
                case GraphicState.press:
                    if (!clickable)
                        return;
                    if (isSelect)
                    {
                        selected = !selected;
                        // After deselecting, the pointer is still over the button, so the hover
                        // icon color is shown instead of the idle one.
                        if (!selected)
                        {
                            Icon.color = IconHoverColor;
                        }
                    }
                    OnClick?.Invoke();
                    break;
                default:
                    break;
            }
        }
        public void SetClickable(bool value)
        {
            clickable = value;
            if (clickable)
            {
                Icon.color = IconNoneColor;
            }
            else
            {
                Icon.color = IconUnclickableColor;
            }
        }
        /// <summary>
        /// Changes state without raising OnClick, which lets a group such as
        /// SettingPosition2DButton set the selection from code.
        /// </summary>
        public virtual void SetSelected(bool value)
        {
            selected = value;
            if (selected)
            {
                Icon.color = IconSelectedColor;
            }
            else
            {
                Icon.color = IconNoneColor;
            }
        }
    }
}
