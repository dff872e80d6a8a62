using UnityGUIFramework.Core;
using UnityEngine;
using UnityEngine.UI;

namespace UnityGUIFramework.Essential
{
    /// <summary>
    /// unknow is -1, so Normal starts at 0.
    /// </summary>
    public enum ButtonState { unknow = -1, Normal, Hovered, Actived, Disabled }
    public enum ToggleState { Unknow, Normal, Hovered, Actived, Disabled, Hover = Hovered }
    public enum GraphicState
    {
        /// <summary>
        /// PointerStay is implicitly 1, so these values form bit flags that can be combined.
        /// </summary>
        None,
        PointerStay,
        PointerHold = 1 << 1,
        PointerDrag = 1 << 2,
        PointerStayAndHold = PointerStay | PointerHold,
        Pointed = PointerStay,
        PointerDown = PointerHold,
        SelectedOn = PointerStayAndHold,

        // The names the program's UI code uses for the same states.
        Normal = None, none = None,
        Hover = PointerStay, hover = PointerStay, Hovered = PointerStay, Hovering = PointerStay,
        Enter = PointerStay, MouseHover = PointerStay, IsMouseIn = PointerStay,
        onPointerHovering = PointerStay, OnOver = PointerStay, Highlighted = PointerStay,
        Active = PointerStay, InputReceived = PointerStay,
        Press = PointerHold, Pressed = PointerHold, OnDown = PointerHold,
        // the settings widgets' press (none, hover, press): a pointer pressed over them, as a mouse press is
        press = PointerStayAndHold,
        HoverPressed = PointerStayAndHold, Highlighted2Pressed = PointerStayAndHold,
        Select = SelectedOn, selected = SelectedOn,

        /// <summary>
        /// Not produced by the pointer: set by a control that is not interactable.
        /// </summary>
        Disabled = 1 << 3,
        Disable = Disabled,
    }
}
