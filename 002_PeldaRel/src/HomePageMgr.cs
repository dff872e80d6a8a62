using System;
using System.Collections;
using System.Linq;
using PeldaRel;
using QualaDex.Attributes;
using QualaDex.Menu;
using UnityEngine;

/// <summary>
/// The home page's tools once its UI is built: the shortcut keys of the home menu. While the
/// home page is shown, a menu entry's trigger key (with its modifier keys) runs the entry.
/// </summary>
public class HomePageMgr : MonoBehaviour
{
    static HomePageMgr instance;

    HomeMenuAttribute[] shortcuts;

    public static IEnumerator onUIInitFinished()
    {
        if (instance == null)
        {
            var go = new GameObject(nameof(HomePageMgr));
            DontDestroyOnLoad(go);
            instance = go.AddComponent<HomePageMgr>();
        }
        yield return null;
    }

    void Start()
    {
        shortcuts = HomeMenuAttribute.ListAll().Where(m => m.trigger != MenuKey.None).ToArray();
    }

    void Update()
    {
        if (UIMgr.Homepage == null) return;
        foreach (var menu in shortcuts)
        {
            if (Pressed(menu.trigger, menu.alt))
            {
                menu.callback();
                return;
            }
        }
    }

    static bool Pressed(MenuKey key, MenuCmdKey modifiers)
    {
        if (key == MenuKey.Ctrl_O)
        {
            key = MenuKey.O;
            modifiers |= MenuCmdKey.Control;
        }
        bool ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
        bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        bool alt = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
        if (ctrl != modifiers.HasFlag(MenuCmdKey.Control) || shift != modifiers.HasFlag(MenuCmdKey.Shift) || alt != modifiers.HasFlag(MenuCmdKey.Alt)) return false;
        return Input.GetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), key.ToString().ToUpperInvariant()));
    }
}
