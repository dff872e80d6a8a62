/*
 * A Unity component that owns one HotkeyUtil, has it poll input on every Update, and hands the
 * commands given to SEND_CMD on to it.
 */
using UnityEngine;

public class HotKeyHandler : MonoBehaviour
{
    public HotkeyUtil HotkeyUtil
    {
        get
        {
            return m_HotkeyUtil;
        }
    }

    HotkeyUtil m_HotkeyUtil = new HotkeyUtil();
    private void Awake()
    {

    }

    public void SEND_CMD(HK_CMD cmd)
    {
        m_HotkeyUtil.SendCmd(cmd);
    }

    private void Update()
    {
        m_HotkeyUtil.Run();
    }
}
