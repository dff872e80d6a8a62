using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A pointer press, with the mouse button that was pressed.
/// </summary>
public class UnityButtonClickEvent : UnityEvent<PointerEventData.InputButton> { }
