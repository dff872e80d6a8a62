using System;

/// <summary>
/// The buttons of the program's own message box, as flags: YesNo shows Yes and No; a click
/// reports the one button pressed.
/// </summary>
[Flags]
public enum MessageBoxButtons
{
    None = 0,
    Yes = 1,
    No = 2,
    Cancel = 4,
    YesNo = Yes | No,
    YesNoCancel = Yes | No | Cancel,
}
