using UnityEngine;

/// <summary>
/// The shortcut of a menu entry: a key, and the modifier key held with it (KeyCode.None for none).
/// </summary>
public class CMDKey
{
    public KeyCode Key;

    public KeyCode Modifier;

    public static CMDKey Create(KeyCode key, KeyCode modifier = KeyCode.None)
    {
        return new CMDKey { Key = key, Modifier = modifier };
    }
}
