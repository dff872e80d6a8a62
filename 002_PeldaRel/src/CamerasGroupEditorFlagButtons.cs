/*
 * Empty RectMonoBehaviour subclass with no members of its own; it only provides a distinct
 * component type.
 */
using UnityEngine;
using UnityEngine.UI;

public class CamerasGroupEditorFlagButtons : RectMonoBehaviour
{
}
