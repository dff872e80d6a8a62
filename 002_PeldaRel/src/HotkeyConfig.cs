/*
 * A ScriptableObject asset, creatable from the Unity Create menu, that holds the key codes
 * HotkeyUtil reads: left Ctrl, Alt and Shift as modifiers, and C, V, Backspace, Delete and D as
 * action keys.
 */
using UnityEngine;

[CreateAssetMenu]
public class HotkeyConfig : ScriptableObject
{
    // 辅助按键
    public KeyCode CMD_CTRL = KeyCode.LeftControl;
    public KeyCode CMD_ALT = KeyCode.LeftAlt;
    public KeyCode CMD_SHIFT = KeyCode.LeftShift;

    public KeyCode COPY = KeyCode.C;
    public KeyCode PASTE = KeyCode.V;
    public KeyCode BACKSPACE = KeyCode.Backspace;
    public KeyCode DELETE = KeyCode.Delete;
    public KeyCode DUPLICATE = KeyCode.D;

}
