/*
 * A non-generic UnityEvent<int>, usable as a serialized field.
 */
using UnityEngine.Events;

public class UnityIntEvent : UnityEvent<int> { }
