/*
 * Turns keyboard input and explicit commands into Delete, Paste and Copy calls on an
 * IHotkeyHandler target. HotKeyHandler.Update drives Run once per frame, and Run polls keys using
 * the codes in Config. SEND_CMD routes HK_CMD values through SendCmd to the same target, and
 * hotKeyMsg builds a rich-text status string from the same checks.
 */
using UnityEngine;

/// <summary>
/// 热键控制器
/// </summary>
public class HotkeyUtil
{
    public HotkeyConfig Config;

    IHotkeyHandler mainEditor
    {
        get
        {
            return null;
        }
    }
    public HotkeyUtil()
    {
        EvravelDebug.Log("HK initialized");
    }

    /// <summary>
    /// execute
    /// </summary>
    public void Run()
    {
        // Run returns before polling any keys when there is no target.
        if (mainEditor == null)
        { 
            return;
        }
        // The else-if chain checks delete, then paste, then copy, so at most one action fires per
        // frame even when Delete and Ctrl+V are both pressed in it.
        if (CanDelete())
        {
            mainEditor?.Delete();
        }
        else
        if (CanPaste())
        {
            mainEditor?.Paste();
        }
        else
        if (CanCopy())
        {
            mainEditor?.Copy();
        }
    }

    internal void SendCmd(HK_CMD cmd)
    {
        switch (cmd)
        {
            case HK_CMD.cmd_delete:
                mainEditor?.Delete();
                break;

            case HK_CMD.cmd_copy:
                mainEditor?.Copy();
                break;
            case HK_CMD.cmd_paste:
                mainEditor?.Paste();
                break;



            default:
                break;
        }
    }



    public bool Ctrl
    {
        get
        {
            // Config must be assigned before this property is read, because a null Config makes
            // this line throw a NullReferenceException.
            return Input.GetKey(Config.CMD_CTRL);
        }
    }

    bool CanPaste()
    {
        return Ctrl && (Input.GetKeyDown(Config.PASTE));
    }

    bool CanCopy()
    {
        return Ctrl && (Input.GetKeyDown(Config.COPY));

    }

    /// <summary>
    /// Backspace or Delete alone is enough, whereas copy and paste also need the Ctrl key held.
    /// </summary>
    bool CanDelete()
    {
        return Input.GetKeyDown(Config.BACKSPACE) ||
            Input.GetKeyDown(Config.DELETE);
    }

    internal string hotKeyMsg()
    {
        return "\n\nController:" + this.mainEditor +
            "\n\n<color=orange>Ctrl:" + Ctrl +
            "\nCurrentActive:" + (this.mainEditor != null) +
            "\nCanDel:" + CanDelete() +
            "\nCanCopy:" + CanCopy() +
            "\nName:" + this.mainEditor?.GetType()?.FullName + "</color>";
    }


}
