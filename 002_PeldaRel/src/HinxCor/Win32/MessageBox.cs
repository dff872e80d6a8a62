/*
 * Wraps the native message box: the button choice becomes type flags with the topmost flag added,
 * and the numeric reply becomes a DialogResult.
 */
using System;

namespace HinxCor.Win32
{
    public enum DefaultButtons
    {
        OK,
        YesNo,
        YesNoCancel,
    }

    public enum DialogResult
    {
        NONE,
        OK,
        CANCEL,
        YES,
        NO,
    }

    /// <summary>
    /// The system's message box, kept above every other window, which waits for the user.
    /// </summary>
    public static class MessageBox
    {
        const uint MB_OK = 0x0, MB_YESNOCANCEL = 0x3, MB_YESNO = 0x4, MB_TOPMOST = 0x40000;
        const int IDOK = 1, IDCANCEL = 2, IDYES = 6, IDNO = 7;

        public static DialogResult ShowTopMost(string message, string title = "", DefaultButtons buttons = DefaultButtons.OK)
        {
            // OK, or any value outside the enum, gets the single OK button.
            uint type = buttons == DefaultButtons.YesNo ? MB_YESNO : buttons == DefaultButtons.YesNoCancel ? MB_YESNOCANCEL : MB_OK;
            switch (User32.MessageBox(IntPtr.Zero, message, title, type | MB_TOPMOST))
            {
                case IDOK: return DialogResult.OK;
                case IDCANCEL: return DialogResult.CANCEL;
                case IDYES: return DialogResult.YES;
                case IDNO: return DialogResult.NO;
                // Any reply other than the four IDs above gives NONE.
                default: return DialogResult.NONE;
            }
        }
    }
}
