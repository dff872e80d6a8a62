using HinxCor.Win32;

public partial class MessageBox
{
    /// <summary>
    /// The system's top-most message box (HinxCor.Win32.MessageBox), for callers where this
    /// class hides it.
    /// </summary>
    public static DialogResult ShowTopMost(string message, string title = "", DefaultButtons buttons = DefaultButtons.OK)
    {
        return HinxCor.Win32.MessageBox.ShowTopMost(message, title, buttons);
    }
}
